/*
 * Shows one source of a material, with its title and a marker for whether the player can go there
 * now, and runs the source's select action on click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>One place a material comes from; a click goes there.</summary>
    public class UIMaterialItemRewardCell : MonoBehaviour
    {
        [SerializeField] private Text m_textTitle;
        [SerializeField] private GameObject m_objectCanGoNow;

        private UIMaterialItemPopup.GainData m_gainData;

        public void SetCell(UIMaterialItemPopup.GainData gainData)
        {
            m_gainData = gainData;
            m_textTitle.text = gainData.title;
            m_objectCanGoNow.SetActive(gainData.canGonow);
        }

        public void OnClickCell()
        {
            // A source with no select action ignores the click.
            if (m_gainData.onSelect != null)
                m_gainData.onSelect();
        }
    }
}
