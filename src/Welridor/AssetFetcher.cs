/*
 * Fetches assets for a caller through a local-file cache: bundles, icons, graphics, patterns,
 * per-user head, neck and body textures, measurement JSON and cloth-analysis results. Most methods
 * turn an id or email into a path with PathUtility and test File.Exists. If the file is there,
 * they serve the stored copy. If not, they ask AssetDownloader (or ClothAPI) for the bytes, hand
 * them to AssetWriter so a later call finds the file, and then decode them. Results arrive through
 * a callback rather than a return value, and a failed download reaches the caller as null, so
 * callbacks must accept null. All members are static.
 */
using System;
using System.IO;
using UnityEngine;
using Welridor.Clothes;

namespace Welridor
{
    public class AssetFetcher : MonoBehaviour
    {
        #region bundle
        /// <summary>
        /// Returns a cloth AssetBundle. If the file at the standard bundle path exists, the bytes
        /// from AssetReader.ReadBundle are loaded in memory and passed on. Otherwise the bundle is
        /// downloaded, stored and loaded. Unity will not load a second copy of a bundle that is
        /// still loaded; LoadFromMemory then yields null, so fetching the same id twice without
        /// unloading the first bundle gives the caller null.
        /// </summary>
        public static void FetchClothBundle(string clothId, Action<AssetBundle> callback)
        {
            var path = PathUtility.ToStandardBundle(clothId);
            // The bytes are read before the existence test but are used only in the branch where
            // the file exists.
            var bytes = AssetReader.ReadBundle(path);
            if (File.Exists(path))
            {
                callback(AssetBundle.LoadFromMemory(bytes));
            }
            else
            {
                // Here the callback fires from inside the download's completion handler, not
                // directly from this method.
                AssetDownloader.DownloadClothBundle(clothId, (bundlebytes) =>
                {
                    if (bundlebytes != null)
                    {
                        // The bytes are stored before LoadFromMemory runs, so the copy is kept on
                        // disk even if loading it then fails.
                        AssetWriter.WriteBundle(clothId, bundlebytes);
                        callback(AssetBundle.LoadFromMemory(bundlebytes));
                        return;
                    }
                    // A null download reaches the caller as a null bundle, and nothing is written
                    // to the cache.
                    callback(null);
                });
            }
        }

        /// <summary>
        /// Same cache-or-download flow as the cloth bundle, for environment items, written with
        /// early returns instead of an else branch.
        /// </summary>
        public static void FetchEnvironmentBundle(string id, Action<AssetBundle> callback)
        {
            var path = PathUtility.ToStandardBundle(id);
            var bytes = AssetReader.ReadBundle(path);
            if (File.Exists(path))
            {
                callback(AssetBundle.LoadFromMemory(bytes));
                return;
            }

            AssetDownloader.DownloadEnvironmentAssetBundle(
                id,
                (bundlebytes) =>
                {
                    if (bundlebytes != null)
                    {
                        AssetWriter.WriteBundle(id, bundlebytes);
                        callback(AssetBundle.LoadFromMemory(bundlebytes));
                    }
                    else
                    {
                        callback(null);
                    }
                }
            );
        }

        /// <summary>
        /// Same flow for hair bundles, downloaded with DownloadHairAssetBundle.
        /// </summary>
        public static void FetchHairBundle(string id, Action<AssetBundle> callback)
        {
            var path = PathUtility.ToStandardBundle(id);
            var bytes = AssetReader.ReadBundle(path);
            if (File.Exists(path))
            {
                callback(AssetBundle.LoadFromMemory(bytes));
                return;
            }

            AssetDownloader.DownloadHairAssetBundle(
                id,
                (bundlebytes) =>
                {
                    if (bundlebytes != null)
                    {
                        AssetWriter.WriteBundle(id, bundlebytes);
                        callback(AssetBundle.LoadFromMemory(bundlebytes));
                    }
                    else
                    {
                        callback(null);
                    }
                }
            );
        }

        /// <summary>
        /// Same flow for handbag bundles, downloaded with DownloadHandBagAssetBundle.
        /// </summary>
        public static void FetchHandbagBundle(string id, Action<AssetBundle> callback)
        {
            var path = PathUtility.ToStandardBundle(id);
            var bytes = AssetReader.ReadBundle(id);
            if (File.Exists(path))
            {
                callback(AssetBundle.LoadFromMemory(bytes));
                return;
            }

            AssetDownloader.DownloadHandBagAssetBundle(
                id,
                (bundlebytes) =>
                {
                    if (bundlebytes != null)
                    {
                        AssetWriter.WriteBundle(id, bundlebytes);
                        callback(AssetBundle.LoadFromMemory(bundlebytes));
                    }
                    else
                    {
                        callback(null);
                    }
                }
            );
        }

