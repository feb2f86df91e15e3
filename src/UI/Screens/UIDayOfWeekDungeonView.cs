/*
 * Shows the day-of-week dungeon's day, which chapters are open, and the chapter and stage picked.
 * Each setter stores its value and redraws both texts at once, and Display redraws too, so the
 * labels always follow the latest call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The day-of-week dungeon: today's open chapters, the chapter tab and the stage picked.</summary>
    public class UIDayOfWeekDungeonView : UIBase
    {
        [SerializeField] private Text m_textDay;
        [SerializeField] private Text m_textSelection;

        private DayOfWeek m_dayOfWeek;
        private Dictionary<int, bool> m_openedSymbolDict = new Dictionary<int, bool>();
        private int m_chapter;
        private int m_stage;

        public void SetView(DayOfWeek dayOfWeek, Dictionary<int, bool> openedSymbolDict)
        {
            m_dayOfWeek = dayOfWeek;
            m_openedSymbolDict = openedSymbolDict;
            draw();
        }

        /// <summary>The first open chapter (0 when none is open).</summary>
        public void SetDefaultTab()
        {
            // FirstOrDefault follows the dictionary's enumeration order. With no open entry it
            // yields a default pair, whose Key is 0.
            m_chapter = m_openedSymbolDict.FirstOrDefault((x) => x.Value).Key;
            // A new chapter starts back at stage 0.
            m_stage = 0;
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
            // Example: Monday with {1: true, 2: false} gives "Monday: 1 open, 2 closed".
            m_textDay.text = string.Format("{0}: {1}", m_dayOfWeek, string.Join(", ", m_openedSymbolDict.Select((x) => string.Format("{0} {1}", x.Key, x.Value ? "open" : "closed"))));
            m_textSelection.text = string.Format("chapter {0}, stage {1}", m_chapter, m_stage);
        }
    }
}
