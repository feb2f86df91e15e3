using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>An alert with one button (index 0) or two (cancel 0, confirm 1).</summary>
    public class UIAlertPopup : UIPopupBase
    {
        [SerializeField] private Text m_textMessage;
        [SerializeField] private GameObject m_objectCancelButton;

        private bool m_twoButtons;
        private bool m_closeOnBack = true;

        public void SetAlert(string message, bool twoButtons, PopupViewDelegate viewDelegate)
        {
            m_textMessage.text = message;
            m_twoButtons = twoButtons;
            m_objectCancelButton.SetActive(twoButtons);
            SetViewDelegate(viewDelegate);
        }

        public void SetCloseOnBack(bool closeOnBack) { m_closeOnBack = closeOnBack; }

        /// <summary>An alert that doesn't close on back still takes the back press, so nothing behind it does.</summary>
        public override bool OnBackPressed() { return m_closeOnBack ? base.OnBackPressed() : true; }

        public void OnClickOkButton() { buttonClickEvent(m_twoButtons ? 1 : 0, true); }

        public void OnClickCancelButton() { buttonClickEvent(0, true); }
    }
}
