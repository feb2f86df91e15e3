/*
 * Drives the game's chat and menu through its UI object. Chat records are pushed onto database
 * paths and the resulting chat list is read back. The menu images are checked after ActiveMenu,
 * which must clear the materials of open menus and gray locked ones down to their children.
 */
using System.Linq;
using DCCore.Logic;
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ChatAndMenuTests : GameTest
    {
        private static void Push(string path, string chatType, string message)
        {
            FirebaseDatabase.Push(path, "{\"chatType\":\"" + chatType + "\",\"nickname\":\"hero\",\"message\":\"" + message + "\"}");
        }

        [Fact]
        public void MessagesOnTheThreeListenedPathsReachTheChatListExceptNotices()
        {
            Start();
            Push("LIVE/chanel1", "kNormal", "hello");
            Push("LIVE/gacha", "kGacha", "lucky");
            Push("LIVE/Notice", "kNotice", "maintenance");
            // chanel2 is not one of the listened paths and notices are dropped, so only "hello"
            // and "lucky" arrive, in push order.
            Push("LIVE/chanel2", "kNormal", "elsewhere");

            Assert.Equal(new[] { "hello", "lucky" }, UI.ChatList.Select((chat) => chat.message));
        }

        [Fact]
        public void TheChatListKeepsTheNewestThirty()
        {
            Start();
            // Thirty-one messages into a list of thirty push out the oldest, "1", so the list runs
            // from "2" to "31". The notice pushed after them must leave the list unchanged.
            for (int i = 1; i <= 31; i++)
                Push("LIVE/chanel1", "kNormal", i.ToString());
            Push("LIVE/Notice", "kNotice", "notice");

            Assert.Equal(30, UI.ChatList.Count);
            Assert.Equal("2", UI.ChatList[0].message);
            Assert.Equal("31", UI.ChatList[29].message);
        }

        [Fact]
        public void ActiveMenuClearsTheOpenContentsAndGraysTheLockedOnesWithTheirChildren()
        {
            StartAs("google-newbie", 2);
            Image[] guild = GameObject.Find("MenuGuild").transform.GetComponentsInChildren<Image>(true);
            Image[] raid = GameObject.Find("MenuRaid").transform.GetComponentsInChildren<Image>(true);
            // The guild images get a material first, so the test can see ActiveMenu clear it. For
            // this account the guild menu must end open and the raid menu locked and gray.
            foreach (Image image in guild)
                image.material = new Material("old");

            UI.ActiveMenu();

            Assert.All(guild, (image) => Assert.Null(image.material));
            Assert.All(raid, (image) => Assert.Equal("m_grayscaleMaterial", image.material.name));
        }
    }
}
