/*
 * Checks the material item popup, which lists the places an item can come from and marks which of
 * them the player can go to now. Draw loads the popup prefab under the popup canvas, draws an
 * item, runs until its requests finish and returns the active cells. The first cells are fixed
 * sources such as craft, markets and story stages, and the later ones depend on the day, the
 * guild, the raid window and week clears, so the tests pick cells by position.
 */
using System.Linq;
using DCCore.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MaterialPopupTests : GameTest
    {
        private static UIMaterialItemRewardCell[] Draw(int itemId)
        {
            UIMaterialItemPopup popup = Load<UIMaterialItemPopup>("Prefabs/Popup/UIMaterialItemPopup");
            popup.DrawPopup(itemId);
            Run();
            // Passing false leaves out inactive cells, so hidden sources do not count toward the
            // fifteen.
            return popup.transform.GetComponentsInChildren<UIMaterialItemRewardCell>(false);
        }

        private static string Title(UIMaterialItemRewardCell cell) { return Text(cell, "m_textTitle"); }

        private static bool Open(UIMaterialItemRewardCell cell) { return cell.transform.FindChild("m_objectCanGoNow").gameObject.activeSelf; }

        [Fact]
        public void TheItemsSourcesAreListedInOrderAndAnOpenStoryStageOpensTheTower()
        {
            StartAs("guest-hero");
            UIMaterialItemRewardCell[] cells = Draw(101);

            Assert.Equal("Fire Stone", Text(Find<UIMaterialItemPopup>(), "m_textItemName"));
            Assert.Equal("Sprites/Items/item_101", Find<UIMaterialItemPopup>().transform.FindChild("m_imageItemIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal(new[] { "Craft", "Black Market", "Friend Market", "Guild Market", "Episode 1\n(Normal) 1 - 2", "Episode 1\n(Hard) 3 - 1" }, cells.Take(6).Select(Title));
            Assert.Equal(15, cells.Length);
            Assert.False(UIIndicator.IsDisplayed);

            // Cell 4 is the normal story stage; clicking it opens the tower at that stage and
            // closes the popup.
            cells[4].OnClickCell();
            Run();
            Assert.Equal(UIType.kTower, UI.GetCurrentUI().GetUIType());
            Assert.Equal("level 11, chapter 1, stage 2", Text((Component)UI.GetCurrentUI(), "m_textSelection"));
            Assert.Null(Find<UIMaterialItemPopup>());
        }

        [Fact]
        public void OnlyTodaysDayOfWeekChaptersTheGuildsRaidStageTheRaidInItsWindowAndClearedWeekStagesAreOpen()
        {
            StartAs("guest-hero");
            // Skip(6) drops the fixed sources so that the nine open flags line up with the gated
            // cells.
            UIMaterialItemRewardCell[] cells = Draw(101).Skip(6).ToArray();

            Assert.Equal(new[] { true, false, true, false, true, false, true, true, false }, cells.Select(Open));
            // Cell 1 of these is closed, so clicking it shows the can't-join message and leaves
            // the popup open.
            cells[1].OnClickCell();
            Assert.Equal(LogicDataManager.Instance.StringBagStorage.GetString("message_cannotjointhisdungeon"), Text(UIDescriptionText.Instance, "m_textMessage"));
            Assert.NotNull(Find<UIMaterialItemPopup>());
        }

        [Fact]
        public void APlayerBelowTheLevelGatesAndWithoutAGuildSeesOnlyCraftMarketsAndStory()
        {
            StartAs("google-newbie", 2);

            // Without a guild the guild market is missing, and the field raid data is never
            // loaded.
            Assert.Equal(new[] { "Craft", "Black Market", "Friend Market", "Episode 1\n(Normal) 1 - 2", "Episode 1\n(Hard) 3 - 1" }, Draw(101).Select(Title));
            Assert.Null(UserManager.Instance.BattleFieldRaidInfos);
        }

        /// <summary>
        /// Each row pairs a cell index with the screen it should open and that screen's type; the
        /// three markets share kBlackMarket and differ by screen type 0, 1 and 2.
        /// </summary>
        [Theory]
        [InlineData(0, UIType.kCraftItem, 101)]
        [InlineData(1, UIType.kBlackMarket, 0)]
        [InlineData(2, UIType.kBlackMarket, 1)]
        [InlineData(3, UIType.kBlackMarket, 2)]
        [InlineData(6, UIType.kDayOfWeekDungeon, 0)]
        [InlineData(8, UIType.kGuild, 0)]
        [InlineData(10, UIType.kFieldRaid, 0)]
        [InlineData(12, UIType.kSelectFriendCard, 0)]
        public void AnOpenSourceGoesToItsScreenAndClosesThePopup(int cell, UIType screen, int screenType)
        {
            StartAs("guest-hero");
            Draw(101)[cell].OnClickCell();
            Run();

            Assert.Equal(screen, UI.GetCurrentUI().GetUIType());
            Assert.Equal(screenType, UI.GetCurrentUIScreenType());
            Assert.Null(Find<UIMaterialItemPopup>());
        }
    }
}
