using System;
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>
    /// Base of the popups under "UI Root/PopupCanvas". A button reports its index to the popup's delegate and may close it.
    /// </summary>
    public class UIPopupBase : MonoBehaviour
    {
        public static event Action<UIPopupBase> PopupCreatedEvent;
        public static event Action<UIPopupBase> PopupDestroyedEvent;

        protected PopupViewDelegate m_viewDelegate;

        public void SetViewDelegate(PopupViewDelegate viewDelegate) { m_viewDelegate = viewDelegate; }

        protected virtual void Awake()
        {
            if (PopupCreatedEvent != null)
                PopupCreatedEvent(this);
        }

        protected virtual void OnDestroy()
        {
            if (PopupDestroyedEvent != null)
                PopupDestroyedEvent(this);
        }

        public void buttonClickEvent(int buttonIndex, bool destroyPopup)
        {
            if (m_viewDelegate != null)
                m_viewDelegate.OnButtonClicked(buttonIndex);

            if (destroyPopup)
                DestroyPopup();
        }

        public void DestroyPopup()
        {
            Destroy(gameObject);
        }

        /// <summary>The back button closes the popup as its first button does.</summary>
        public virtual bool OnBackPressed()
        {
            buttonClickEvent(0, true);
            return true;
        }
    }

    public class PopupViewDelegate
    {
        public event Action<int> ButtonClicked;

        public void OnButtonClicked(int buttonIndex)
        {
            if (ButtonClicked != null)
                ButtonClicked(buttonIndex);
        }
    }
}
