/*
 * Keeps the picked tab index and shows it as "tab N". Initialize either goes back to tab 0 or
 * redraws the last tab picked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>A row of tabs; shows the one picked.</summary>
    public class TabView : MonoBehaviour
    {
        [SerializeField] private Text m_textTab;

        private int m_currentTab;

        public void Initialize(bool resetToFirst)
        {
            OnClickTab(resetToFirst ? 0 : m_currentTab);
        }

        public void OnClickTab(int tab)
        {
            m_currentTab = tab;
            m_textTab.text = string.Format("tab {0}", tab);
        }
    }
}