        /// <summary>
        /// Same flow for shoe bundles, downloaded with DownloadShoesAssetBundle.
        /// </summary>
        public static void FetchShoeBundle(string id, Action<AssetBundle> callback)
        {
            var path = PathUtility.ToStandardBundle(id);
            var bytes = AssetReader.ReadBundle(path);
            if (File.Exists(path))
            {
                callback(AssetBundle.LoadFromMemory(bytes));
                return;
            }

            AssetDownloader.DownloadShoesAssetBundle(
                id,
                (bundlebytes) =>
                {
                    if (bundlebytes != null)
                    {
                        AssetWriter.WriteBundle(id, bundlebytes);
                        callback(AssetBundle.LoadFromMemory(bundlebytes));
                    }
                    else
                    {
                        callback(null);
                    }
                }
            );
        }
        #endregion


        #region image
        /// <summary>
        /// Editable icons use their own editable-icon path and DownloadEditableIcon. A stored copy
        /// is loaded from disk by ImageLoader; a downloaded one is stored with WriteEditableIcon
        /// and decoded in memory.
        /// </summary>
        public static void FetchEditableClothIcon(string iconId, Action<Texture2D> callback)
        {
            var path = PathUtility.ToStandardEditableIcon(iconId);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadEditableIcon(iconId, (iconbytes) =>
                {
                    if (iconbytes != null)
                    {
                        AssetWriter.WriteEditableIcon(iconId, iconbytes);
                        // The 2×2 size is only a placeholder, because Texture2D.LoadImage resizes
                        // the texture to the dimensions of the decoded image data. Apply then
                        // uploads the pixels to the GPU.
                        Texture2D tex = new Texture2D(2, 2);
                        tex.LoadImage(iconbytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, (result) =>
                {
                    callback(result);
                });
            }
        }

        /// <summary>
        /// Cloth icons share the standard image cache with the item, hair, handbag, environment and
        /// shoe icons, graphics and patterns, and the path depends only on the id. Ids must
        /// therefore differ across those kinds; two kinds with the same id would share one cached
        /// file.
        /// </summary>
        public static void FetchClothIcon(string iconId, Action<Texture2D> callback)
        {
            var path = PathUtility.ToStandardImage(iconId);
            var bytes = AssetReader.ReadStandardImage(iconId);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadClothIcon(iconId, (iconbytes) =>
                {
                    if (iconbytes != null)
                    {
                        AssetWriter.WriteStandardImage(iconId, iconbytes);
                        // The 1×1 size is a placeholder that LoadImage replaces with the image's
                        // real dimensions.
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(iconbytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                // The path is recomputed with the same call that produced path above, so it names
                // the same file.
                ImageLoader.New().Load(
                    PathUtility.ToStandardImage(iconId),
                    callback
                );
            }
        }

        /// <summary>
        /// The type is passed only to DownloadItemIcon, while the cache key is the icon id alone.
        /// Icons of different types with equal ids therefore share one cached file.
        /// </summary>
        public static void FetchItemIcon(string type, string iconId, Action<Texture2D> callback)
        {
            var path = PathUtility.ToStandardImage(iconId);
            var bytes = AssetReader.ReadStandardImage(path);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadItemIcon(type, iconId, (iconbytes) =>
                {
                    if (iconbytes != null)
                    {
                        AssetWriter.WriteStandardImage(iconId, iconbytes);
                        // The texture is created as RGBA32 without a mipmap chain (the false
                        // argument).
                        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                        tex.LoadImage(iconbytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        /// <summary>
        /// Same standard-image flow, downloading with DownloadHairIcon. The handbag, environment
        /// and shoe icon methods below differ only in the downloader they call.
        /// </summary>
        public static void FetchHairIcon(string iconId, Action<Texture2D> callback)
        {
            var path = PathUtility.ToStandardImage(iconId);
            var bytes = AssetReader.ReadStandardImage(path);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadHairIcon(iconId, (iconbytes) =>
                {
                    if (iconbytes != null)
                    {
                        AssetWriter.WriteStandardImage(iconId, iconbytes);
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(iconbytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        public static void FetchHandbagIcon(string iconId, Action<Texture2D> callback)
        {
            var path = PathUtility.ToStandardImage(iconId);
            var bytes = AssetReader.ReadStandardImage(path);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadHandbagIcon(iconId, (iconbytes) =>
                {
                    if (iconbytes != null)
                    {
                        AssetWriter.WriteStandardImage(iconId, iconbytes);
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(iconbytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        public static void FetchEnvironmentIcon(string iconId, Action<Texture2D> callback)
        {
            var path = PathUtility.ToStandardImage(iconId);
            var bytes = AssetReader.ReadStandardImage(path);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadEnvironmentIcon(iconId, (iconbytes) =>
                {
                    if (iconbytes != null)
                    {
                        AssetWriter.WriteStandardImage(iconId, iconbytes);
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(iconbytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        public static void FetchShoesIcon(string iconId, Action<Texture2D> callback)
        {
            var path = PathUtility.ToStandardImage(iconId);
            var bytes = AssetReader.ReadStandardImage(path);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadShoesIcon(iconId, (iconbytes) =>
                {
                    if (iconbytes != null)
                    {
                        AssetWriter.WriteStandardImage(iconId, iconbytes);
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(iconbytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        /// <summary>
        /// Generated cloth icons are cached per email, so different users keep separate copies
        /// of the same generated cloth id.
        /// </summary>
        public static void FetchGeneratedClothIcon(string email, string genClothId, Action<Texture2D> callback)
        {
            var path = PathUtility.ToCustomClothIcon(email, genClothId);
            var bytes = AssetReader.ReadCustomIcon(email, path);
            if (!File.Exists(path))
            {
                // The download is keyed by genClothId alone; the email changes only where the copy
                // is cached, not what is fetched.
                AssetDownloader.DownloadCustomClothIcon(genClothId, (iconbytes) =>
                {
                    if (iconbytes != null)
                    {
                        AssetWriter.WriteCustomIcon(email, genClothId, iconbytes);
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(iconbytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        /// <summary>
        /// Generated cloth textures are cached per email, in the same way as the generated
        /// icons.
        /// </summary>
        public static void FetchGeneratedClothTexture(string email, string genClothId, Action<Texture2D> callback)
        {
            var path = PathUtility.ToCustomClothTexture(email, genClothId);
            var bytes = AssetReader.ReadCustomTexture(email, genClothId);
            if (!File.Exists(path))
            {
                // The download uses only genClothId, and the email selects the cache location. A
                // stored copy is read by ImageLoader, while a fresh download is decoded from
                // memory.
                AssetDownloader.DownloadCustomClothTexture(genClothId, (textureBytes) =>
                {
                    if (textureBytes != null)
                    {
                        AssetWriter.WriteCustomTexture(email, genClothId, textureBytes);
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(textureBytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        /// <summary>
        /// Graphics use the standard image cache keyed by id and come from DownloadGraphic. The
        /// id-collision note on FetchClothIcon applies here too.
        /// </summary>
        public static void FetchGraphic(string id, Action<Texture2D> callback)
        {
            var path = PathUtility.ToStandardImage(id);
            var bytes = AssetReader.ReadStandardImage(id);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadGraphic(id, (dlBytes) =>
                {
                    if (dlBytes != null)
                    {
                        AssetWriter.WriteStandardImage(id, dlBytes);
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(dlBytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        /// <summary>
        /// Patterns follow the same flow as graphics, downloaded with DownloadPattern.
        /// </summary>
        public static void FetchPattern(string id, Action<Texture2D> callback)
        {
            var path = PathUtility.ToStandardImage(id);
            var bytes = AssetReader.ReadStandardImage(id);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadPattern(id, (dlBytes) =>
                {
                    if (dlBytes != null)
                    {
                        AssetWriter.WriteStandardImage(id, dlBytes);
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(dlBytes);
                        tex.Apply();
                        callback(tex);
                    }
                    else { callback(null); }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        /// <summary>
        /// Fetches the per-user head texture, keyed by email. After a download the bytes are
        /// written and then loaded back from path by ImageLoader rather than decoded in memory. The
        /// texture is therefore found only if AssetWriter.WriteHeadTex writes to the path that
        /// PathUtility.ToHeadTex returns.
        /// </summary>
        public static void FetchHeadTexture(string email, Action<Texture2D> callback)
        {
            var path = PathUtility.ToHeadTex(email);
            if (!File.Exists(path))
            {
                // The success flag is not read; only whether bytes is null decides between storing
                // the data and returning null.
                AssetDownloader.DownloadUserHeadTexture(email, (success, bytes) =>
                {
                    if (bytes != null)
                    {
                        AssetWriter.WriteHeadTex(email, bytes);
                        ImageLoader.New().Load(path, callback);
                    }
                    else
                    {
                        callback(null);
                    }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        /// <summary>
        /// Returns the head mesh as bytes. A stored file comes back as read by
        /// AssetReader.ReadHeadMesh. A download arrives as text, is written with WriteHeadMesh, and
        /// is turned into bytes with Extensions.UTF8ToBytes, so callers get a byte array from both
        /// branches.
        /// </summary>
        public static void FetchHeadMesh(string email, Action<byte[]> callback)
        {
            var path = PathUtility.ToHeadMesh(email);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadUserHeadMesh(email, (success, headMeshText) =>
                {
                    if (headMeshText != null)
                    {
                        AssetWriter.WriteHeadMesh(email, headMeshText);
                        callback(Extensions.UTF8ToBytes(headMeshText));
                    }
                    else
                    {
                        callback(null);
                    }
                });
            }
            else
            {
                // This branch invokes the callback before FetchHeadMesh returns.
                callback(AssetReader.ReadHeadMesh(email));
            }
        }

        /// <summary>
        /// Fetches the neck overlay texture per email, with the same write-then-reload pattern as
        /// the head texture, using DownloadNeckOverlay and WriteNecktexture.
        /// </summary>
        public static void FetchNeckTexture(string email, Action<Texture2D> callback)
        {
            var path = PathUtility.ToNeckTexture(email);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadNeckOverlay(email, (success, data) =>
                {
                    if (data != null)
                    {
                        AssetWriter.WriteNecktexture(email, data);
                        ImageLoader.New().Load(path, callback);
                    }
                    else
                    {
                        callback(null);
                    }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        /// <summary>
        /// Fetches the body overlay texture per email, with the same write-then-reload pattern,
        /// using DownloadBodyOverlay and WriteBodyOverlay.
        /// </summary>
        public static void FetchBodyTexture(string email, Action<Texture2D> callback)
        {
            var path = PathUtility.ToBodyTexture(email);
            if (!File.Exists(path))
            {
                AssetDownloader.DownloadBodyOverlay(email, (success, data) =>
                {
                    if (data != null)
                    {
                        AssetWriter.WriteBodyOverlay(email, data);
                        ImageLoader.New().Load(path, callback);
                    }
                    else
                    {
                        callback(null);
                    }
                });
            }
            else
            {
                ImageLoader.New().Load(path, callback);
            }
        }

        /// <summary>
        /// Reads stored cloth-analysis results for a user and generated cloth; nothing is
        /// downloaded here. A missing file yields null through the callback. Only
        /// FileNotFoundException is caught, so a missing folder (DirectoryNotFoundException) or any
        /// other IO error propagates to the caller. FetchGoogleVisionResults creates the folder
        /// before reading, which keeps it on the FileNotFoundException path.
        /// </summary>
        public static void FetchCogResults(string email, string genClothId, Action<string> jsonCallback)
        {
            try
            {
                string path = PathUtility.ToCogResults(email, genClothId);
                // The using block disposes the reader only after the callback returns, so the file
                // stays open while the callback runs.
                using (StreamReader r = new StreamReader(path))
                {
                    string json = r.ReadToEnd();
                    jsonCallback(json);
                }
            }
            catch (FileNotFoundException)
            {
                jsonCallback(null);
            }
        }

        /// <summary>
        /// Gets the front-view body measurement JSON for an email. It is read from the stored file,
        /// or, when that file is missing, downloaded, written with WriteFrontJson and read back
        /// from the same path.
        /// </summary>
        public static void FetchFrontJson(string email, Action<string> callback)
        {
            string path = string.Empty;
            string json = string.Empty;
            try
            {
                // path is assigned inside the try, before the StreamReader can throw, so the
                // lambda in the catch block sees the computed path.
                path = PathUtility.ToFrontPhysiqueJson(email);
                using (StreamReader r = new StreamReader(path)) //overall filepath
                {
                    json = r.ReadToEnd();
                    callback(json);
                }
            }
            catch (FileNotFoundException)
            {
                // DownloadFrontJson takes no email; only the write and the path are tied to the
                // user.
                AssetDownloader.DownloadFrontJson((success, data) =>
                {
                    // Logs the raw response, including null, before the null check.
                    Debug.Log(data);
                    if (data == null)
                    {
                        callback(null);
                        return;
                    }
                    AssetWriter.WriteFrontJson(email, data);

                    // Reading back from path rather than using data gives the caller what
                    // WriteFrontJson put on disk, provided it writes to the path from
                    // ToFrontPhysiqueJson.
                    using (StreamReader r = new StreamReader(path)) //overall filepath
                    {
                        json = r.ReadToEnd();
                        callback(json);
                    }
                });
            }
        }

        /// <summary>
        /// Side-view counterpart of FetchFrontJson, using ToSidePhysiqueJson, DownloadSideJson and
        /// WriteSideJson.
        /// </summary>
        public static void FetchSideJson(string email, Action<string> callback)
        {
            string path = string.Empty;
            string json = string.Empty;
            try
            {
                path = PathUtility.ToSidePhysiqueJson(email);
                using (StreamReader r = new StreamReader(path)) //overall filepath
                {
                    json = r.ReadToEnd();
                    callback(json);
                }
            }
            catch (FileNotFoundException)
            {
                AssetDownloader.DownloadSideJson((success, data) =>
                {
                    Debug.Log(data);
                    if (data == null)
                    {
                        callback(null);
                        return;
                    }
                    AssetWriter.WriteSideJson(email, data);

                    using (StreamReader r = new StreamReader(path)) //overall filepath
                    {
                        json = r.ReadToEnd();
                        callback(json);
                    }
                });
            }
        }

        /// <summary>
        /// Loads one cloth-analysis image, chosen by index, for a user's generated cloth. A stored
        /// copy at the indexed cog path is loaded from disk. Otherwise the image is loaded from url
        /// and handed to the caller, then encoded and written so that a later call with the same
        /// index finds it.
        /// </summary>
        public static void FetchGoogleVisionImages(int index, string email, string genClothId, string url, Action<Texture2D> callback)
        {
            var loader = ImageLoader.New();

            // Creates the per-email, per-generated-cloth folder up front, so the cache write in
            // the download branch has an existing directory.
            if (!Directory.Exists(PathUtility.ToCogFolder(email, genClothId)))
            {
                Directory.CreateDirectory(PathUtility.ToCogFolder(email, genClothId));
            }

            // The index becomes the file key as text; for example, index 3 gives "3" both for this
            // lookup path and for the WriteCogImages call.
            var path = PathUtility.ToCogImages(email, genClothId, index.ToString());
            if (File.Exists(path))
            {
                loader.Load(path, callback);
            }
            else
            {
               loader.LoadSingle(url, (res) =>
               {
                   if (res != null)
                   {
                       callback(res);
                       // Runs after the callback, so the caller has the texture before the file is
                       // written. EncodeToPNG re-encodes the decoded texture, so the stored copy
                       // is PNG whatever format url served.
                       AssetWriter.WriteCogImages(email, index.ToString(), genClothId, res.EncodeToPNG());

                   }
                   else
                   {
                       callback(null);
                   }
               });
            }
        }

        /// <summary>
        /// Returns the cloth-analysis results JSON for a user's generated cloth. When no stored
        /// copy exists, it downloads the JSON through ClothAPI.DownloadGoogleVisionResults, writes
        /// it, and reads the written file back.
        /// </summary>
        public static void FetchGoogleVisionResults(string email, string genId, Action<string> callback)
        {
            string path = string.Empty;
            string json = string.Empty;
            // With the folder present, a missing results file throws FileNotFoundException, which
            // is the case the catch below turns into a download.
            if (!Directory.Exists(PathUtility.ToCogFolder(email, genId)))
            {
                Directory.CreateDirectory(PathUtility.ToCogFolder(email, genId));
            }
            try
            {
                path = PathUtility.ToCogResults(email, genId);
                using (StreamReader r = new StreamReader(path)) //overall filepath
                {
                    json = r.ReadToEnd();
                    callback(json);
                }
            }
            catch (FileNotFoundException)
            {
                ClothAPI.DownloadGoogleVisionResults(genId, (data) =>
                {
                    Debug.Log(data);
                    if (data == null)
                    {
                        callback(null);
                        return;
                    }
                    // The data comes before genId in this call, unlike the email, id, bytes order
                    // of WriteCustomIcon and WriteCustomTexture.
                    AssetWriter.WriteCogResults(email, data, genId);

                    using (StreamReader r = new StreamReader(path)) //overall filepath
                    {
                        json = r.ReadToEnd();
                        callback(json);
                    }
                });
            }
        }
        #endregion
    }
}
