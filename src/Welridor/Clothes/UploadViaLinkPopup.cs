using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Welridor.Clothes
{
    public class UploadViaLinkPopup : Window
    {
        public StringUnityEvent OnValidInput = new StringUnityEvent();
        public UnityEvent OnInvalidInput;

        public InputField input;
        public Text message;

        public override void OnWindowOpen()
        {
            input.text = string.Empty;
            message.enabled = false;
        }

        public void Open()
        {
            OpenWindow();
        }

        public void Close()
        {
            CloseWindow();
        }

        /// <summary>
        /// Accepts text that contains a .jpg or .jpeg extension and cuts anything after it.
        /// </summary>
        public void Submit()
        {
            var exts = new[] {
            ".jpg", ".jpeg"
            };

            if (input.text.ToLowerInvariant().ContainsAny(exts, out int result))
            {
                var txt = input.text;
                // Example: "a.JPG?w=1" becomes "a" and then "a.JPG". The search and the cut are
                // case-insensitive, and the extension is kept as typed.
                txt = txt.Substring(0, txt.IndexOf(exts[result], StringComparison.OrdinalIgnoreCase));
                txt = txt + input.text.Substring(txt.Length, exts[result].Length);
                if (OnValidInput != null)
                {
                    OnValidInput.Invoke(txt);
                }
                Close();
            }
            else
            {
                if (OnInvalidInput != null)
                {
                    OnInvalidInput.Invoke();
                }
            }
        }
    }
}
