using UnityEngine;
using UnityEngine.UI;
using DCCore.Auth;
using DCCore.Logic;

/// <summary>
/// The login view. It runs LoginRoutine: a saved login goes straight through; otherwise the default (guest) login
/// button leads to the terms, then the nickname, then the join. When the chain is done the game goes to the lobby.
/// </summary>
public class UILogin : UIBase
{
    public static bool IsDefaultLoginButtonEnabled { get; set; }

    [SerializeField] private LoginRoutine m_loginRoutine;
    [SerializeField] private TermsView m_termsView;
    [SerializeField] private GameObject m_objectDefaultLoginButton;
    [SerializeField] private GameObject m_objectNicknameView;
    [SerializeField] private InputField m_inputFieldNickname;

    public override void Initialize()
    {
        base.Initialize();
        m_loginRoutine.Initialize();
        m_loginRoutine.SetEventDelegate(onLoginDone, onLoginError);
    }

    public override void Dispose()
    {
        m_loginRoutine.Dispose();
    }

    public override void Display(int uiScreenType)
    {
        base.Display(uiScreenType);

        if (IsDefaultLoginButtonEnabled || false == m_loginRoutine.TryAutoLogin())
            IsDefaultLoginButtonEnabled = true;
        else
            UIIndicator.Display(true, true);

        m_objectDefaultLoginButton.SetActive(IsDefaultLoginButtonEnabled);
    }

    public void OnClickDefaultLoginButton()
    {
        m_termsView.gameObject.SetActive(true);
        m_termsView.Init();
    }

    public void DisplayNicknameUI()
    {
        m_termsView.gameObject.SetActive(false);
        m_objectNicknameView.SetActive(true);
        m_inputFieldNickname.text = string.Empty;
    }

    public void OnClickNicknameOkButton()
    {
        TMonoSingleton<PlatformManager>.Instance.JoinGuest(m_inputFieldNickname.text);
    }

    private void onLoginDone()
    {
        IsDefaultLoginButtonEnabled = false;
        UIIndicator.CloseIndicator();
        TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kLobbyScene, null, null, true, SceneTransitionAnimationType.kBasic);
    }

    private void onLoginError(string error)
    {
        UIIndicator.CloseIndicator();
        // The saved login failed, so the player signs in again as a new player would.
        IsDefaultLoginButtonEnabled = true;
        m_objectDefaultLoginButton.SetActive(true);
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_loginfailed"), error), false);
    }
}
