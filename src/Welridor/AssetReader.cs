/*
 * Reads cached asset files synchronously from local paths built by PathUtility, or by LocalPaths
 * for last-worn data. Each method returns the whole file as bytes, text or lines, or null when the
 * file does not exist. Null therefore means "not cached", and callers must check for it.
 */
using System.IO;
using UnityEngine;

namespace Welridor
{
    public class AssetReader
    {
        public static byte[] ReadHeadMesh(string email)
        {
            var path = PathUtility.ToHeadMesh(email);
            // The existence check and the read are separate steps, so a file removed in between
            // still makes File.ReadAllBytes throw.
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }

        public static byte[] ReadHeadTexture(string email)
        {
            var path = PathUtility.ToHeadTex(email);
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;

        }

        public static byte[] ReadNeckTexture(string email)
        {
            var path = PathUtility.ToNeckTexture(email);
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }
        
        public static byte[] ReadBodyTexture(string email)
        {
            var path = PathUtility.ToBodyTexture(email);
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }
        
        /// <summary>
        /// The physique JSON is returned as raw text; parsing is left to the caller.
        /// </summary>
        public static string ReadFrontPhysiqueJson(string email)
        {
            var path = PathUtility.ToFrontPhysiqueJson(email);
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }
            return null;
        }

        public static string ReadSidePhysiqueJson(string email)
        {
            var path = PathUtility.ToSidePhysiqueJson(email);
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }
            return null;
        }
        
        /// <summary>
        /// Bundles come back as raw bytes, the form AssetBundle.LoadFromMemory takes in
        /// AssetFetcher.
        /// </summary>
        public static byte[] ReadBundle(string id)
        {
            var path = PathUtility.ToAssetBundle(id);
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }

        public static byte[] ReadCustomTexture(string email, string gid)
        {
            var path = PathUtility.ToCustomClothTexture(email, gid);
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }

        /// <summary>
        /// Both email and gid feed the path, so each user has a separate copy for the same gid.
        /// </summary>
        public static byte[] ReadCustomIcon(string email, string gid)
        {
            var path = PathUtility.ToCustomClothIcon(email, gid);
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }

        public static byte[] ReadStandardImage(string id)
        {
            var path = PathUtility.ToStandardImage(id);
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }

        public static byte[] ReadEditableIcon(string id)
        {
            var path = PathUtility.ToStandardEditableIcon(id);
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }

        /// <summary>
        /// Returns the results split into lines, whereas AssetFetcher.FetchCogResults reads the
        /// same kind of file as one string.
        /// </summary>
        public static string[] ReadCogResult(string email, string genId)
        {
            var path = PathUtility.ToCogResults(email, genId);
            if (File.Exists(path))
            {
                return File.ReadAllLines(path);
            }
            return null;
        }

        /// <summary>
        /// Last-worn clothes and items use LocalPaths rather than PathUtility and return text, or
        /// null when nothing has been saved for that email.
        /// </summary>
        public static string ReadLastWornClothes(string email)
        {
            var path = LocalPaths.LastWornClothes(email);
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }
            return null;
        }

        public static string ReadLastUsedItems(string email)
        {
            var path = LocalPaths.LastWornItems(email);
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }
            return null;
        }

    }
}
