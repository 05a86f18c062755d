/*
 * Shows one image for the user to accept or reject and reports the outcome through OnDone. Confirm
 * sends the image last shown, while Deny and Cancel send null. Images arrive either directly
 * through ShowImage or by downloading a link in LinkInit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welridor
{
    public class ImageReviewPopup : Window
    {
        public Image display;
        public Text message;
        public GameObject optionsBeforeDone;
        public GameObject optionsAfterDone;
        ImageLoader downloader;
        Texture2D texture;

        public Texture2DUnityEvent OnDone = new Texture2DUnityEvent();

        /// <summary>
        /// Each opening clears the previous image and message and shows the options for before an
        /// image is chosen.
        /// </summary>
        public override void OnWindowOpen()
        {
            message.text = string.Empty;
            display.sprite = null;
            optionsBeforeDone.SetActive(true);
            optionsAfterDone.SetActive(false);
        }

        public void LinkInit(string link)
        {
            // One loader is made on first use and kept for later links.
            downloader = downloader ?? ImageLoader.New();
            downloader.LoadSingle(link, (tex) =>
            {
                // A failed download shows the blocked-link message.
                ShowImage(tex);
            });
        }

        public void ShowImage(Texture2D tex)
        {
            if (tex != null)
            {
                texture = tex;
                display.preserveAspect = true;
                display.sprite = texture.ToSprite();
                optionsBeforeDone.SetActive(false);
                optionsAfterDone.SetActive(true);
            }
            else
            {
                // The before-done options stay visible, so the user can try another source.
                texture = null;
                message.text = "Source has blocked the link. Please try a different image.";
            }
        }

        public void Confirm()
        {
            if (OnDone != null)
            {
                // Sends null if the last image failed to load.
                OnDone.Invoke(texture);
                Debug.Log("Confirm");
            }
        }

        public void Deny()
        {
            if (OnDone != null)
            {
                OnDone.Invoke(null);
            }
        }

        public void Cancel()
        {
            if (OnDone != null)
            {
                OnDone.Invoke(null);
            }
        }

    }
}
