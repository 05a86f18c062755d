/*
 * Shows a modal question. Awake publishes the last-awoken box as Instance and wires both buttons
 * to Answer. Show stores the callback and opens the panel, and Answer hides the panel and reports
 * the choice once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Welridor
{
    /// <summary>
    /// A question with Yes and No; the callback gets true for Yes.
    /// </summary>
    public class ConfirmationBox : MonoBehaviour
    {
        public static ConfirmationBox Instance { get; private set; }

        [SerializeField] private GameObject panel;
        [SerializeField] private Text message;
        [SerializeField] private Button yesButton;
        [SerializeField] private Button noButton;

        private Action<bool> m_Callback;

        private void Awake()
        {
            Instance = this;
            yesButton.onClick.AddListener(() => Answer(true));
            noButton.onClick.AddListener(() => Answer(false));
        }

        public void Show(string text, Action<bool> callback)
        {
            // A second Show before an answer replaces the pending callback, which is then never
            // called.
            m_Callback = callback;
            message.text = text;
            panel.SetActive(true);
        }

        private void Answer(bool response)
        {
            panel.SetActive(false);
            // The callback is cleared before it runs, so it can call Show again without its new
            // callback being wiped.
            var callback = m_Callback;
            m_Callback = null;
            callback?.Invoke(response);
        }
    }
}
