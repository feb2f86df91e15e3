/*
 * Tracks every open popup by listening to the static created and destroyed events that UIPopupBase
 * raises in Awake and OnDestroy, so the list is in creation order. InitializePopupList must run
 * before AddPopupDestroyedEvent, because the handlers write to the list. The back button goes to
 * the newest popup, and alert popups are built from a prefab under the root given to
 * SetPopupUIRoot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>Keeps the open popups, newest last, and shows the alert popups under the popup root.</summary>
    public class UIPopupManager
    {
        public const string AlertPopupPath = "Prefabs/Popup/AlertPopup";

        private List<UIPopupBase> m_popupList;
        private Transform m_popupUIRoot;

        public void InitializePopupList() { m_popupList = new List<UIPopupBase>(); }

        public void AddPopupDestroyedEvent()
        {
            UIPopupBase.PopupCreatedEvent += onPopupCreated;
            UIPopupBase.PopupDestroyedEvent += onPopupDestroyed;
        }

        public void RemovePopupDestroyedEvent()
        {
            UIPopupBase.PopupCreatedEvent -= onPopupCreated;
            UIPopupBase.PopupDestroyedEvent -= onPopupDestroyed;
        }

        private void onPopupCreated(UIPopupBase popup) { m_popupList.Add(popup); }

        private void onPopupDestroyed(UIPopupBase popup) { m_popupList.Remove(popup); }

        /// <summary>
        /// Throws if read before InitializePopupList has created the list.
        /// </summary>
        public int PopupCount { get { return m_popupList.Count; } }

        public void SetPopupUIRoot(Transform popupUIRoot) { m_popupUIRoot = popupUIRoot; }

        /// <summary>The newest open popup takes the back press and closes.</summary>
        public bool CheckShoudCloseAPopupAndClose()
        {
            if (m_popupList.Count == 0)
                return false;

            // The popup's answer is returned, so the caller knows whether the press was used. The
            // popup leaves the list only when its OnDestroy raises the destroyed event.
            return m_popupList[m_popupList.Count - 1].OnBackPressed();
        }

        public UIAlertPopup DisplayAlertPopup(string message, bool twoButtons, PopupViewDelegate viewDelegate = null, object param = null, bool topMost = false)
        {
            UIAlertPopup popup = InstantiationHelper.Instantiate<UIAlertPopup>(Resources.Load<GameObject>(AlertPopupPath), m_popupUIRoot, false);
            popup.SetAlert(message, twoButtons, viewDelegate);
            return popup;
        }

        public UIAlertPopup DisplayLoginAlertPopup(string message, bool twoButtons, bool topMost, PopupViewDelegate viewDelegate, object param, bool closeOnBack)
        {
            UIAlertPopup popup = DisplayAlertPopup(message, twoButtons, viewDelegate, param, topMost);
            // This is set after the alert is built, so it overrides the alert's default of closing
            // on back.
            popup.SetCloseOnBack(closeOnBack);
            return popup;
        }
    }
}
