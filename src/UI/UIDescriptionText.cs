using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The toast line: shows the newest message on top of every screen.</summary>
    public class UIDescriptionText : TMonoSingleton<UIDescriptionText>
    {
        [SerializeField] private Text m_textMessage;

        public void AddMessage(string message)
        {
            m_textMessage.text = message;
            Debug.Log(string.Format("[toast] {0}", message));
        }

        public void ResetFontFiles()
        {
            m_textMessage.font = FontChanger.CurrentFont;
        }
    }
}
