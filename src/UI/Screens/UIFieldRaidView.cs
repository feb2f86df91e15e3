/*
 * Shows one field raid: its name, schedule id, UTC start and end times and clear count, and its
 * boss names through the string table. SetFieldRaidData must run before Display or
 * DrawBossMonsterUIs, since both read the stored info and data.
 */
using System.Linq;
using DCCore.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>A field raid: its window, clears and bosses.</summary>
    public class UIFieldRaidView : UIBase
    {
        [SerializeField] private Text m_textRaid;
        [SerializeField] private Text m_textBosses;

        private BattleFieldRaidInfo m_info;
        private BattleFieldRaidData m_data;
        private int m_clearCount;

        public void SetFieldRaidData(BattleFieldRaidInfo info, BattleFieldRaidData data, int clearCount)
        {
            m_info = info;
            m_data = data;
            m_clearCount = clearCount;
        }

        public override void Display(int uiScreenType)
        {
            base.Display(uiScreenType);
            // The stored timestamps are converted by TimeUtility and printed to the minute.
            m_textRaid.text = string.Format("{0} #{1} {2:yyyy-MM-dd HH:mm} ~ {3:yyyy-MM-dd HH:mm} UTC, cleared {4}",
                getString(m_data.raid_name), m_info.scheduleId, TimeUtility.GetTimeFromTimestamp(m_info.startTimestamp), TimeUtility.GetTimeFromTimestamp(m_info.endTimestamp), m_clearCount);
        }

        public void DrawBossMonsterUIs()
        {
            // Each boss entry is a string key, looked up and joined with commas.
            m_textBosses.text = string.Join(", ", m_data.bossList.Select((x) => getString(x)));
        }

        private static string getString(string key) { return LogicDataManager.Instance.StringBagStorage.GetString(key); }
    }
}
