using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>The guild screen; its main view holds the tabs.</summary>
    public class UIGuild : UIBase
    {
        [SerializeField] private UIGuildMainView m_mainView;

        public UIGuildMainView GetMainView() { return m_mainView; }
    }
}
