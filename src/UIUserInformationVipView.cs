/*
 * Fills the VIP panel of user information. SetUserVipLevel shows the player's level and progress
 * toward the next level's charge. SetVipData shows one level's benefits and lets the before and
 * next buttons step through levels between 0 and the maximum. Benefit rows are created as needed
 * and reused.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DCCore.Logic;
using SuperAwesome.Library;

public class UIUserInformationVipView : MonoBehaviour
{
//*********************************************************************
//    Public or Asscessor Method
//*********************************************************************
    public void SetUserVipLevel(int level, int currentPoint)
    {
        var vipData = TMonoSingleton<LogicDataManager>.Instance.VipDataStorage.VipDataDict[level];
        // The Dictionary indexer on level throws if the level is missing. The next level is
        // optional and is null at the top level.
        var nextVipData = TMonoSingleton<LogicDataManager>.Instance.VipDataStorage.VipDataDict.ContainsKey(level + 1) == true ? TMonoSingleton<LogicDataManager>.Instance.VipDataStorage.VipDataDict[level + 1] : null;

        this.setUserVipLevelText(level);
        // At the top level there is no next data, so the required point is 0.
        this.setRequireVipPoint(currentPoint, nextVipData != null ? nextVipData.charge : 0);
    }

    private void setUserVipLevelText(int level)
    {
        this.m_textVipLevel.text = level.ToString();
        this.m_textVipLevelShadow.text = level.ToString();
    }

    private void setRequireVipPoint(int currentPoint, int requirePoint)
    {
        // The bar is the fraction of the next level's charge already reached. For example, 150 of
        // 300 gives 0.5 and the text "150/300".
        this.m_sliderVipRequirePoint.value = (float)currentPoint / (float)requirePoint;
        var pointText = string.Format("{0}/{1}", currentPoint, requirePoint);
        this.m_textVipRequirePointCount.text = pointText;
        this.m_textVipRequirePointCountShadow.text = pointText;
    }

    public void SetVipData(int level)
    {
        m_currentVipLevel = level;
        var maxLevel = TMonoSingleton<LogicDataManager>.Instance.VipDataStorage.MaxVipLevel;
        var vipData = TMonoSingleton<LogicDataManager>.Instance.VipDataStorage.VipDataDict[level];

        this.setBenefitTitle(level);
        this.setVipRequirePointDescription(vipData.charge);
        this.setBeforeVipLevelButton(level);
        this.setNextVipLevelButton(level, maxLevel);
        this.setBenefitList(vipData.benefitData);
        // A vertical normalized position of 1 puts the benefit list back at its top for each level
        // shown.
        this.m_scrollRect.verticalNormalizedPosition = 1.0f;
    }

    private void setBenefitTitle(int currentVipLevel)
    {
        this.m_textVipLevelBenefitTitle.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("userinformation_vipbenefittitle"), currentVipLevel);
    }

    private void setVipRequirePointDescription(int requirePoint)
    {
        this.m_textVipRequirePointDescription.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("userinformation_viprequirepoint"), requirePoint);
    }

    private void setBeforeVipLevelButton(int currentVipLevel)
    {
        // The before button is visible only above level 0. Its text is still set, for example to
        // -1 at level 0.
        this.m_beforeButtonObject.SetActive(currentVipLevel > 0);
        this.m_textBeforeVipLevel.text = (currentVipLevel - 1).ToString();
    }

    private void setNextVipLevelButton(int currentVipLevel, int maxVipLevel)
    {
        // The next button is visible only below MaxVipLevel. Together with the check above, this
        // keeps the click handlers within 0 to the maximum.
        this.m_nextButtonObject.SetActive(currentVipLevel < maxVipLevel);
        this.m_textNextVipLevel.text = (currentVipLevel + 1).ToString();
    }

    private void setBenefitList(Dictionary<int, VipBenefitData> benefitDict)
    {
        // Creates only the missing rows. A smaller dictionary than the row list makes the count
        // negative, so nothing is added.
        this.generateRequireBenefitUIs(benefitDict.Count - this.m_benefitUIList.Count);

        var index = 0;
        foreach (var pair in benefitDict)
        {
            // Rows whose benefit_value is 0 or less are hidden, so a level shows only the benefits
            // it actually grants.
            if (index < benefitDict.Count && pair.Value.benefit_value > 0)
            {
                this.m_benefitUIList[index].SetBenefit(pair.Value);
                this.m_benefitUIList[index].Display(true);
            }
            else
            {
                this.m_benefitUIList[index].Display(false);
            }

            ++index;
        }
    }

    private void generateRequireBenefitUIs(int requireCount)
    {
        for (var loop = 0; loop < requireCount; ++loop)
            this.m_benefitUIList.Add(InstantiationHelper.Instantiate<UIBenefit>(this.m_benefitUIObject, this.m_scrollRect.content, false));
    }

//*********************************************************************
//    Event Handling
//*********************************************************************
    public void OnClickBeforeVipLevelButton()
    {
        // Steps the stored level by one and redraws. The range depends on the button being hidden
        // at level 0.
        SetVipData(m_currentVipLevel - 1);
    }

    public void OnClickNextVipLevelButton()
    {
        SetVipData(m_currentVipLevel + 1);
    }

//*********************************************************************
//    Privte - Field
//*********************************************************************
    [SerializeField] private Text m_textVipLevel;

    [SerializeField] private Text m_textVipLevelShadow;

    [SerializeField] private Text m_textVipRequirePointCount;

    [SerializeField] private Text m_textVipRequirePointCountShadow;

    [SerializeField] private Slider m_sliderVipRequirePoint;

    [SerializeField] private Text m_textVipLevelBenefitTitle;

    [SerializeField] private Text m_textVipRequirePointDescription;

    [SerializeField] private Text m_textBeforeVipLevel;

    [SerializeField] private GameObject m_beforeButtonObject;

    [SerializeField] private Text m_textNextVipLevel;

    [SerializeField] private GameObject m_nextButtonObject;

    [SerializeField] private ScrollRect m_scrollRect;

    [SerializeField] private GameObject m_benefitUIObject;

    private int m_currentVipLevel = 0;

    private List<UIBenefit> m_benefitUIList = new List<UIBenefit>();
}
