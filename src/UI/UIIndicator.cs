/*
 * Keeps one loading indicator. It is created from a prefab under the popup canvas the first time
 * it is shown or hidden, then reused.
 */
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>The loading indicator: one object under the popup canvas, shown while the game waits.</summary>
    public class UIIndicator : MonoBehaviour
    {
        private static UIIndicator s_indicator;

        /// <summary>
        /// False before the first Display call, since no indicator exists yet.
        /// </summary>
        public static bool IsDisplayed { get { return s_indicator != null && s_indicator.gameObject.activeSelf; } }

        public static void Display(bool show, bool blockInput = true)
        {
            if (s_indicator == null)
            {
                // If no popup canvas is found, a null parent is passed.
                GameObject popupCanvas = GameObject.Find("UI Root/PopupCanvas");
                s_indicator = InstantiationHelper.Instantiate<UIIndicator>(Resources.Load<GameObject>("Prefabs/UI/UIIndicator"), popupCanvas != null ? popupCanvas.transform : null, false);
            }
            s_indicator.gameObject.SetActive(show);
        }

        public static void CloseIndicator()
        {
            Display(false);
        }
    }
}
