/*
 * Shows the agreement screen before nickname entry. Two check buttons toggle their own flag and
 * marker, OK moves on to the nickname UI only when both are checked, and Cancel clears all saved
 * preferences and quits.
 */
using UnityEngine;

public class TermsView : MonoBehaviour {
	[SerializeField] private UILogin	m_uiLogin	= null;
	[SerializeField] private GameObject m_infoCheck = null;
	[SerializeField] private GameObject m_termCheck	= null;

	public GUIText status;

	private bool m_okInfo = false;
	private bool m_okTerm = false;

	public void Init()
	{
		m_okInfo = false;
		m_okTerm = false;
		m_infoCheck.SetActive(false);
		m_termCheck.SetActive(false);
	}

	public void OnClickInfoCheck()
	{
		m_okInfo = !m_okInfo;
		m_infoCheck.SetActive(m_okInfo);
	}

	public void OnClickTermCheck()
	{
		m_okTerm = !m_okTerm;
		m_termCheck.SetActive(m_okTerm);
	}

	public void OnClickInfoView()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("info");
	}

	public void OnClickTermView()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("term");
	}

	public void OnClickOK()
	{
		// OK does nothing until both boxes are checked. When both are, it logs a funnel event and
		// opens the nickname UI.
		if (m_okInfo && m_okTerm)
		{
            GoogleAnalyticsLS.LogEvent("Funnel", "Initiate", "FunnelInitiateAgreementProvision");

			m_uiLogin.DisplayNicknameUI();
		}
	}

	public void OnClickCancle()
	{
		// All PlayerPrefs are removed before quitting, so nothing saved on this device remains.
		PlayerPrefs.DeleteAll();
		CommonLogic.ApplicationQuit();
	}
}
