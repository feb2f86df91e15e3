/*
 * Tracks the story tower's level tab, chapter data id and stage. The single selection line is
 * redrawn each time any of them changes or the screen is displayed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The story tower: level tab, chapter and stage picked.</summary>
    public class UITower : UIBase
    {
        [SerializeField] private Text m_textSelection;

        private int m_chapterDataId;
        private int m_levelType;
        private int m_stage;

        public void SetChapterDataId(int chapterDataId)
        {
            m_chapterDataId = chapterDataId;
            draw();
        }

        /// <summary>
        /// Changing the level or the chapter leaves the stage as it was; only Selected changes it.
        /// </summary>
        public void LevelTypeButtonChanged(int levelType)
        {
            m_levelType = levelType;
            draw();
        }

        public void Selected(int stage)
        {
            m_stage = stage;
            draw();
        }

        public override void Display(int uiScreenType)
        {
            base.Display(uiScreenType);
            draw();
        }

        private void draw()
        {
            m_textSelection.text = string.Format("level {0}, chapter {1}, stage {2}", m_levelType, m_chapterDataId, m_stage);
        }
    }
}
