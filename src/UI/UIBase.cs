using System;
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>
    /// Base of every screen. Close hides the screen and raises ClosedEvent, which UIManager uses to pop its history.
    /// A plain UIBase carrying its UIType serves a screen that needs nothing more; its title shows the type and screen type.
    /// </summary>
    public class UIBase : MonoBehaviour, IUI
    {
        public static event Action ClosedEvent;

        [SerializeField] protected UIType m_uiType;
        [SerializeField] protected bool m_closeOnBack = true;
        [SerializeField] protected Text m_textTitle;

        protected int m_uiScreenType;

        public UIType GetUIType() { return m_uiType; }

        public virtual void Initialize() { gameObject.SetActive(false); }

        public virtual void Dispose() { }

        public virtual void Open() { gameObject.SetActive(true); }

        public virtual void Display(int uiScreenType)
        {
            m_uiScreenType = uiScreenType;
            gameObject.SetActive(true);
            m_textTitle.text = string.Format("{0} ({1})", m_uiType, uiScreenType);
        }

        public virtual void Hide() { gameObject.SetActive(false); }

        public virtual void Close()
        {
            gameObject.SetActive(false);
            if (ClosedEvent != null)
                ClosedEvent();
        }

        public bool IsActive() { return gameObject.activeSelf; }

        public virtual bool OnBackPressed()
        {
            if (false == m_closeOnBack || false == IsActive())
                return false;

            Close();
            return true;
        }
    }
}
