/*
 * Lists the dungeon helpers held by DungeonManager under the current play type, and runs the join
 * action the caller registered when the join button is pressed. ResetFriendCard clears both the
 * play type and the action, so a caller must set them again after a reset.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The helpers to take into the dungeon about to start; the join button runs the caller's action.</summary>
    public class UIFriendCardView : UIBase
    {
        [SerializeField] private Text m_textPlayType;
        [SerializeField] private Text m_textHelpers;

        private PlayType m_playType;
        private Action m_joinDungeonButtonClicked;

        public void ResetFriendCard()
        {
            m_playType = default(PlayType);
            m_joinDungeonButtonClicked = null;
            draw();
        }

        public void SetCurrentPlayType(PlayType playType)
        {
            m_playType = playType;
            draw();
        }

        public void SetJoinDungeonButtonClickedEvent(Action joinDungeonButtonClicked) { m_joinDungeonButtonClicked = joinDungeonButtonClicked; }

        public void OnClickJoinDungeonButton()
        {
            // With no action set, for example right after a reset, the click does nothing.
            if (m_joinDungeonButtonClicked != null)
                m_joinDungeonButtonClicked();
        }

        public override void Display(int uiScreenType)
        {
            base.Display(uiScreenType);
            draw();
        }

        private void draw()
        {
            var helpers = DungeonManager.Instance.Helpers;
            m_textPlayType.text = m_playType.ToString();
            // A null helper list shows an empty text; otherwise each helper gets one "nickname
            // Lv.level" line.
            m_textHelpers.text = helpers == null ? string.Empty : string.Join("\n", helpers.Select((x) => string.Format("{0} Lv.{1}", x.nickname, x.level)));
        }
    }
}
