using System;
using System.IO;
using UnityEngine;

namespace Welridor
{
    public static class GalleryUtility
    {
        /// <summary>
        /// Asks the device's gallery for a photo; no choice, or a file that can't be read, hands
        /// null as a cancel.
        /// </summary>
        public static void PickImage(Action<Texture2D> callback)
        {
            var path = Devices.GalleryImage;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                callback(null);
                return;
            }

            ImageLoader.New().Load(path, callback);
        }
    }
}
