using System;
using DCCore.Data;

namespace DCCore.Logic
{
    /// <summary>The adventure guild: the doors to the field raid and the week dungeon.</summary>
    public class UIAdventureGuild : UIBase
    {
        /// <summary>Opens the raid whose window holds now, else the first one.</summary>
        public void OnClickMainViewFieldRaidButton()
        {
            var infos = UserManager.Instance.BattleFieldRaidInfos;
            if (infos == null || infos.Count == 0)
                return;

            DateTime now = DateTime.UtcNow;
            BattleFieldRaidInfo info = infos.Find((x) => now >= TimeUtility.GetTimeFromTimestamp(x.startTimestamp) && now < TimeUtility.GetTimeFromTimestamp(x.endTimestamp));
            UIManager.Instance.OpenFieldRaidView(info ?? infos[0]);
        }

        public void OnClickMainViewWeekDungeonButton()
        {
            UIManager.Instance.Open(UIType.kWeekDungeon);
        }
    }
}
