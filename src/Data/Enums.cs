/*
 * Enumerations shared by the logic, auth and data layers: UI screens, scenes, chat, stores,
 * languages, download notices and error kinds. Most take implicit values from zero, while
 * PlayType, DecK and AccountPlatformType set explicit numbers.
 */
namespace DCCore.Logic
{
    public enum UIType
    {
        kLogin, kLobby, kSelectFriendCard, kOtherMonsterCardInformation, kAdventureGuild, kInfiniteDungeon, kCompetition,
        kFieldRaid, kDayOfWeekDungeon, kPvPMain, kPvPReady, kPvPRank, kCraftItem, kBlackMarket, kTower, kGuild, kWeekDungeon, kSpinboardLevelUp
    }

    public enum SceneType { kLoginScene, kLobbyScene }

    public enum SceneTransitionAnimationType { kNone, kBasic }

    public enum ChatType { kNormal, kNotice, kGacha }

    /// <summary>Play type ids as the server records them in DungeonClearInfo.playType.</summary>
    public enum PlayType { kStory = 1, kInfinite = 2, kDayOfWeek = 3, kFieldRaid = 4, kWeek = 5, kGuildRaid = 6, kPvP = 7 }

    /// <summary>Deck numbers of UserMonsterCardBag.</summary>
    public enum DecK { kMain = 1, kPvP = 2, kWeekDungeon = 3 }

    public enum StoreType { kCurrency, kSocial, kBlackMarket, kGuild, kSummon, kPackage }

    /// <summary>
    /// Member names double as file names under Resources/Sounds, through DCAudioClipBox.
    /// </summary>
    public enum LobbyAudioClipType { bt_smallButton }

    /// <summary>
    /// The int value is saved under the PlayerPrefs key "language", so reordering members changes
    /// what saved settings mean.
    /// </summary>
    public enum SupportLanguage { kKorean, kJapanese, kEnglish, kChineseCn, kChineseTw }

    public enum DownLoadTipNoticeType { Recent, Tip }

    public enum RequestErrorType { kNetworkError, kServerError }
}

namespace DCCore.Auth
{
    public enum AccountPlatformType { kGuestPlayer = 0, kFacebook = 1, kGoogle = 2 }

    public enum JoinErrorType
    {
        JOIN_ERROR_NONE, JOIN_ERROR_GUEST_USER_AUTHENTICATED, JOIN_ERROR_ID, JOIN_ERROR_COUNTRY, JOIN_ERROR_COUNTRY_AUTH,
        JOIN_ERROR_INPUT, JOIN_ERROR_AGE, JOIN_ERROR_SERVER
    }

    public enum LoginErrorType { LOGIN_ERROR_NONE, LOGIN_ERROR_ACCOUNT, LOGIN_ERROR_COUNTRY, LOGIN_ERROR_COUNTRY_AUTH, LOGIN_ERROR_POPUP, LOGIN_ERROR_SERVER }
}

namespace DCCore.Network { }
namespace PelbeLor.Library { }
namespace SuperAwesome.Library { }
