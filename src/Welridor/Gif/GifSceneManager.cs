/*
 * Runs the GifLyf scene: records a GIF of the avatar's current animation, zips and uploads it,
 * then offers it for purchase. The capture button shows the loading screen, creates the user's
 * GifLyf folder, restarts the current clip and asks Record to capture for the clip's length.
 * Record.OnSaved triggers OnGifSaved, which zips 0.gif into gif.zip, reads the bytes and sets
 * isgifSaved. Update sees the flag on the next frame and calls onZipMade to upload. A successful
 * upload deletes the local files and shows the buy panel. Yes buys and emails the GIF. Close
 * unloads the scene and raises onSceneUnload.
 */
using UnityEngine;
using UnityEngine.Events;
using Welridor;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

using UnityEngine.UI;
using System;
using Welridor.Currency;
using Ionic.Zip;

namespace Welridor.Gif
{
    public class GifSceneManager : MonoBehaviour
    {
        [SerializeField] private Record recorder;
        [SerializeField] private Button closeButton;

        /// <summary>
        /// Static, so GifLyfSceneLoader can subscribe before this scene exists; OnCloseButton
        /// raises it.
        /// </summary>
        public static Action onSceneUnload;

        [SerializeField] private Button CaptureGifButton;

        [SerializeField] private GameObject loadingGO;

        [SerializeField] private GifLyfSceneLoader m_GifLyfSceneLoader;

        [SerializeField] private GameObject SidePanel;
        [SerializeField] private GameObject BuyPanel;

        /// <summary>
        /// zipPath and file are both set to the same gif.zip path in Start; filePath is 0.gif in
        /// the same folder, the file that gets zipped.
        /// </summary>
        private string zipPath;
        private string filePath;
        private string file;

        Animator m_anim;

        AnimatorStateInfo info;

        /// <summary>
        /// Zip contents read in OnGifSaved and sent by onZipMade.
        /// </summary>
        byte[] bytes;

        /// <summary>
        /// Passes the result of OnGifSaved to Update. onZipMade clears it before uploading so that
        /// each saved GIF starts only one upload.
        /// </summary>
        private bool isgifSaved;

        void Start()
        {
            ResetScene();
            file = LocalPaths.GifFolderpath(User.Current.email).AppendPath("gif.zip");
            zipPath = LocalPaths.GifFolderpath(User.Current.email).AppendPath("gif.zip");
            filePath = LocalPaths.GifPath(User.Current.email);
            // The loader lives in the scene that loaded this one additively, and its anim field is
            // filled in its own Start.
            m_GifLyfSceneLoader = FindObjectOfType<GifLyfSceneLoader>();

            m_anim = m_GifLyfSceneLoader.anim;
            
            loadingGO.SetActive(false);
            
            closeButton.onClick.AddListener(() =>
            {
                OnCloseButton();
            });
            CaptureGifButton.onClick.AddListener(() =>
            {
                onCaptureGif();
            });

            // Static event; OnCloseButton removes the handler again.
            Record.OnSaved += OnGifSaved;
        }
        
        void OnCloseButton()
        {
            SceneManager.UnloadSceneAsync("GifLyf");
            // GifLyfSceneLoader restores the main camera, light and avatar controller in response.
            onSceneUnload.Invoke();
            Record.OnSaved -= OnGifSaved;
        }

        
        public void onCaptureGif()
        {
            Debug.Log("capturing gif");
            OpenLoadingScreen();
            string dir = LocalPaths.GifFolderpath(User.Current.email);
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(dir);
            Capture();
        }

        
        public void Init(Animator anim)
        {
            m_anim = anim;
        }

        void Capture()
        {
            Debug.Log(Mathf.Floor(GetCurrentAnimationTime()));
            // The capture is named "0" and lasts the current state's length in seconds.
            recorder.CaptureGif("0", GetCurrentAnimationTime());

        }

        float GetCurrentAnimationTime()
        {
            // Only layer 0 is read; the state found here decides both the capture length and which
            // clip is restarted.
            info = m_anim.GetCurrentAnimatorStateInfo(0);
            
            // Besides returning the length, this starts the coroutine that switches to the state
            // named empty for one frame and back, so the clip is entered again.
            StartCoroutine(PlayAnimSwitch(info));
        
            // Length in seconds; for a 3.5 s clip Capture logs Floor(3.5) = 3 and records for 3.5.
            return info.length;
        
        }

