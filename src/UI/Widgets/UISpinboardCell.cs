/*
 * Shows one spinboard row from the table, plus the player's copy, and forwards craft, level-up and
 * equip clicks to actions the list supplies. SetSpinboard stores the data id, level table and
 * owned info that the click handlers read. SetButtonEvents must run before a craft or level-up
 * click, since those call their actions without a null check. The level data sent with each click
 * is looked up again from the stored table every time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>One spinboard of the table, with the player's copy if owned ("-" where not).</summary>
    public class UISpinboardCell : MonoBehaviour
    {
        [SerializeField] private Text m_textName;
        [SerializeField] private Text m_textLevel;
        [SerializeField] private Text m_textPower;
        [SerializeField] private Text m_textEquipped;

        private int m_dataId;
        private Dictionary<int, SpinboardLevelData> m_levelDataDict;
        private SpinboardInfo m_info;
        private Action<int, SpinboardLevelData> m_craft;
        private Action<int, SpinboardLevelData, SpinboardInfo> m_levelUp;
        private Action<int, SpinboardLevelData, SpinboardInfo> m_equip;

        /// <summary>The level data of the player's level, level 1 when not owned.</summary>
        private SpinboardLevelData levelData
        {
            get
            {
                SpinboardLevelData data;
                // A level missing from the table leaves data null rather than throwing. For
                // example, an owned board at level 3 with no entry 3 gets null.
                m_levelDataDict.TryGetValue(m_info == null ? 1 : m_info.level, out data);
                return data;
            }
        }

        public void SetSpinboard(int index, int dataId, Dictionary<int, SpinboardLevelData> levelDataDict, SpinboardInfo info)
        {
            LogicDataManager data = LogicDataManager.Instance;
            m_dataId = dataId;
            m_levelDataDict = levelDataDict;
            m_info = info;
            // The data id must be in the spinboard table, or the indexer throws.
            m_textName.text = data.StringBagStorage.GetString(data.SpinboardDataStorage.SpinboardDataDict[dataId].name);
            m_textLevel.text = info == null ? "-" : info.level.ToString();
            // Power needs both an owned copy and level data for its level.
            m_textPower.text = info == null || levelData == null ? "-" : levelData.power.ToString();
            m_textEquipped.text = info == null ? "-" : (info.equipped ? "equipped" : "not equipped");
        }

        public void SetButtonEvents(Action<int, SpinboardLevelData> craft, Action<int, SpinboardLevelData, SpinboardInfo> levelUp, Action<int, SpinboardLevelData, SpinboardInfo> equip)
        {
            m_craft = craft;
            m_levelUp = levelUp;
            m_equip = equip;
        }

        public void OnClickCraftButton() { m_craft(m_dataId, levelData); }

        public void OnClickLevelUpButton() { m_levelUp(m_dataId, levelData, m_info); }

        /// <summary>Only an owned spinboard can be equipped.</summary>
        public void OnClickEquipButton()
        {
            if (m_info != null)
                m_equip(m_dataId, levelData, m_info);
        }

        public void Display(bool display) { gameObject.SetActive(display); }
    }
}
