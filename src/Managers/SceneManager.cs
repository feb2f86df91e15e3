using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>
    /// The current scene. A change disposes the scene's UI, destroys its screens and popups, switches the scene,
    /// initializes the new scene's UI and opens its first screen.
    /// </summary>
    public class SceneManager : TMonoSingleton<SceneManager>
    {
        public SceneType CurrentScene { get; private set; }

        public void ChangeScene(SceneType sceneType, object sceneParam, object transitionParam, bool showLoading, SceneTransitionAnimationType animationType)
        {
            UIManager uiManager = TMonoSingleton<UIManager>.Instance;
            uiManager.DisposeOfCurrentSceneData();
            foreach (string canvas in new[] { "UI Root/Canvas", "UI Root/PopupCanvas" })
            {
                Transform root = GameObject.Find(canvas).transform;
                for (int i = root.childCount - 1; i >= 0; i--)
                    Object.Destroy(root.GetChild(i).gameObject);
            }
            StartScene(sceneType);
        }

        public void StartScene(SceneType sceneType)
        {
            CurrentScene = sceneType;
            UIManager uiManager = TMonoSingleton<UIManager>.Instance;
            uiManager.InitializeCurrentSceneData();
            uiManager.Open(TMonoSingleton<LogicDataManager>.Instance.SceneDataStorage.SceneDataDict[sceneType].startUI);
        }
    }
}
