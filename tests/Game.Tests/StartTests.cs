/*
 * Checks UIManager's screen history, and the popup controller's hold on the back key, starting
 * from the login screen with no saved login. A plain open hides the screen below it, while opening
 * with the extra arguments lays the new screen over it and records a screen type. Close and Back
 * return to the previous entry, and ClearHistories drops everything but login. A popup on screen
 * takes the back press before the screens do.
 */
using DCCore.Logic;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void OpenOverlayCloseAndBackFollowTheHistory()
        {
            Start();
            IUI tower = UI.Open(UIType.kTower);
            IUI guild = UI.Open(UIType.kGuild);
            // The extra arguments open craft with screen type 5 as an overlay, so guild stays
            // active beneath it.
            IUI craft = UI.Open(UIType.kCraftItem, 5, true);
            Assert.True(guild.IsActive() && craft.IsActive());
            Assert.False(tower.IsActive());
            Assert.Equal(5, UI.GetCurrentUIScreenType());
            Assert.Same(guild, UI.GetUI(UIType.kGuild));

            UI.Close(UIType.kCraftItem);
            Assert.Same(guild, UI.GetCurrentUI());
            Assert.False(craft.IsActive());

            Back();
            Assert.Same(tower, UI.GetCurrentUI());
            Assert.True(tower.IsActive());
            Assert.False(guild.IsActive());

            UI.Open(UIType.kGuild);
            bool cleared = false;
            // The callback runs after Run, leaving only the login screen and turning the others
            // off.
            UI.ClearHistories(() => cleared = true);
            Run();
            Assert.True(cleared);
            Assert.Equal(UIType.kLogin, UI.GetCurrentUI().GetUIType());
            Assert.False(tower.IsActive() || guild.IsActive());

            IUI login = UI.GetCurrentUI();
            UI.Open(UIType.kCraftItem, 5, true);
            UI.Open(UIType.kTower);
            // Closing the top screen brings back both the overlay and the screen beneath it.
            UI.Close(UIType.kTower);
            Assert.True(login.IsActive() && craft.IsActive());

            UI.Close(UIType.kCraftItem);
            UI.Close(UIType.kLogin);
            // Closing the last screen leaves no current screen.
            Assert.Null(UI.GetCurrentUI());
        }

        [Fact]
        public void APopupTakesTheBackPressBeforeTheScreens()
        {
            Start();
            IUI tower = UI.Open(UIType.kTower);
            int clicked = -1;
            var viewDelegate = new PopupViewDelegate();
            viewDelegate.ButtonClicked += (index) => clicked = index;
            UI.PopupController.DisplayAlertPopup("first", true, viewDelegate);
            UI.PopupController.DisplayAlertPopup("second", true);
            Run();
            Assert.Equal(2, UI.PopupController.PopupCount);

            // Back closes the top popup, second, and leaves first; its OK button then reports
            // index 1 to the delegate.
            Back();
            Assert.Equal("first", Text(Alert(), "m_textMessage"));
            Alert().OnClickOkButton();
            Run();
            Assert.Equal(1, clicked);
            Assert.Equal(0, UI.PopupController.PopupCount);
            Assert.True(tower.IsActive());
        }
    }
}
