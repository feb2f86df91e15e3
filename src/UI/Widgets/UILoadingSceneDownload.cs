/*
 * Shows the download tip, the bundle count and the percentage while asset bundles download. It
 * calls the task-done action the first time progress reaches the end. Initialized clears the texts
 * and re-arms that call, so it must run before a second download.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The asset bundle download view: a tip, the count of bundles and the percentage; runs the task-done action once at the end.</summary>
    public class UILoadingSceneDownload : MonoBehaviour
    {
        [SerializeField] private Text m_textTip;
        [SerializeField] private Text m_textCount;
        [SerializeField] private Text m_textPercent;

        private Action m_taskDone;
        private bool m_isDone;

        public void SetTaskDoneAction(Action taskDone) { m_taskDone = taskDone; }

        public void Initialized()
        {
            m_isDone = false;
            m_textCount.text = string.Empty;
            m_textPercent.text = string.Empty;
        }

        public void DisplayDownloadUI(DownLoadTipNoticeType type)
        {
            gameObject.SetActive(true);
            // The tip key is built from the notice type's name in lower case.
            m_textTip.text = LogicDataManager.Instance.StringBagStorage.GetString(string.Format("static_downloadtip_{0}", type.ToString().ToLower()));
        }

        public void DrawProgress(float currentProgress, long currentSize, int current, int total)
        {
            m_textCount.text = string.Format("{0}/{1}", current, total);
            // Example: progress 0.5 with 2048000 bytes shows "50% (2000 KB)". The size uses
            // integer division.
            m_textPercent.text = string.Format("{0:0}% ({1} KB)", currentProgress * 100f, currentSize / 1024);

            // Done needs both the last bundle and full progress, and m_isDone keeps the action
            // from running twice.
            if (false == m_isDone && current == total && currentProgress >= 1f)
            {
                m_isDone = true;
                if (m_taskDone != null)
                    m_taskDone();
            }
        }
    }
}
