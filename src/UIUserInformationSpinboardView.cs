/*
 * Shows the player's spinboards as a scrolling list of reusable cells, one per entry in a data
 * dictionary. Cells are created only when more are needed, and extra ones are hidden. Each cell's
 * craft and level-up buttons open the level-up window on different pages, and its equip button
 * asks the server to equip the board and then redraws the list.
 */
using UnityEngine;
using SuperAwesome.Library;
using DCCore.Logic;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIUserInformationSpinboardView : MonoBehaviour
{
//*********************************************************************
//    Public or Asscessor Method
//*********************************************************************
    public void SetSpinboardCells(Dictionary<int, SpinboardData> dataDict)
    {
        // Only the shortfall is created. With 5 entries and 3 cells, 2 are added. With 4 entries
        // and 5 cells the count is -1, so the loop adds none.
        this.generateRequireSpinboardCell(dataDict.Count - this.m_cells.Count);

        var index = 0;
        foreach (var key in dataDict.Keys)
        {
            var spinboardInfo = TMonoSingleton<UserManager>.Instance.UserSpinboardBag.FindSpinboardInfo(key);
            this.m_cells[index].SetSpinboard(index, key, dataDict[key].spinboardLevelDataDict, spinboardInfo);
            this.m_cells[index].SetButtonEvents((dataId, spinboardData) => {
                this.onSelectedCraftButton(dataId, spinboardData);
            }, (dataId, spinboardData, _spinboardInfo) => {
                this.onSelectedLevelUpButton(dataId, spinboardData, _spinboardInfo);
            }, (dataId, spinboardData, _spinboardInfo) => {
                this.onSelectedEquipButton(dataId, spinboardData, _spinboardInfo);
            });
            this.m_cells[index].Display(true);

            ++index;
        }

        // Cells past the dictionary's count stay in the list but are hidden, so they can be reused
        // later.
        for (var loop = index; loop < this.m_cells.Count; ++loop)
            this.m_cells[loop].Display(false);
    }

//*********************************************************************
//    Private or Protected Method
//*********************************************************************
    private void generateRequireSpinboardCell(int requireCount)
    {
        for (var loop = 0; loop < requireCount; ++loop)
            this.m_cells.Add(InstantiationHelper.Instantiate<UISpinboardCell>(this.m_objectCellPrefab, this.m_scrollRect.content, false));
    }

    private void onSelectedCraftButton(int dataId, SpinboardLevelData spinboardData)
    {
        // The craft callback carries no SpinboardInfo, so it is looked up again by data id before
        // the level-up view is filled.
        var spinboardInfo = TMonoSingleton<UserManager>.Instance.UserSpinboardBag.FindSpinboardInfo(dataId);
        var view = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kSpinboardLevelUp) as UISpinboardLevelUpView;
        view.SetSpinboard(dataId, spinboardInfo);
        // The level-up window opens with 0 here and with 1 from the level-up button. The view is
        // filled before Open in both cases.
        TMonoSingleton<UIManager>.Instance.Open(UIType.kSpinboardLevelUp, 0);
    }

    private void onSelectedLevelUpButton(int dataId, SpinboardLevelData spinboardData, SpinboardInfo spinboardInfo)
    {
        var view = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kSpinboardLevelUp) as UISpinboardLevelUpView;
        view.SetSpinboard(dataId, spinboardInfo);
        TMonoSingleton<UIManager>.Instance.Open(UIType.kSpinboardLevelUp, 1);
    }

    private void onSelectedEquipButton(int dataId, SpinboardLevelData spinboardData, SpinboardInfo spinboardInfo)
    {
        // Only a success redraws the list, and it redraws every cell from the full spinboard data.
        // An error string is ignored.
        TMonoSingleton<UserManager>.Instance.UserSpinboardBag.RequestEquipSpinboard(spinboardInfo.spinboardId, (error) => {
            if (string.IsNullOrEmpty(error) == true)
            {
                this.SetSpinboardCells(TMonoSingleton<LogicDataManager>.Instance.SpinboardDataStorage.SpinboardDataDict);
            }
        });
    }

//*********************************************************************
//    Privte - Field
//*********************************************************************
    [SerializeField] private ScrollRect m_scrollRect = null;

    [SerializeField] private GameObject m_objectCellPrefab = null;

    private List<UISpinboardCell> m_cells = new List<UISpinboardCell>();
}