        IEnumerator PlayAnimSwitch(AnimatorStateInfo info)
        {
            // Only these four state names are restarted; any other state keeps playing untouched.
            if (info.IsName("macarenadance"))
            {
                m_anim.Play("empty");
                yield return new WaitForEndOfFrame();
                m_anim.Play("macarenadance");
                
            }
            else if (info.IsName("sillydance"))
            {
                m_anim.Play("empty");
                yield return new WaitForEndOfFrame();
                m_anim.Play("sillydance");
            }else if (info.IsName("punchingbag"))
            {
                m_anim.Play("empty");
                yield return new WaitForEndOfFrame();
                m_anim.Play("punchingbag");
            }else if (info.IsName("mmakick"))
            {
                m_anim.Play("empty");
                yield return new WaitForEndOfFrame();
                m_anim.Play("mmakick");
            }
        }

        public void OnGifSaved(bool success)
        {
            Debug.Log("On gif save" + success);
            
            // Any gif.zip from an earlier capture is removed first, whether or not this capture
            // succeeded.
            if(File.Exists(file))
            {
                File.Delete(file);
                Debug.Log("deletedFIle zip");
            }
            if (success)
            {
                ConvertToZip(zipPath , filePath);
                
                Debug.Log("[Zip Created AT] : " + zipPath);
                
                bytes = File.ReadAllBytes(zipPath);
                Debug.Log( bytes.Length);
                
                isgifSaved = true;

            }
            else
            {
                // On failure the loading screen closes but the scene stays open, so the user can
                // try again.
                CloseLoading();
                AlertBox.Instance.Show("Sorry! There was some issue creating your GIF. Please try again!");
            }
        }

        private void onZipMade()
        {
            isgifSaved = false;
            // The loading screen closes either way. On success the local files are deleted and the
            // buy panel is shown; on failure the scene is closed and an alert is shown.
            API.SaveGifOnBE(bytes, User.Current.email , (bool success , string message) =>
            {
                CloseLoading();
                if (success)
                {
                    Debug.Log(message);
                    DeleteOldGif();
                    TryBuy();
                }
                else
                {
                    OnCloseButton();
                    AlertBox.Instance.Show("Sorry! There was some issue creating your GIF. Please try again!");
                }
            });
        }

        private void Update()
        {
            // Polls each frame for the flag set by OnGifSaved.
            if (isgifSaved && bytes != null)
            {
                onZipMade();
            }
        }


        /// <summary>
        /// Removes both the zip and the source 0.gif once the upload has succeeded.
        /// </summary>
        private void DeleteOldGif()
        {
            if(File.Exists(file))
            {
                File.Delete(file);
                Debug.Log("deletedFIle zip");
            }

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public void ConvertToZip(string outputPath , string filePath)
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.AddFile(filePath);
                zip.Save(outputPath);
            }
            
        }

        /// <summary>
        /// Opposite of ResetScene: hides the side panel and capture button and shows the buy panel.
        /// </summary>
        public void TryBuy()
        {
            SidePanel.SetActive(false);
            BuyPanel.SetActive(true);
            CaptureGifButton.gameObject.SetActive(false);
        }

        public void ResetScene()
        {
            SidePanel.SetActive(true);
            BuyPanel.SetActive(false);
            CaptureGifButton.gameObject.SetActive(true);
        }
        
        public void OpenLoadingScreen()
        {
            loadingGO.SetActive(true);
        }

        public void CloseLoading()
        {
            loadingGO.SetActive(false);
        }

        public void OnNoClick()
        {
            ResetScene();
        }

        public void OnYesClick()
        {
            OpenLoadingScreen();
            // The GIF is emailed only after BuyGif reports success. The scene closes in all
            // outcomes, with a message on email success and on purchase failure.
            CurrencyManager.Instance.BuyGif((res) =>
            {
                if (res)
                {
                    API.EmailGif(User.Current.email, (success) =>
                    {
                        if (success)
                        {
                            OnCloseButton();
                            AlertBox.Instance.Show("Please check your Email for your purchased GIF!");
                        }
                        else
                        {
                            OnCloseButton();
                        }
                    });
                }
                else
                {
                    CloseLoading();
                    OnCloseButton();
                    AlertBox.Instance.Show("Purchase failed!");
                }
            });
        }
        
    }

}
