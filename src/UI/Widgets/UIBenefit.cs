/*
 * Fills one VIP benefit row with its name from the string table and its value, and shows or hides
 * the row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>One VIP benefit row.</summary>
    public class UIBenefit : MonoBehaviour
    {
        [SerializeField] private Text m_textName;
        [SerializeField] private Text m_textValue;

        public void SetBenefit(VipBenefitData benefitData)
        {
            m_textName.text = LogicDataManager.Instance.StringBagStorage.GetString(benefitData.benefit_name);
            m_textValue.text = benefitData.benefit_value.ToString();
        }

        public void Display(bool display) { gameObject.SetActive(display); }
    }
}
