/*
 * Runs the login flow against the server: saved logins that go straight to the lobby, a new
 * player's terms and nickname join, join refusals and retries, and the different ways a login
 * error is handled. Each test boots through Start or StartAs and then presses buttons directly on
 * the views it finds in the scene, with Run letting queued requests and scene changes finish. The
 * base class captures the game's console output, so several checks search it for lines the game
 * logs.
 */
using DCCore.Auth;
using DCCore.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LoginTests : GameTest
    {
        /// <summary>
        /// Loading-time keys that the test expects exactly when the account is in a guild; a player
        /// outside a guild must have neither.
        /// </summary>
        private static readonly string[] GuildSteps = { "RequestGuildMemberData : ", "RequestGuildShopData : " };

        [Theory]
        [InlineData("guest-hero", 0, "HERO1001", true)]
        [InlineData("google-newbie", 2, "NEWB1002", false)]
        public void AReturningPlayerRunsTheWholeChainToTheLobby(string platformId, int platformType, string helpId, bool inGuild)
        {
            StartAs(platformId, platformType);

            Assert.Equal(UIType.kLobby, UI.GetCurrentUI().GetUIType());
            Assert.Equal(SceneType.kLobbyScene, SceneManager.Instance.CurrentScene);
            Assert.Equal(helpId, UserManager.Instance.UserHelperId);
            // The Login sector of the loading-time table holds one key per timed login step, so
            // its keys show which requests ran.
            var steps = UI.m_testLodingTime["Login"];
            Assert.Contains("RequestFriendData : ", steps.Keys);
            Assert.Contains("LoginRoutineFullTime : ", steps.Keys);
            foreach (string step in GuildSteps)
                Assert.Equal(inGuild, steps.ContainsKey(step));
        }

        [Fact]
        public void ANewPlayerAgreesToTheTermsAndJoinsWithANickname()
        {
            Start();
            // The base class sets this flag to false before Start, so seeing it true shows the
            // login view turned the button on because no saved login exists.
            Assert.True(UILogin.IsDefaultLoginButtonEnabled);
            Find<UILogin>().OnClickDefaultLoginButton();
            var terms = Find<TermsView>();
            terms.OnClickInfoView();
            terms.OnClickTermView();
            terms.OnClickInfoCheck();
            terms.OnClickOK();
            // With only the info box checked, OK must not move on: no nickname field appears until
            // the terms box is checked as well.
            Assert.Null(Find<InputField>());

            terms.OnClickTermCheck();
            terms.OnClickOK();
            Find<InputField>().text = "rookie";
            Find<UILogin>().OnClickNicknameOkButton();
            Run();

            Assert.Equal(UIType.kLobby, UI.GetCurrentUI().GetUIType());
            Assert.Equal("rookie", UserManager.Instance.Nickname);
            Assert.True(PlatformManager.Instance.IsAutoLogin());
            Assert.False(UIIndicator.IsDisplayed);
            // The two popup lines come from the info and terms links opened above, and the funnel
            // and retention lines come from the agreement and the join.
            foreach (string line in new[] { "[LiveOps] popup info", "[LiveOps] popup term", "[Analytics] Funnel/Initiate/FunnelInitiateAgreementProvision", "[Adbrix] retention Join" })
                Assert.Contains(line, Output.ToString());
        }

        [Fact]
        public void CancellingTheTermsWipesThePlayerPrefsAndQuits()
        {
            // A setting saved before start must be gone after cancelling, which shows that the
            // wipe reaches keys other than login data.
            PlayerPrefs.SetInt("setting_graphiclevel", 2);
            Start();
            Find<UILogin>().OnClickDefaultLoginButton();
            Find<TermsView>().OnClickCancle();

            Assert.False(PlayerPrefs.HasKey("setting_graphiclevel"));
            Assert.True(Application.isQuitting);
        }

        [Theory]
        [InlineData("", "JOIN_ERROR_INPUT")]
        [InlineData("HERO", "JOIN_ERROR_ID")]
        public void AJoinRefusedForTheNicknameShowsItsMessage(string nickname, string error)
        {
            Start();
            // One row uses an empty nickname and the other uses a nickname the server refuses;
            // each alert shows the string-bag entry named message_ plus the error code.
            PlatformManager.Instance.JoinGuest(nickname);
            Run();

            Assert.Equal(LogicDataManager.Instance.StringBagStorage.GetString("message_" + error), Text(Alert(), "m_textMessage"));
            Assert.Equal(UIType.kLogin, UI.GetCurrentUI().GetUIType());
            Assert.False(UIIndicator.IsDisplayed);
        }

        [Fact]
        public void AJoinWithAPlatformIdThatHasAnAccountLogsInInstead()
        {
            Start();
            // guest-hero already has an account with the nickname hero, so the nickname asked for
            // here is dropped and the player enters the lobby as hero.
            PlatformManager.Instance.Join((int)AccountPlatformType.kGuestPlayer, "guest-hero", "another");
            Run();

            Assert.Equal("hero", UserManager.Instance.Nickname);
            Assert.Equal(UIType.kLobby, UI.GetCurrentUI().GetUIType());
        }

        [Fact]
        public void AJoinThatFailsOtherwiseIsSentAgainUntilItGoesThrough()
        {
            Start();
            // The port is kept so that a new server can be started on it later, at the same
            // address the client got from the environment variable.
            int port = Server.Port;
            Server.Stop();
            PlatformManager.Instance.JoinGuest("patient");
            // Single steps with short sleeps give the failing requests time to return; more than
            // one failure line in the output shows that the join was sent again.
            for (int frame = 0; frame < 40; frame++)
            {
                FrameLoop.Step();
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(Output.ToString().Split("JoinRequest failed").Length > 2);

            Server = GameServer.Server.Start(port, System.IO.Path.Combine(System.AppContext.BaseDirectory, "server-state.json"));
            Run();
            Assert.Equal("patient", UserManager.Instance.Nickname);
        }

        [Fact]
        public void ACountryErrorQuitsWhenItsAlertCloses()
        {
            // guest-blocked gets a country error: a back press leaves its alert in place without
            // quitting, and only OK quits.
            StartAs("guest-blocked");
            Back();
            Assert.False(Application.isQuitting);
            Alert().OnClickOkButton();
            Assert.True(Application.isQuitting);
        }

        [Fact]
        public void APopupErrorLogsInAgainWhenItsAlertCloses()
        {
            // After OK on the popup error the login runs again, and for this account it ends in
            // another alert instead of quitting.
            StartAs("guest-noticed");
            Alert().OnClickOkButton();
            Run();

            Assert.NotNull(Alert());
            Assert.False(Application.isQuitting);
        }

        [Fact]
        public void AnyOtherLoginErrorReachesTheErrorEvent()
        {
            // An unknown account gets LOGIN_ERROR_ACCOUNT; unlike the country error, back closes
            // this alert and leaves the login view with its default button shown.
            StartAs("guest-nobody");
            Assert.Contains("LOGIN_ERROR_ACCOUNT", Text(Alert(), "m_textMessage"));
            Back();
            Assert.Null(Alert());
            Assert.False(Application.isQuitting);
            Assert.True(Find<UILogin>().transform.FindChild("m_objectDefaultLoginButton").gameObject.activeSelf);
        }
    }
}
