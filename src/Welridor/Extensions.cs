using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Small helpers for strings, bytes, paths, textures, game objects and asset bundles.
    /// </summary>
    public static class Extensions
    {
        #region Strings and paths

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string AppendPath(this string path, string part)
        {
            return Path.Combine(path, part);
        }

        public static string ToUTF8String(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        public static byte[] UTF8ToBytes(this string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        /// <summary>
        /// True when the text holds one of the values; index is the first such value's position in
        /// the array (-1 when none).
        /// </summary>
        public static bool ContainsAny(this string text, string[] values, out int index)
        {
            for (index = 0; index < values.Length; index++)
            {
                if (text.Contains(values[index])) return true;
            }
            index = -1;
            return false;
        }

        public static string[] GetFilesInDirectory(this string directory)
        {
            return Directory.GetFiles(directory);
        }

        public static string GetFileNameFromPath(this string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Hex colour without '#', e.g. "ff0000"; text that does not parse gives clear.
        /// </summary>
        public static Color ToColor(this string hex)
        {
            ColorUtility.TryParseHtmlString("#" + hex, out Color color);
            return color;
        }

        #endregion

        #region Textures

        public static Sprite ToSprite(this Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// An uncompressed, readable RGBA32 copy of the texture.
        /// </summary>
        public static Texture2D Decompress(this Texture2D source)
        {
            var copy = new Texture2D(source.width, source.height, TextureFormat.RGBA32, false);
            copy.SetPixels(source.GetPixels());
            copy.Apply();
            return copy;
        }

        /// <summary>
        /// A new texture turned a quarter turn clockwise (width and height swap).
        /// </summary>
        public static Texture2D RotateClockWise(this Texture2D source)
        {
            return Rotate(source, true);
        }

        public static Texture2D RotateAntiClockWise(this Texture2D source)
        {
            return Rotate(source, false);
        }

        /// <summary>
        /// Pixels run row by row from the bottom left, so (x, y) goes to (y, w-1-x) clockwise and
        /// to (h-1-y, x) anticlockwise.
        /// </summary>
        private static Texture2D Rotate(Texture2D source, bool clockwise)
        {
            int w = source.width;
            int h = source.height;
            var pixels = source.GetPixels();
            var rotated = new Color[pixels.Length];

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int nx = clockwise ? y : h - 1 - y;
                    int ny = clockwise ? w - 1 - x : x;
                    rotated[ny * h + nx] = pixels[y * w + x];
                }
            }

            var result = new Texture2D(h, w, TextureFormat.RGBA32, false);
            result.SetPixels(rotated);
            result.Apply();
            return result;
        }

        /// <summary>
        /// The camera's current frame as a texture of its own.
        /// </summary>
        public static Texture2D GetFrame(this WebCamTexture feed)
        {
            var frame = new Texture2D(feed.width, feed.height, TextureFormat.RGBA32, false);
            frame.SetPixels(feed.GetPixels());
            frame.Apply();
            return frame;
        }

        #endregion

        #region GameObjects

        public static void Show(this GameObject gameObject)
        {
            gameObject.SetActive(true);
        }

        public static void Hide(this GameObject gameObject)
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Activates the object and every object below it.
        /// </summary>
        public static void SetActiveRecursively(this GameObject gameObject)
        {
            gameObject.SetActive(true);
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetActiveRecursively();
            }
        }

        public static void SetLayerRecursively(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetLayerRecursively(layer);
            }
        }

        #endregion

        #region Asset bundles

        /// <summary>
        /// The named asset, or null. With unload the bundle is unloaded afterwards (loaded assets
        /// are kept), so the same bundle can be loaded again later.
        /// </summary>
        public static Object LoadObject(this AssetBundle bundle, string name, bool unload = false)
        {
            var asset = bundle.LoadAsset(name);
            if (unload) bundle.Unload(false);
            return asset;
        }

        /// <summary>
        /// The named assets that were found, in the order of the names.
        /// </summary>
        public static Object[] LoadObjects(this AssetBundle bundle, params string[] names)
        {
            var assets = new List<Object>();
            foreach (var name in names)
            {
                var asset = bundle.LoadAsset(name);
                if (asset != null) assets.Add(asset);
            }
            return assets.ToArray();
        }

        #endregion
    }
}
