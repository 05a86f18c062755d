/*
 * Routes an image chosen from the gallery, the camera or a web link through a review popup and
 * hands the confirmed texture to the callback given to Open. Open must run first, because every
 * source reports through that stored callback. Each source clears the review popup's OnDone
 * listeners and adds its own, so only the latest request answers. A confirmed image is passed
 * decompressed, and a denial or cancel passes null. Images sent in from outside the app go through
 * the same review but are reported on the static onExternalEvent instead.
 */
using System;
using UnityEngine;
using Welridor.Clothes;

namespace Welridor
{
    public class ImagePicker : MonoBehaviour
    {
        public Window home;
        public PointAndClickCamera pointAndClickCamera;
        public Window cameraInstructionPopup;

        public UploadViaLinkPopup uploadViaLinkPopup;

        public ImageReviewPopup imageReviewPopup;

        public ExternalIntent m_ExternalIntent;

        public static event Action<Texture2D> onExternalEvent;
        /// <summary>
        /// Set by Open and reused by every later selection until Open is called again.
        /// </summary>
        Action<Texture2D> m_Callback;


        void Start()
        {
            HandleExternalIntent();
        }

        /// <summary>
        /// Called from Start, so the intent handler is attached once per instance.
        /// </summary>
        public void HandleExternalIntent()
        {
            m_ExternalIntent.OnRecievedImage += (Texture2D tex) =>
            {
                Debug.Log("External Intent image Recieved");
                imageReviewPopup.OpenWindow();
                imageReviewPopup.ShowImage(tex);

                imageReviewPopup.OnDone.RemoveAllListeners();
                imageReviewPopup.OnDone.AddListener(texture =>
                {
                    if (texture != null)
                    {
                        Debug.Log("External Event invoking");
                        onExternalEvent.Invoke(tex.Decompress());
                    }
                    else
                    {
                        onExternalEvent.Invoke(null);
                    }
                });
            };
        }

        public void Open(Action<Texture2D> callback)
        {
            m_Callback = callback;
            home.OpenWindow();
        }

        public void SelectFromGallery()
        {
            GalleryUtility.PickImage(tex =>
            {
                // A cancelled gallery pick returns without calling back, unlike the camera path,
                // which reports null.
                if (tex == null)
                {
                    return;
                }

                imageReviewPopup.OpenWindow();
                imageReviewPopup.ShowImage(tex);

                imageReviewPopup.OnDone.RemoveAllListeners();
                imageReviewPopup.OnDone.AddListener(texture =>
                {
                    if (texture != null)
                    {
                        m_Callback.Invoke(texture.Decompress());
                    }
                    else
                    {
                        m_Callback.Invoke(null);
                    }
                });
            });
        }

        public void SelectFromCamera()
        {
            pointAndClickCamera.Launch(tex =>
            {
                if (tex != null)
                {
                    imageReviewPopup.OpenWindow();
                    // The texture returned by RotateClockWise is what the review popup hands back
                    // on confirm.
                    imageReviewPopup.ShowImage(tex.RotateClockWise());

                    imageReviewPopup.OnDone.RemoveAllListeners();
                    imageReviewPopup.OnDone.AddListener(texture =>
                    {
                        if (texture != null)
                        {
                            tex.Apply();
                            m_Callback.Invoke(texture.Decompress());
                        }
                        else
                        {
                            m_Callback.Invoke(null);
                        }
                    });
                }
                else
                {
                    // A failed or cancelled capture reports null straight away without opening the
                    // review.
                    m_Callback.Invoke(null);
                }
            });
        }

        public void SelectFromLink()
        {
            uploadViaLinkPopup.Open();
            // Only this call's listener answers a link.
            uploadViaLinkPopup.OnValidInput.RemoveAllListeners();
            uploadViaLinkPopup.OnValidInput.AddListener(url =>
            {
                imageReviewPopup.OpenWindow();
                // The review popup downloads the link itself; a failed download keeps it open with
                // its message.
                imageReviewPopup.LinkInit(url);
                imageReviewPopup.OnDone.RemoveAllListeners();
                imageReviewPopup.OnDone.AddListener(tex =>
                {
                    if (tex != null)
                    {
                        m_Callback(tex.Decompress());
                    }
                    else
                    {
                        m_Callback(null);
                    }
                });
            });
        }
    }
}
