/*
 * Keeps the signed-in player's server data and provides Request, the shared helper that most
 * managers here use to send a request, store its reply and report completion. RequestUserData
 * stores the landing reply, builds the card and spinboard bags from it and hands the dungeon
 * clears to DungeonManager. The other requests each replace one property. Player properties such
 * as Nickname read the stored landing reply, so they depend on RequestUserData having succeeded.
 * The small bag classes below keep their lists the same way and update them locally after their
 * own requests.
 */
using System;
using System.Collections.Generic;

namespace DCCore.Logic
{
    /// <summary>The signed-in player's data, as the server's replies bring it.</summary>
    public class UserManager : TMonoSingleton<UserManager>
    {
        /// <summary>
        /// Null until RequestUserData succeeds. Nickname, Level and UserProperty read through it
        /// and throw a NullReferenceException before then.
        /// </summary>
        private GameLandingUserDataResult m_landingData;

        public string UserHelperId { get; set; }
        public string Nickname { get { return m_landingData.userInfo.nickname; } }
        public int Level { get { return m_landingData.userInfo.level; } }
        public UserInfo UserProperty { get { return m_landingData.userInfo; } }
        public UserExploreBag ExploreBag { get; private set; }
        public UserMonsterCardBag UserMonsterCardBag { get; private set; }
        public UserSpinboardBag UserSpinboardBag { get; private set; }
        public List<BattleFieldRaidInfo> BattleFieldRaidInfos { get; private set; }
        public BattleWeekDataResult BattleWeekDataResult { get; private set; }
        public BattleInfiniteDataResult BattleInfiniteData { get; private set; }
        public PvPInfo PVPInfo { get; private set; }
        public PvPMatchData CurrentMatchData { get; private set; }

        public override void Initialize()
        {
            // Only the explore bag exists from the start. The card and spinboard bags stay null
            // until the first user data reply arrives.
            ExploreBag = new UserExploreBag();
        }

        public GameLandingUserDataResult GetGameLandingUserDataResult()
        {
            return m_landingData;
        }

        public void RequestUserData(Action<string> taskDone)
        {
            Request<UserDataRequest, GameLandingUserDataResult>(new UserDataRequest(), (result) =>
            {
                m_landingData = result;
                UserMonsterCardBag = new UserMonsterCardBag(result.decks);
                UserSpinboardBag = new UserSpinboardBag(result.spinboards);
                // Replaces DungeonManager's list entirely, so any clears recorded there earlier
                // give way to the server's list.
                TMonoSingleton<DungeonManager>.Instance.DungeonClearInfos = result.dungeonClearInfos;
            }, taskDone);
        }

        /// <summary>With isSystemMessage the manager shows a failure to the player itself.</summary>
        public void RequestBattleFieldRaidData(Action<string> taskDone, bool isSystemMessage)
        {
            Request<BattleFieldRaidDataRequest, BattleFieldRaidDataResult>(new BattleFieldRaidDataRequest(), (result) => BattleFieldRaidInfos = result.infos, systemMessage(taskDone, isSystemMessage));
        }

        public void RequestBattleWeekData(Action<string> taskDone, bool isSystemMessage)
        {
            Request<BattleWeekDataRequest, BattleWeekDataResult>(new BattleWeekDataRequest(), (result) => BattleWeekDataResult = result, systemMessage(taskDone, isSystemMessage));
        }

        public void RequestBattleInfiniteData(Action<string> taskDone)
        {
            Request<BattleInfiniteDataRequest, BattleInfiniteDataResult>(new BattleInfiniteDataRequest(), (result) => BattleInfiniteData = result, taskDone);
        }

        public void RequestPvPData(Action<string> taskDone)
        {
            Request<PvPDataRequest, PvPInfo>(new PvPDataRequest(), (result) => PVPInfo = result, taskDone);
        }

        public void RequestPvPMatch(Action<string> taskDone, bool refresh)
        {
            Request<PvPMatchRequest, PvPMatchData>(new PvPMatchRequest { refresh = refresh }, (result) => CurrentMatchData = result, taskDone);
        }

        /// <summary>Signs in again from the start of the login scene, as after a language change.</summary>
        public void AutoLogin()
        {
            TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kLoginScene, null, null, true, SceneTransitionAnimationType.kBasic);
        }

        /// <summary>
        /// When isSystemMessage is set and the error is non-empty, this shows the generic
        /// network-error popup before passing the error on. A success (null) passes straight
        /// through, and taskDone is called in both cases.
        /// </summary>
        private static Action<string> systemMessage(Action<string> taskDone, bool isSystemMessage)
        {
            return (error) =>
            {
                if (isSystemMessage && false == string.IsNullOrEmpty(error))
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_networkerror"), false);
                taskDone(error);
            };
        }

