/*
 * Drives the lobby's game-mode screens through UIManager after a saved-login start, checking which
 * screen becomes current, the text that server data puts on it, and whether the loading indicator
 * is gone again. Each test starts with StartAs, so the login chain has already reached the lobby.
 * Opening a view queues work that finishes only when Run drains the frame loop, so checks on data
 * or on the current screen come after Run. The week-deck tests read the kWeekDungeon deck before
 * and after opening the guild to see whether it was replaced by four empty slots.
 */
using System;
using System.Collections.Generic;
using DCCore.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameModeTests : GameTest
    {
        /// <summary>
        /// Casts the screen that UIManager holds for the type to Component so that Text can look up
        /// a child by path; a screen that is not a component would throw here.
        /// </summary>
        private static string Screen(UIType type, string text) { return Text((Component)UI.GetUI(type), text); }

        /// <summary>
        /// Read again on each access, so it follows every Open, Close or Back made before it.
        /// </summary>
        private static UIType Current { get { return UI.GetCurrentUI().GetUIType(); } }

        [Fact]
        public void TheAdventureGuildOpensAfterItsDataAndLeadsToTheFieldRaidAndTheWeekDungeon()
        {
            StartAs("guest-hero");
            // The flag becomes true only if the completion callback fires, and checking it after
            // Run shows that the open ran to its end.
            bool done = false;
            UI.OpenAdventureGuild(() => done = true);
            Run();
            Assert.True(done);
            Assert.Equal(UIType.kAdventureGuild, Current);
            Assert.False(UIIndicator.IsDisplayed);
            Assert.NotNull(UserManager.Instance.BattleWeekDataResult);

            var guild = (UIAdventureGuild)UI.GetUI(UIType.kAdventureGuild);
            // The guild's buttons switch screens within the click, with no Run, so the field raid
            // screen is current straight away.
            guild.OnClickMainViewFieldRaidButton();
            Assert.Equal(UIType.kFieldRaid, Current);
            Assert.Contains("#11", Screen(UIType.kFieldRaid, "m_textRaid"));
            Assert.Contains("cleared 1", Screen(UIType.kFieldRaid, "m_textRaid"));
            Assert.Equal("Salamander, Ifrit", Screen(UIType.kFieldRaid, "m_textBosses"));

            guild.OnClickMainViewWeekDungeonButton();
            Assert.Equal(UIType.kWeekDungeon, Current);
        }

        /// <summary>
        /// The two guest-hero rows differ only in time_offset, and the newbie row uses platform
        /// type 2 with no offset; only the first row expects the deck to be emptied.
        /// </summary>
        [Theory]
        [InlineData("guest-hero", 0, 0, true)]
        [InlineData("guest-hero", 0, -24 * 8, false)]
        [InlineData("google-newbie", 2, 0, false)]
        public void TheWeekDeckIsEmptiedOnlyWhenItHoldsCardsFromBeforeAStartedWeek(string platformId, int platformType, double timeOffset, bool emptied)
        {
            StartAs(platformId, platformType);
            // The offset is set after the lobby has loaded but before the guild opens, so only the
            // week check made while opening sees it.
            LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.time_offset = timeOffset;
            // The deck is read first so that rows expecting no emptying can compare it against the
            // deck afterwards.
            List<ulong> before = UserManager.Instance.UserMonsterCardBag.GetDeck((int)DecK.kWeekDungeon);

            UI.OpenAdventureGuild(null);
            Run();

            Assert.Equal(emptied, UI.isResetWeekDeck);
            // An emptied deck is four zero slots, not an empty list.
            Assert.Equal(emptied ? new List<ulong> { 0, 0, 0, 0 } : before, UserManager.Instance.UserMonsterCardBag.GetDeck((int)DecK.kWeekDungeon));
            Assert.Equal(UIType.kAdventureGuild, Current);
        }

        [Fact]
        public void TheAdventureGuildStillOpensWhenTheWeekDeckCannotBeEmptied()
        {
            StartAs("guest-hero");
            // The battle-week data is fetched while the server still runs, and the server is then
            // stopped, so the later request that would empty the deck cannot succeed.
            UserManager.Instance.RequestBattleWeekData((error) => { }, false);
            Run();
            Server.Stop();

            bool done = false;
            UI.OpenAdventureGuild(() => done = true);
            Run();

            Assert.True(done);
            Assert.False(UIIndicator.IsDisplayed);
            // The guild must still call back and hide the indicator, and the account's deck with
            // its two cards stays as it was.
            Assert.Equal(new List<ulong> { 2001, 2002, 0, 0 }, UserManager.Instance.UserMonsterCardBag.GetDeck((int)DecK.kWeekDungeon));
        }

        [Fact]
        public void AWeekDeckChangedThisWeekStays()
        {
            StartAs("guest-hero");
            // UpdateDeck replaces the deck before the guild opens, and the guild's week check is
            // expected to leave this new deck alone.
            UserManager.Instance.UserMonsterCardBag.UpdateDeck((int)DecK.kWeekDungeon, new List<ulong> { 7, 0, 0, 0 });

            UI.OpenAdventureGuild(null);
            Run();

            Assert.False(UI.isResetWeekDeck);
            Assert.Equal(new List<ulong> { 7, 0, 0, 0 }, UserManager.Instance.UserMonsterCardBag.GetDeck((int)DecK.kWeekDungeon));
        }

        [Fact]
        public void TheInfiniteDungeonAndTheCompetitionShowTheRankers()
        {
            StartAs("guest-hero");
            UI.OpenInfiniteDungeonView(true);
            Run();
            Assert.Equal(UIType.kInfiniteDungeon, Current);
            Assert.Equal("best 18, current 7", Screen(UIType.kInfiniteDungeon, "m_textFloor"));
            Assert.StartsWith("1. hero 18", Screen(UIType.kInfiniteDungeon, "m_textRankers"));

            bool done = false;
            // Unlike the infinite dungeon view, the competition view takes a completion callback,
            // which is checked after Run.
            UI.OpenCompertitionView(() => done = true);
            Run();
            Assert.True(done);
            Assert.Equal(UIType.kCompetition, Current);
            Assert.NotNull(UserManager.Instance.PVPInfo);
            Assert.False(UIIndicator.IsDisplayed);
        }

        [Fact]
        public void ThePvPScreensOpenWithTheirData()
        {
            StartAs("google-newbie", 2);
            UI.OpenPvPMainView();
            Run();
            Assert.Equal(UIType.kPvPMain, Current);
            Assert.Equal("3", Screen(UIType.kPvPMain, "m_textRank"));

            UI.OpenPvPReadyView();
            Run();
            Assert.Equal(UIType.kPvPReady, Current);
            // After Run the match data carries an opponent for the ready screen.
            Assert.NotNull(UserManager.Instance.CurrentMatchData.opponent);

            UI.OpenPvPRankingView();
            Run();
            Assert.Equal(UIType.kPvPRank, Current);
            Assert.StartsWith("1. hero 1250", Screen(UIType.kPvPRank, "m_textRankers"));
        }

        [Fact]
        public void TheDayOfWeekDungeonOpensOnTheServersWeekday()
        {
            StartAs("guest-hero");
            // The view's text is read with no Run, so it is drawn during this open call.
            UIDayOfWeekDungeonView view = UI.OpenDayOfWeekView();

            // The expected weekday comes from UTC shifted by nine hours, the day the screen is
            // expected to name.
            DayOfWeek day = DateTime.UtcNow.AddHours(9).DayOfWeek;
            Assert.Equal(day + ": 1 open, 2 closed", Screen(UIType.kDayOfWeekDungeon, "m_textDay"));
            Assert.Equal("chapter 1, stage 0", Screen(UIType.kDayOfWeekDungeon, "m_textSelection"));
            Assert.Equal(UIType.kDayOfWeekDungeon, Current);
        }

        [Fact]
        public void TheHelperViewShowsTheHelpersAndItsJoinButtonRunsTheJoin()
        {
            StartAs("guest-hero");
            bool joined = false;
            // The callback given with PlayType.kWeek is the join action; the view's join button
            // calls it directly, with no Run needed.
            UI.OpenSelectFriendView(PlayType.kWeek, () => joined = true);
            Run();

            Assert.Equal(UIType.kSelectFriendCard, Current);
            Assert.Equal("kWeek", Screen(UIType.kSelectFriendCard, "m_textPlayType"));
            Assert.StartsWith("newbie Lv.1", Screen(UIType.kSelectFriendCard, "m_textHelpers"));
            ((UIFriendCardView)UI.GetUI(UIType.kSelectFriendCard)).OnClickJoinDungeonButton();
            Assert.True(joined);
        }

        [Fact]
        public void AnotherPlayersCardIsShownOnTheFirstDisplay()
        {
            StartAs("guest-hero");
            // The card is built locally and its text is read with no Run, so its id 9, data id 301
            // and level 4 must already show on the first display.
            UI.OpenOtherMonsterCardInformationView(new ClientMonsterCard { cardId = 9, dataId = 301, level = 4 });

            Assert.StartsWith("card 9: monster 301 Lv.4", Screen(UIType.kOtherMonsterCardInformation, "m_textMonsterCard"));
        }
    }
}
