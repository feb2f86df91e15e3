/*
 * Tests drive the user-information spinboard and VIP views through the shared GameTest harness.
 * Each test starts a session as a named account, loads a view prefab under the canvas and feeds it
 * logic data. It then reads back labels, active flags and the current UI. Spinboard cells are
 * looked up again after each update, so the checks see the view's current cells.
 */
using System.Collections.Generic;
using System.Linq;
using DCCore.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UserInformationTests : GameTest
    {
        /// <summary>
        /// Includes inactive children, so hidden pooled cells are counted too; the pool test relies
        /// on this.
        /// </summary>
        private static UISpinboardCell[] Cells(Component view) { return view.transform.GetComponentsInChildren<UISpinboardCell>(true); }

        /// <summary>
        /// The spinboard table from the logic data singleton, keyed by id; tests pass it whole or
        /// cut down.
        /// </summary>
        private static Dictionary<int, SpinboardData> Spinboards { get { return LogicDataManager.Instance.SpinboardDataStorage.SpinboardDataDict; } }

        [Fact]
        public void EachSpinboardGetsACellWhoseButtonsCraftLevelUpAndEquip()
        {
            StartAs("guest-hero");
            var view = Load<UIUserInformationSpinboardView>("Prefabs/UI/UIUserInformationSpinboardView", "UI Root/Canvas");
            view.SetSpinboardCells(Spinboards);
            UISpinboardCell[] cells = Cells(view);
            // The guest account's data yields three cells: only the first is equipped and the
            // third shows a dash.
            Assert.Equal(new[] { "equipped", "not equipped", "-" }, cells.Select((cell) => Text(cell, "m_textEquipped")));

            // Craft on the third cell opens the level-up UI on screen 0; level up on the first
            // cell then switches that UI to screen 1, showing Lv.2.
            cells[2].OnClickCraftButton();
            Assert.Equal(UIType.kSpinboardLevelUp, UI.GetCurrentUI().GetUIType());
            Assert.Equal(0, UI.GetCurrentUIScreenType());
            cells[0].OnClickLevelUpButton();
            Assert.Equal(1, UI.GetCurrentUIScreenType());
            Assert.EndsWith("Lv.2", Text((Component)UI.GetCurrentUI(), "m_textSpinboard"));

            cells[1].OnClickEquipButton();
            // Run processes the queued equip request; afterwards the equipped label has moved from
            // the first cell to the second.
            Run();
            Assert.Contains("SpinboardEquipRequest uid=1001 -> ok", Output.ToString());
            Assert.Equal(new[] { "not equipped", "equipped", "-" }, Cells(view).Select((cell) => Text(cell, "m_textEquipped")));
        }

        [Fact]
        public void TheCellPoolOnlyGrowsAndHidesTheCellsLeftOver()
        {
            StartAs("guest-hero");
            var view = Load<UIUserInformationSpinboardView>("Prefabs/UI/UIUserInformationSpinboardView", "UI Root/Canvas");
            view.SetSpinboardCells(Spinboards);
            // One pair shrinks the data to a single spinboard; the two extra cells are hidden, not
            // destroyed, and the same objects return when all three are shown again.
            view.SetSpinboardCells(Spinboards.Take(1).ToDictionary((pair) => pair.Key, (pair) => pair.Value));

            UISpinboardCell[] cells = Cells(view);
            Assert.Equal(new[] { true, false, false }, cells.Select((cell) => cell.gameObject.activeSelf));
            view.SetSpinboardCells(Spinboards);
            Assert.Equal(3, Cells(view).Count((cell) => cell.gameObject.activeSelf));
            Assert.Equal(cells, Cells(view));
        }

        [Fact]
        public void TheVipViewShowsTheProgressAndStepsThroughTheLevelsWithTheirBenefits()
        {
            StartAs("guest-hero");
            var view = Load<UIUserInformationVipView>("Prefabs/UI/UIUserInformationVipView", "UI Root/Canvas");
            view.SetUserVipLevel(1, 150);
            Assert.Equal("1", Text(view, "m_textVipLevel"));
            Assert.Equal("150/300", Text(view, "m_textVipRequirePointCount"));
            // 150 of 300 points gives a slider value of 0.5.
            Assert.Equal(0.5f, view.transform.FindChild("m_sliderVipRequirePoint").GetComponent<Slider>().value);

            // At level 0 the before button is hidden and no benefit rows are active.
            view.SetVipData(0);
            Assert.False(view.transform.FindChild("m_beforeButtonObject").gameObject.activeSelf);
            Assert.True(view.transform.FindChild("m_nextButtonObject").gameObject.activeSelf);
            Assert.Empty(view.transform.GetComponentsInChildren<UIBenefit>(false));

            view.OnClickNextVipLevelButton();
            UIBenefit[] benefits = view.transform.GetComponentsInChildren<UIBenefit>(false);
            Assert.Equal(new[] { "5" }, benefits.Select((benefit) => Text(benefit, "m_textValue")));
            // The description formats the localized string with 100 points for the next level.
            Assert.Equal(string.Format(LogicDataManager.Instance.StringBagStorage.GetString("userinformation_viprequirepoint"), 100), Text(view, "m_textVipRequirePointDescription"));

            view.OnClickNextVipLevelButton();
            view.OnClickNextVipLevelButton();
            // Three steps reach the last level, which hides the next button and lists two
            // benefits.
            Assert.False(view.transform.FindChild("m_nextButtonObject").gameObject.activeSelf);
            Assert.Equal(2, view.transform.GetComponentsInChildren<UIBenefit>(false).Length);
            view.OnClickBeforeVipLevelButton();
            Assert.Equal("3", Text(view, "m_textNextVipLevel"));
        }
    }
}
