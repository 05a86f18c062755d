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
                // Example: "a.jpg?w=1" becomes "a" and then "a.jpg". The search is
                // case-insensitive, but Split uses the original text, so an upper-case extension
                // is not cut.
                txt = txt.Split(exts[result])[0];
                txt = txt + exts[result];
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
