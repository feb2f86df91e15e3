/*
 * Builds the game's read-only data at startup. Initialize deserializes one JSON text asset per
 * table from Resources into a typed storage object. Other singletons later read those storages
 * through the Instance, as DungeonManager does for day-of-week chapters and SceneManager does for
 * each scene's first screen. Most tables are dictionaries keyed by id or SceneType, while
 * GlobalValueData is a single object. The string bag is created empty here and is not loaded from
 * a table in this code.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>Loads every data table from Resources/Data and the string bag of the current language.</summary>
    public class LogicDataManager : TMonoSingleton<LogicDataManager>
    {
        public SceneDataStorage SceneDataStorage { get; private set; }
        public AccountDataStorage AccountDataStorage { get; private set; }
        public ItemDataStorage ItemDataStorage { get; private set; }
        public ProductDataStorage ProductDataStorage { get; private set; }
        public CraftDataStorage CraftDataStorage { get; private set; }
        public GuildDataStorage GuildDataStorage { get; private set; }
        public BattleStoryDataStorage BattleStoryDataStorage { get; private set; }
        public BattleDayOfWeekDataStorage BattleDayOfWeekDataStorage { get; private set; }
        public BattleGuildRaidDataStorage BattleGuildRaidDataStorage { get; private set; }
        public BattleFieldRaidDataStorage BattleFieldRaidDataStorage { get; private set; }
        public BattleWeekDataStorage BattleWeekDataStorage { get; private set; }
        public GlobalValueDataStorage GlobalValueDataStorage { get; private set; }
        public SpinboardDataStorage SpinboardDataStorage { get; private set; }
        public VipDataStorage VipDataStorage { get; private set; }
        public StringBagStorage StringBagStorage { get; private set; }

        /// <summary>
        /// This must run before any other manager reads a storage, because until then each property
        /// is null. If a table's asset is missing, its dictionary is null inside a non-null
        /// storage, so the lookup fails in the reader and not here.
        /// </summary>
        public override void Initialize()
        {
            SceneDataStorage = new SceneDataStorage { SceneDataDict = LoadTable<Dictionary<SceneType, SceneData>>("SceneData") };
            AccountDataStorage = new AccountDataStorage { AccountDataDict = LoadTable<Dictionary<int, AccountData>>("AccountData") };
            ItemDataStorage = new ItemDataStorage { ItemDataDict = LoadTable<Dictionary<int, ItemData>>("ItemData") };
            ProductDataStorage = new ProductDataStorage { ProductDataDict = LoadTable<Dictionary<int, ProductData>>("ProductData") };
            CraftDataStorage = new CraftDataStorage { CraftDataDict = LoadTable<Dictionary<int, CraftData>>("CraftData") };
            GuildDataStorage = new GuildDataStorage { GuildLevelDataDict = LoadTable<Dictionary<int, GuildLevelData>>("GuildLevelData") };
            BattleStoryDataStorage = new BattleStoryDataStorage { BattleEpisodeDataDict = LoadTable<Dictionary<int, BattleEpisodeData>>("BattleEpisodeData") };
            BattleDayOfWeekDataStorage = new BattleDayOfWeekDataStorage { BattleDayOfWeekDataDict = LoadTable<Dictionary<int, BattleDayOfWeekData>>("BattleDayOfWeekData") };
            BattleGuildRaidDataStorage = new BattleGuildRaidDataStorage { BattleGuildRaidDataDict = LoadTable<Dictionary<int, BattleGuildRaidData>>("BattleGuildRaidData") };
            BattleFieldRaidDataStorage = new BattleFieldRaidDataStorage { BattleFieldRaidDataDict = LoadTable<Dictionary<int, BattleFieldRaidData>>("BattleFieldRaidData") };
            BattleWeekDataStorage = new BattleWeekDataStorage { BattleWeekDataDict = LoadTable<Dictionary<int, BattleWeekData>>("BattleWeekData") };
            GlobalValueDataStorage = new GlobalValueDataStorage { GlobalValueData = LoadTable<GlobalValueData>("GlobalValueData") };
            SpinboardDataStorage = new SpinboardDataStorage { SpinboardDataDict = LoadTable<Dictionary<int, SpinboardData>>("SpinboardData") };
            VipDataStorage = new VipDataStorage { VipDataDict = LoadTable<Dictionary<int, VipData>>("VipData") };
            StringBagStorage = new StringBagStorage();
        }

        public static T LoadTable<T>(string tableName)
        {
            // The path is resolved under a Resources folder and leaves out the file extension, so
            // "SceneData" loads the asset at Data/SceneData.
            TextAsset asset = Resources.Load<TextAsset>(string.Format("Data/{0}", tableName));
            // A missing asset yields default(T), which is null for every table type used here.
            // Malformed JSON is not caught, so Json.NET's exception reaches Initialize.
            return asset == null ? default(T) : JsonConvert.DeserializeObject<T>(asset.text);
        }
    }
}
