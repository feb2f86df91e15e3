/*
 * Field-only message classes: requests the client sends, the results the server answers with, and
 * a few client-side records. Only ChatEntity has any behavior, its ToString. Most list and
 * dictionary fields are initialized, so a new instance starts with empty collections rather than
 * null.
 */
using System.Collections.Generic;

// Requests sent to the game server (the endpoint is the request's class name) and what it answers.
namespace DCCore.Logic
{
    public class JoinRequest { public int platformType; public string platformId; public string nickname; }
    public class LoginRequest { public int platformType; public string platformId; }
    public class PlatformLinkRequest { public int platformType; public string platformId; }
    public class UserDataRequest { }
    public class MissionDataRequest { }
    public class MyGuildRequest { public ulong uid; }
    public class GuildMemberRequest { public ulong guildId; }
    public class FriendDataRequest { }
    public class DungeonHelperRequest { public int playType; public bool refresh; }
    public class ShopDataRequest { public string storeType; }
    public class ExploreDataRequest { }
    public class BattleFieldRaidDataRequest { }
    public class BattleWeekDataRequest { }
    public class BattleInfiniteDataRequest { }
    public class PvPDataRequest { }
    public class PvPMatchRequest { public bool refresh; }
    /// <summary>
    /// Uids starts empty, whereas cardIds in the next request has no initializer and is null until
    /// set.
    /// </summary>
    public class RankingRequest { public string board; public List<ulong> uids = new List<ulong>(); }
    public class MonsterCardEquipAllRequest { public uint deckId; public List<ulong> cardIds; }
    public class CouponUseRequest { public string coupon; }
    public class SpinboardEquipRequest { public ulong spinboardId; }
    public class AssetBundleManifestRequest { }
    public class AssetBundleRequest { public string name; }

    public class LoginResult { public ulong uid; public string helpId; }

    public class UserInfo { public ulong uid; public string nickname; public int level; public int vipLevel; public int vipPoint; }

    public class GameLandingUserDataResult
    {
        public UserInfo userInfo;
        public List<DungeonClearInfo> dungeonClearInfos = new List<DungeonClearInfo>();
        public Dictionary<int, List<ulong>> decks = new Dictionary<int, List<ulong>>();
        public List<SpinboardInfo> spinboards = new List<SpinboardInfo>();
    }

    /// <summary>
    /// playType holds a PlayType number, as that enum documents.
    /// </summary>
    public class DungeonClearInfo { public int playType; public uint index; public int chapter; public uint stage; }
    public class SpinboardInfo { public ulong spinboardId; public int dataId; public int level; public bool equipped; }
    public class MissionInfo { public int missionId; public int progress; public bool rewarded; }
    public class MissionDataResult { public List<MissionInfo> missions = new List<MissionInfo>(); }
    public class GuildInfo { public ulong guildId; public string name; public long point; }
    public class GuildRaidInfo { public uint chapter; public uint stage; }
    public class MyGuildResult { public GuildInfo guild; public GuildRaidInfo guildRaid; }
    public class UserListResult { public List<UserInfo> users = new List<UserInfo>(); }
    public class StoreInfo { public int storeId; public long refreshTimestamp; public List<int> productIds = new List<int>(); }
    public class ShopDataResult { public List<StoreInfo> stores = new List<StoreInfo>(); }
    public class ExploreInfo { public int exploreId; public long endTimestamp; }
    public class ExploreDataResult { public List<ExploreInfo> explores = new List<ExploreInfo>(); }
    public class BattleFieldRaidInfo { public uint raidId; public uint scheduleId; public bool isClear; public long startTimestamp; public long endTimestamp; }
    public class BattleFieldRaidDataResult { public List<BattleFieldRaidInfo> infos = new List<BattleFieldRaidInfo>(); }
    public class BattleWeekDataResult { public uint weekId; public int easyChapter; public int hardChapter; public long startDate; }
    public class BattleInfiniteDataResult { public int bestFloor; public int currentFloor; }
    public class PvPInfo { public int point; public int win; public int lose; }
    public class PvPMatchData { public UserInfo opponent; }
    public class RankerInfo { public ulong uid; public string nickname; public int rank; public int score; }
    public class RankingResult { public List<RankerInfo> rankers = new List<RankerInfo>(); }
    public class AssetBundleInfo { public string name; public long size; }
    /// <summary>
    /// Unity also has a type named AssetBundleManifest. Code inside namespace DCCore.Logic gets
    /// this one, because names in the enclosing namespace are found before those from using
    /// directives. The downloader compares its version with the stored bundle version.
    /// </summary>
    public class AssetBundleManifest { public int version; public List<AssetBundleInfo> bundles = new List<AssetBundleInfo>(); }

    /// <summary>
    /// Gives text like "[kNormal] name: message". The host's Format prints this as is, since it
    /// differs from the type name.
    /// </summary>
    public class ChatEntity { public ChatType chatType; public string nickname; public string message; public override string ToString() { return string.Format("[{0}] {1}: {2}", chatType, nickname, message); } }
    public class ClientMonsterCard { public ulong cardId; public int dataId; public int level; }
    /// <summary>
    /// The downloader fills one of these per bundle. currentProgress is currentSize over the total
    /// size, or 1 when the total is 0, and current counts finished bundles out of total.
    /// </summary>
    public class AssetBundleDownLoadProgressInfo { public bool isNewVersion; public float currentProgress; public long currentSize; public int current; public int total; }
}

namespace DCCore.Auth
{
    /// <summary>
    /// -1 lies outside AccountPlatformType's values, 0 to 2.
    /// </summary>
    public class PlatformAuthenticationData { public int platformType = -1; public string platformId; }
}
