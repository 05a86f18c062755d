using System;
using UnityEngine;
using UnityEngine.UI;

namespace Welridor
{
    /// <summary>
    /// A message with an OK button. The component stays on an active object so Awake sets
    /// Instance; the panel is what is shown and hidden.
    /// </summary>
    public class AlertBox : MonoBehaviour
    {
        public static AlertBox Instance { get; private set; }

        [SerializeField] private GameObject panel;
        [SerializeField] private Text message;
        [SerializeField] private Button okButton;

        private Action m_OnOk;

        private void Awake()
        {
            Register();
            okButton.onClick.AddListener(() =>
            {
                panel.SetActive(false);
                var onOk = m_OnOk;
                m_OnOk = null;
                onOk?.Invoke();
            });
        }

        protected virtual void Register()
        {
            Instance = this;
        }

        /// <summary>
        /// Only the latest callback is kept; OK hides the panel, then calls it.
        /// </summary>
        public void Show(string text, Action onOk = null)
        {
            m_OnOk = onOk;
            message.text = text;
            panel.SetActive(true);
        }
    }
}
