using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Loads images from a file path or a URL into textures; every load ends in one callback, with
    /// null when the image can't be read or decoded. Like NetworkClient, each loader lives on its
    /// own GameObject kept across scene loads.
    /// </summary>
    public class ImageLoader : MonoBehaviour
    {
        public static ImageLoader New()
        {
            var go = new GameObject("ImageLoader");

            DontDestroyOnLoad(go);

            return go.AddComponent<ImageLoader>();
        }

        public void Load(string path, Action<Texture2D> callback)
        {
            StartCoroutine(LoadCo(path, callback));
        }

        public void LoadSingle(string url, Action<Texture2D> callback)
        {
            StartCoroutine(LoadCo(url, callback));
        }

        /// <summary>
        /// Downloads the image-search result images one after another and caches each under its
        /// index in the list, where FetchGoogleVisionImages reads them back. Failed links are
        /// skipped.
        /// </summary>
        public void LoadLink(List<string> urls, string genClothId)
        {
            StartCoroutine(LoadLinkCo(urls, genClothId));
        }

        IEnumerator LoadLinkCo(List<string> urls, string genClothId)
        {
            for (int i = 0; i < urls.Count; i++)
            {
                Texture2D tex = null;
                yield return LoadCo(urls[i], result => tex = result);

                if (tex != null)
                {
                    AssetWriter.WriteCogImages(User.Current.email, i.ToString(), genClothId, tex.EncodeToPNG());
                    Destroy(tex);
                }
            }
        }

        // Anything with a scheme is downloaded; the rest is read as a local file.
        IEnumerator LoadCo(string path, Action<Texture2D> callback)
        {
            byte[] bytes = null;

            if (path.Contains("://"))
            {
                var request = new WWW(path);
                yield return request;

                if (string.IsNullOrEmpty(request.error))
                    bytes = request.bytes;
                else
                    Debug.Log("Could not load image " + path + ": " + request.error);
            }
            else if (File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
            }

            callback(ToTexture(bytes));
        }

        static Texture2D ToTexture(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;

            var tex = new Texture2D(1, 1);
            if (!tex.LoadImage(bytes))
            {
                Destroy(tex);
                return null;
            }

            return tex;
        }
    }
}