        /// <summary>Sends a request, keeps its reply through keep, then reports null or the error name to taskDone.</summary>
        public static void Request<TReq, TRes>(TReq request, Action<TRes> keep, Action<string> taskDone)
        {
            TMonoSingleton<NetworkManager>.Instance.RequestMessage<TReq, TRes>(request, (result) =>
            {
                // keep stores the reply before taskDone(null) runs, so a caller that reads the
                // manager in its callback sees the new data. On failure, keep is skipped and
                // taskDone gets the error name.
                keep(result);
                taskDone(null);
            }, taskDone);
        }
    }

    /// <summary>
    /// Starts with a null explore list, which each successful RequestExploreData replaces.
    /// </summary>
    public class UserExploreBag
    {
        public List<ExploreInfo> Explores { get; private set; }

        public void RequestExploreData(Action<string> taskDone)
        {
            UserManager.Request<ExploreDataRequest, ExploreDataResult>(new ExploreDataRequest(), (result) => Explores = result.explores, taskDone);
        }
    }

    /// <summary>The player's decks of monster cards, by deck number; an id of 0 is an empty slot.</summary>
    public class UserMonsterCardBag
    {
        /// <summary>
        /// The PlayerPrefs key for the deck's local change time, stored as UTC ticks written in
        /// decimal.
        /// </summary>
        private const string WeekDungeonDeckTimeStampKey = "WeekDungeonDeckTimeStamp";

        public Dictionary<int, List<ulong>> Decks { get; private set; }

        public UserMonsterCardBag(Dictionary<int, List<ulong>> decks)
        {
            // A reply without decks gives an empty dictionary, so lookups never meet a null Decks.
            Decks = decks ?? new Dictionary<int, List<ulong>>();
        }

        public List<ulong> GetDeck(int deckNumber)
        {
            List<ulong> deck;
            return Decks.TryGetValue(deckNumber, out deck) ? deck : null;
        }

        /// <summary>True when the deck holds no card.</summary>
        public bool GetDeckNumberNullCheck(int deckNumber)
        {
            List<ulong> deck = GetDeck(deckNumber);
            // A missing deck or an empty list counts as empty. For example, [0, 0, 0] is empty,
            // but [0, 42, 0] is not.
            return deck == null || deck.TrueForAll((id) => id == 0);
        }

        /// <summary>Replaces a deck; the week dungeon deck's change time is saved on the device.</summary>
        public void UpdateDeck(int deckNumber, List<ulong> cardIds)
        {
            // Stores a copy, so later changes to the caller's list do not alter the deck. The
            // change time is saved only for the week dungeon deck.
            Decks[deckNumber] = new List<ulong>(cardIds);
            if (deckNumber == (int)DecK.kWeekDungeon)
                UnityEngine.PlayerPrefs.SetString(WeekDungeonDeckTimeStampKey, DateTime.UtcNow.Ticks.ToString());
        }

        /// <summary>When the week dungeon deck was last changed on this device (DateTime.MinValue if never).</summary>
        public static DateTime GetWeekDungeonDeckTimeStamp()
        {
            long ticks;
            // If no value is saved, the string is null, which fails parsing and yields
            // DateTime.MinValue.
            return long.TryParse(UnityEngine.PlayerPrefs.GetString(WeekDungeonDeckTimeStampKey, null), out ticks) ? new DateTime(ticks, DateTimeKind.Utc) : DateTime.MinValue;
        }
    }

    public class UserSpinboardBag
    {
        public List<SpinboardInfo> Spinboards { get; private set; }

        public UserSpinboardBag(List<SpinboardInfo> spinboards)
        {
            // A null list from the reply becomes an empty list.
            Spinboards = spinboards ?? new List<SpinboardInfo>();
        }

        public SpinboardInfo FindSpinboardInfo(int dataId)
        {
            // Returns null when no spinboard has that data id. If several share it, the first
            // match wins.
            return Spinboards.Find((info) => info.dataId == dataId);
        }

        /// <summary>Equips one spinboard; after the server's success it is the only one equipped.</summary>
        public void RequestEquipSpinboard(ulong spinboardId, Action<string> taskDone)
        {
            UserManager.Request<SpinboardEquipRequest, Newtonsoft.Json.Linq.JObject>(new SpinboardEquipRequest { spinboardId = spinboardId }, (result) =>
            {
                // Sets every entry and clears the others: equipping id 7 when board 3 is equipped
                // and board 7 is not leaves only 7 equipped. On failure nothing changes locally.
                foreach (SpinboardInfo info in Spinboards)
                    info.equipped = info.spinboardId == spinboardId;
            }, taskDone);
        }
    }
}
