using System;
using System.Collections.Generic;

namespace DCCore.Logic
{
    /// <summary>The player's dungeon clears, the helpers offered for a dungeon, and the open rules built on them.</summary>
    public class DungeonManager : TMonoSingleton<DungeonManager>
    {
        public List<DungeonClearInfo> DungeonClearInfos { get; set; }
        public List<UserInfo> Helpers { get; private set; }
        public bool AutoPlay { get; set; }

        public override void Initialize()
        {
            DungeonClearInfos = new List<DungeonClearInfo>();
        }

        public void RequestDungeonHelper(bool refresh, PlayType playType, Action<string> taskDone)
        {
            UserManager.Request<DungeonHelperRequest, UserListResult>(new DungeonHelperRequest { playType = (int)playType, refresh = refresh }, (result) => Helpers = result.users, taskDone);
        }

        /// <summary>Each day-of-week chapter with whether it is open on that day.</summary>
        public Dictionary<int, bool> GetOpenedSymbolDict(DayOfWeek day)
        {
            var openedSymbolDict = new Dictionary<int, bool>();
            foreach (var pair in TMonoSingleton<LogicDataManager>.Instance.BattleDayOfWeekDataStorage.BattleDayOfWeekDataDict)
            {
                bool open;
                openedSymbolDict[pair.Key] = pair.Value.open.TryGetValue(day, out open) && open;
            }
            return openedSymbolDict;
        }

        /// <summary>A story stage is open when it is a chapter's first stage or the stage before it is cleared.</summary>
        public bool CheckAllowJoinStoryDungeon(int episode, int chapter, int stage)
        {
            return stage == 1 || null != DungeonClearInfos.Find((info) => info.playType == (int)PlayType.kStory && info.chapter == chapter && info.stage == stage - 1);
        }
    }
}
