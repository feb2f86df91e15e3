/*
 * Shows this week's easy and hard chapters from UserManager and the tab and stage picked. The join
 * button records the stage and opens friend selection for a week play.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The week dungeon: this week's chapters, the tab (0 easy, 1 hard) and the stage to join.</summary>
    public class UIWeekDungeon : UIBase
    {
        [SerializeField] private Text m_textWeek;
        [SerializeField] private Text m_textSelection;

        private int m_tab;
        private int m_stage;

        public void TabSelect(int tab)
        {
            m_tab = tab;
            draw();
        }

        public void OnClickWeekDungeonMainViewJoinButton(int stage)
        {
            m_stage = stage;
            draw();
            // The selection is drawn before the friend view opens, and no join action is passed.
            UIManager.Instance.OpenSelectFriendView(PlayType.kWeek, null);
        }

        public override void Display(int uiScreenType)
        {
            base.Display(uiScreenType);
            draw();
        }

        private void draw()
        {
            BattleWeekDataResult week = UserManager.Instance.BattleWeekDataResult;
            m_textWeek.text = week == null ? "-" : string.Format("week {0}: easy {1}, hard {2}", week.weekId, week.easyChapter, week.hardChapter);
            // The chapter follows the tab: 0 gives the easy chapter, any other value the hard one,
            // and 0 when there is no week data.
            m_textSelection.text = string.Format("tab {0} (chapter {1}), stage {2}", m_tab, week == null ? 0 : (m_tab == 0 ? week.easyChapter : week.hardChapter), m_stage);
        }
    }
}
