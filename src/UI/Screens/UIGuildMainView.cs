using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The guild screen's main view: shows the tab picked.</summary>
    public class UIGuildMainView : MonoBehaviour
    {
        [SerializeField] private Text m_textTab;

        public void Tab(int tab)
        {
            m_textTab.text = LogicDataManager.Instance.StringBagStorage.GetString(string.Format("guildview_tab{0}", tab));
        }
    }
}
