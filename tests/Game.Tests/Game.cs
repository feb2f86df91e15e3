using System;
using System.IO;
using System.Linq;
using DCCore.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Boots the game as the example host does, in the engine stand-in, against a fresh game-server stand-in on a
    /// free loopback port and an empty PlayerPrefs file.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected GameServer.Server Server;
        protected StringWriter Output = new StringWriter();
        private TextWriter m_console = Console.Out;

        protected GameTest()
        {
            Console.SetOut(TextWriter.Synchronized(Output));
            FrameLoop.Reset();
            UILogin.IsDefaultLoginButtonEnabled = false;
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
            Server = GameServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "server-state.json"));
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
        }

        public void Dispose()
        {
            FrameLoop.Reset();
            Server.Stop();
            File.Delete(PlayerPrefs.FilePath);
            Console.SetOut(m_console);
        }

        /// <summary>Creates the start scene and runs until the login view waits.</summary>
        protected void Start()
        {
            var root = new GameObject("UI Root");
            new GameObject("Canvas").transform.SetParent(root.transform);
            new GameObject("PopupCanvas").transform.SetParent(root.transform);
            new GameObject("ApplicationMain").AddComponent<ApplicationMain>();
            Run();
        }

        /// <summary>Ends the game and starts it again on the same PlayerPrefs and server.</summary>
        protected void Restart()
        {
            FrameLoop.Reset();
            Start();
        }

        /// <summary>Starts with the saved login of a server account and runs the login chain to the lobby.</summary>
        protected void StartAs(string platformId, int platformType = 0)
        {
            PlayerPrefs.SetString("platform_data", "{\"platformType\":" + platformType + ",\"platformId\":\"" + platformId + "\"}");
            Start();
        }

        protected static void Run() { FrameLoop.RunUntilIdle(); }

        /// <summary>The phone's back button, pressed for one frame.</summary>
        protected static void Back()
        {
            Input.PressKey(KeyCode.Escape);
            FrameLoop.Step();
            Run();
        }

        /// <summary>Instantiates a prefab under a parent, as the host's load command does.</summary>
        protected static T Load<T>(string prefab, string parent = "UI Root/PopupCanvas") where T : Component
        {
            return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab), GameObject.Find(parent).transform).GetComponent<T>();
        }

        protected static T Find<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

        protected static UIManager UI { get { return UIManager.Instance; } }

        protected static string Text(Component owner, string path) { return owner.transform.FindChild(path).GetComponent<Text>().text; }

        protected static UIAlertPopup Alert() { return Find<UIAlertPopup>(); }
    }
}
