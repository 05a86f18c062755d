using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Welridor.Gif
{
    /// <summary>
    /// Records what the camera on this object shows for a given time, a few frames a second, and
    /// saves it as a looping GIF in the user's GIF folder; OnSaved reports the outcome.
    /// </summary>
    public class Record : MonoBehaviour
    {
        public static event Action<bool> OnSaved;

        [SerializeField] private int width = 270;
        [SerializeField] private int height = 480;
        [SerializeField] private int framesPerSecond = 8;

        /// <summary>
        /// The file is name + ".gif" in LocalPaths.GifFolderpath, which the caller creates.
        /// </summary>
        public void CaptureGif(string name, float seconds)
        {
            StartCoroutine(CaptureCo(LocalPaths.GifFolderpath(User.Current.email).AppendPath(name + ".gif"), seconds));
        }

        IEnumerator CaptureCo(string path, float seconds)
        {
            var cam = GetComponent<Camera>();
            var frames = new List<Texture2D>();
            float end = Time.time + seconds;

            // At least one frame, so even a zero-length clip gives a picture.
            do
            {
                yield return new WaitForEndOfFrame();
                frames.Add(AvatarScreenshotHelper.Render(cam, width, height));
                yield return new WaitForSeconds(1f / framesPerSecond);
            }
            while (Time.time < end);

            bool saved = Save(frames, path);
            frames.ForEach(x => Destroy(x));
            OnSaved?.Invoke(saved);
        }

        bool Save(List<Texture2D> frames, string path)
        {
            try
            {
                using (var gif = new Image<Rgba32>(width, height))
                {
                    gif.Metadata.GetGifMetadata().RepeatCount = 0;

                    foreach (var frame in frames)
                    {
                        using (var image = Image.Load<Rgba32>(frame.EncodeToPNG()))
                        {
                            image.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = 100 / framesPerSecond;
                            gif.Frames.AddFrame(image.Frames.RootFrame);
                        }
                    }

                    // The blank frame the image was made with.
                    gif.Frames.RemoveFrame(0);
                    gif.SaveAsGif(path);
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Could not save the gif: " + e.Message);
                return false;
            }
        }
    }
}
