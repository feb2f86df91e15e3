/*
 * Row classes for the game's data tables, and storage classes that hold whole tables as
 * dictionaries keyed by id (scenes are keyed by SceneType). Rows nest: a story episode holds
 * chapters, each chapter holds stages, and each stage holds a reward list. Day-of-week, guild
 * raid, field raid and week battles each hold their stages directly. Collection fields inside rows
 * start empty, while the storage dictionaries have no initializer and stay null until filled. The
 * only logic is VipDataStorage.MaxVipLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Rows of the data tables under Resources/Data, one JSON file a table, keyed by the row id.
namespace DCCore.Logic
{
    public class SceneData
    {
        public UIType startUI;
        public Dictionary<UIType, string> uiList = new Dictionary<UIType, string>();
    }

    public class AccountData
    {
        public List<string> open_contents = new List<string>();
        public List<string> lock_contents = new List<string>();
    }

    public class ItemData
    {
        public string resource;
        public string name;
        public string desc;
    }

    public class ProductData
    {
        public int type_ID;
        public int store_ID;
    }

    public class CraftData
    {
        public int result_value;
    }

    public class GuildLevelData
    {
        /// <summary>
        /// CalculateGuildLevel compares a guild's points with this value for each level row.
        /// </summary>
        public long point;
        public int store_id;
    }

    public class BattleEpisodeData
    {
        public string episode_name;
        public Dictionary<int, BattleStoryData> chapterList = new Dictionary<int, BattleStoryData>();
    }

    public class BattleStoryData
    {
        public Dictionary<int, StageData> stageList = new Dictionary<int, StageData>();
    }

    public class StageData
    {
        public List<int> view_rewardList = new List<int>();
    }

    public class BattleDayOfWeekData
    {
        /// <summary>
        /// Keyed by System.DayOfWeek, which is why System is imported.
        /// </summary>
        public Dictionary<DayOfWeek, bool> open = new Dictionary<DayOfWeek, bool>();
        public Dictionary<int, DayOfWeekStageData> stageList = new Dictionary<int, DayOfWeekStageData>();
    }

    public class DayOfWeekStageData
    {
        public string stage_name;
        public List<int> view_rewardList = new List<int>();
    }

    public class BattleGuildRaidData
    {
        public Dictionary<int, BattleGuildRaidStageData> stageList = new Dictionary<int, BattleGuildRaidStageData>();
    }

    public class BattleGuildRaidStageData
    {
        public string stage_name;
        public List<int> view_rewardList = new List<int>();
    }

    public class BattleFieldRaidData
    {
        public string raid_name;
        public List<string> bossList = new List<string>();
        public Dictionary<int, FieldRaidStageData> stageList = new Dictionary<int, FieldRaidStageData>();
    }

    public class FieldRaidStageData
    {
        public string stage_name;
        public List<int> view_rewardList = new List<int>();
    }

    public class BattleWeekData
    {
        public Dictionary<int, BattleWeekStageData> stageList = new Dictionary<int, BattleWeekStageData>();
    }

    public class BattleWeekStageData
    {
        public string stage_name;
        public List<int> view_rewardList = new List<int>();
    }

    public class GlobalValueData
    {
        public double time_offset;
    }

    public class SpinboardData
    {
        public string name;
        public Dictionary<int, SpinboardLevelData> spinboardLevelDataDict = new Dictionary<int, SpinboardLevelData>();
    }

    public class SpinboardLevelData
    {
        public int power;
        public int cost;
    }

    public class VipData
    {
        public int charge;
        public Dictionary<int, VipBenefitData> benefitData = new Dictionary<int, VipBenefitData>();
    }

    public class VipBenefitData
    {
        public string benefit_name;
        public int benefit_value;
    }

    // The storages LogicDataManager fills from Resources/Data.
    public class SceneDataStorage { public Dictionary<SceneType, SceneData> SceneDataDict; }
    public class AccountDataStorage { public Dictionary<int, AccountData> AccountDataDict; }
    public class ItemDataStorage { public Dictionary<int, ItemData> ItemDataDict; }
    public class ProductDataStorage { public Dictionary<int, ProductData> ProductDataDict; }
    public class CraftDataStorage { public Dictionary<int, CraftData> CraftDataDict; }
    /// <summary>
    /// Keys are guild levels. CalculateGuildLevel returns the highest key whose point value is
    /// reached.
    /// </summary>
    public class GuildDataStorage { public Dictionary<int, GuildLevelData> GuildLevelDataDict; }
    public class BattleStoryDataStorage { public Dictionary<int, BattleEpisodeData> BattleEpisodeDataDict; }
    public class BattleDayOfWeekDataStorage { public Dictionary<int, BattleDayOfWeekData> BattleDayOfWeekDataDict; }
    public class BattleGuildRaidDataStorage { public Dictionary<int, BattleGuildRaidData> BattleGuildRaidDataDict; }
    public class BattleFieldRaidDataStorage { public Dictionary<int, BattleFieldRaidData> BattleFieldRaidDataDict; }
    public class BattleWeekDataStorage { public Dictionary<int, BattleWeekData> BattleWeekDataDict; }
    /// <summary>
    /// Holds a single row rather than a dictionary.
    /// </summary>
    public class GlobalValueDataStorage { public GlobalValueData GlobalValueData; }
    public class SpinboardDataStorage { public Dictionary<int, SpinboardData> SpinboardDataDict; }

    public class VipDataStorage
    {
        public Dictionary<int, VipData> VipDataDict;
        /// <summary>
        /// Returns the largest key, so keys {0, 1, 5} give 5. On an empty dictionary, Max throws
        /// InvalidOperationException.
        /// </summary>
        public int MaxVipLevel { get { return VipDataDict.Keys.Max(); } }
    }
}
