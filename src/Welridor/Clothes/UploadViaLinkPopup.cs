/*
 * Collects an image link typed by the user and accepts it only if it names a .jpg or .jpeg file.
 * An accepted link is cut just after the extension, passed to OnValidInput, and the popup closes.
 * Anything else raises OnInvalidInput and leaves the popup open.
 */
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

        /// <summary>
        /// Each opening starts with an empty field and the message hidden.
        /// </summary>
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

        public void Submit()
        {
            var exts = new[] {
            ".jpg", ".jpeg"
            };

            // The text is lower-cased only for this check; extensionIndex picks the matched entry
            // of exts for the cut below.
            if (input.text.ToLowerInvariant().ContainsAny(exts, out int extensionIndex))
            {
                var link = input.text;
                // Example: "a.JPG?w=1" becomes "a" and then "a.JPG". The search and the cut are
                // case-insensitive, and the extension is kept as typed.
                link = link.Substring(0, link.IndexOf(exts[extensionIndex], StringComparison.OrdinalIgnoreCase));
                link = link + input.text.Substring(link.Length, exts[extensionIndex].Length);
                if (OnValidInput != null)
                {
                    OnValidInput.Invoke(link);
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
