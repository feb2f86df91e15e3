using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>
    /// The start: the component the engine runs first. It loads the data, applies the saved language's font and the
    /// saved settings, initializes UIManager and the login scene, and shows the login view.
    /// </summary>
    public class ApplicationMain : MonoBehaviour
    {
        public static string ClientVersion { get { return "1.0.0"; } }

        private void Start()
        {
            FontChanger.ChangeFontFile(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage);
            TMonoSingleton<UIDescriptionText>.Instance.ResetFontFiles();
            UISettingsPopup.InitailizeDefaultValue();
            _ = TMonoSingleton<AssetBundleDownLoader>.Instance;
            UIManager uiManager = TMonoSingleton<UIManager>.Instance;
            uiManager.InitializeDelegate();
            TMonoSingleton<SceneManager>.Instance.StartScene(SceneType.kLoginScene);
        }
    }
}
