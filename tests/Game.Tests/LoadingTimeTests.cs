/*
 * Checks UIManager's loading-time table without booting the game: AddTestLoadingTime sums into an
 * entry (1 + 2 = 3), SetTestLoadingTime replaces it (5 then 4 leaves 4), and an unknown sector
 * such as Lobby gets its own inner dictionary.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoadingTimeTests
    {
        [Fact]
        public void SetOverwritesAddAddsAndAMissingSectorIsCreated()
        {
            FrameLoop.Reset();
            UIManager manager = new GameObject("UIManager").AddComponent<UIManager>();

            manager.AddTestLoadingTime("Login", "a", 1f);
            manager.AddTestLoadingTime("Login", "a", 2f);
            manager.SetTestLoadingTime("Login", "b", 5f);
            manager.SetTestLoadingTime("Login", "b", 4f);
            manager.SetTestLoadingTime("Lobby", "c", 7f);

            Assert.Equal(3f, manager.m_testLodingTime["Login"]["a"]);
            Assert.Equal(4f, manager.m_testLodingTime["Login"]["b"]);
            Assert.Equal(7f, manager.m_testLodingTime["Lobby"]["c"]);
            FrameLoop.Reset();
        }
    }
}
