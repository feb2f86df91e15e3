/*
 * Shows which spinboard is being crafted or levelled up, with its name from the table and the
 * player's level. SetSpinboard must come before Display.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>Crafts (screen type 0) or levels up (1) a spinboard.</summary>
    public class UISpinboardLevelUpView : UIBase
    {
        [SerializeField] private Text m_textSpinboard;

        private int m_dataId;
        private SpinboardInfo m_info;

        public void SetSpinboard(int dataId, SpinboardInfo info)
        {
            m_dataId = dataId;
            m_info = info;
        }

        public override void Display(int uiScreenType)
        {
            base.Display(uiScreenType);
            LogicDataManager data = LogicDataManager.Instance;
            // Screen type 1 reads "level up" and any other value reads "craft". A null info shows
            // "-" as the level, while an id missing from the table throws.
            m_textSpinboard.text = string.Format("{0}: {1} Lv.{2}", uiScreenType == 1 ? "level up" : "craft",
                data.StringBagStorage.GetString(data.SpinboardDataStorage.SpinboardDataDict[m_dataId].name), m_info == null ? "-" : m_info.level.ToString());
        }
    }
}
