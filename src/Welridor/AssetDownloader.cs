/*
 * Wraps authorized HTTP GET requests for downloadable content: cloth and item asset bundles,
 * icons, patterns, graphics, generated cloth textures, the user's head, neck and body data, and
 * pose and hair JSON. Each request gets its address from AssetGlossary and an Authorization header
 * from GetHeader, and runs on a fresh NetworkClient, so calls share no state. Results reach the
 * caller only through the callback. Most methods pass the raw bytes, or null on failure. The user
 * and JSON methods add a success flag or decoded text, and the cloth icon lookups parse a JSON
 * list and decode a base64 field. Per-category methods delegate to shared item methods with a
 * fixed category name.
 */
using Welridor.Cog;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;
using Newtonsoft.Json;
namespace Welridor
{
    public class AssetDownloader
    {
        /// <summary>
        /// Builds a new dictionary on every call, so each request reads Config.Token at the moment
        /// it is made and no request can change another's headers.
        /// </summary>
        static Dictionary<string, string> GetHeader() => new Dictionary<string, string>() { { "Authorization", Config.Token } };

        /// <summary>
        /// Fetches a cloth asset bundle by id. The callback gets the response bytes on success and
        /// null otherwise, so callers must check for null before loading the bundle.
        /// </summary>
        public static void DownloadClothBundle(string clothId, Action<byte[]> callback)

        {
            NetworkClient.New().Get(AssetGlossary.GetClothAssetBundle(clothId), GetHeader(), (bool success, byte[] data) =>
            {

                if (success)
                {
                    callback(data);

                    return;
                }
                callback(null);
            });
        }

        /// <summary>
        /// Shared path for non-cloth bundles: itemName selects the category and id the entry, and
        /// both go to AssetGlossary.GetItemAssetBundle to build the address. It has the same
        /// null-on-failure contract as DownloadClothBundle.
        /// </summary>
        public static void DownloadItemAssetBundle(string itemName, string id, Action<byte[]> callback)

        {
            NetworkClient.New().Get(AssetGlossary.GetItemAssetBundle(itemName, id), GetHeader(), (bool success, byte[] data) =>
            {

                if (success)
                {
                    callback(data);

                    return;
                }
                callback(null);
            });
        }
        /// <summary>
        /// Passes the fixed category "hair". The wrappers below differ only in the category string;
        /// handbags, for example, uses the plural "handbags".
        /// </summary>
        public static void DownloadHairAssetBundle(string hairId, Action<byte[]> callback)

        {
           DownloadItemAssetBundle("hair",hairId,callback);
        }
        public static void DownloadShoesAssetBundle(string shoesId, Action<byte[]> callback)

        {
           DownloadItemAssetBundle("shoes",shoesId,callback);
        }

        public static void DownloadEnvironmentAssetBundle(string environmentId, Action<byte[]> callback)

        {
           DownloadItemAssetBundle("environment",environmentId,callback);
        }

          public static void DownloadHandBagAssetBundle(string handbagId, Action<byte[]> callback)

        {
           DownloadItemAssetBundle("handbags",handbagId,callback);
        }

        /// <summary>
        /// Unlike the plain downloads, the response here is JSON text holding a list of string
        /// maps. Only the first entry's "iconBytes" value is used, decoded from base64. For a body
        /// of [{"iconBytes":"AQI="}] the callback receives the two bytes 1 and 2.
        /// </summary>
        public static void DownloadEditableIcon(string clothId, Action<byte[]> callback)

        {

            NetworkClient.New().Get(AssetGlossary.GetEditableClothIcon(clothId), GetHeader(), (bool success, byte[] data) =>
           {

               if (success)
               {
                   string json = Encoding.UTF8.GetString(data);
                   List<Dictionary<string, string>> icons = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);

                   // A null or empty list yields null instead of an index error, so "no icon" and
                   // a failed request look the same to the caller.
                   if (icons == null || icons.Count == 0) { callback(null); return; }
                   callback(Convert.FromBase64String(icons[0]["iconBytes"]));
                   return;
               }
               callback(null);
           });


        }

        /// <summary>
        /// Parses the response the same way as DownloadEditableIcon, but requests the by-id cloth
        /// icon address.
        /// </summary>
        public static void DownloadClothIcon(string clothId, Action<byte[]> callback)
        {

            NetworkClient.New().Get(AssetGlossary.GetClothIconById(clothId), GetHeader(), (bool success, byte[] data) =>
            {

                if (success)
                {
                    string json = Encoding.UTF8.GetString(data);
                    List<Dictionary<string, string>> icons = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);
                    if (icons == null || icons.Count == 0)
                    {
                        callback(null);
                        return;
                    }
                    callback(Convert.FromBase64String(icons[0]["iconBytes"]));
                    return;
                }
                callback(null);
            });
        }

         /// <summary>
         /// Item icons arrive as raw image bytes with no JSON wrapper and are passed on unchanged,
         /// or as null on failure.
         /// </summary>
         public static void DownloadItemIcon(string itemName, string id, Action<byte[]> callback)
        {

            NetworkClient.New().Get(AssetGlossary.GetItemIcon(itemName, id), GetHeader(), (bool success, byte[] data) =>
            {

                if (success)
                {
                    
                    callback(data);
                    return;
                }
             
                callback(null);
            });

        }
         public static void DownloadHairIcon(string id, Action<byte[]> callback)
        {

            // The lambda only forwards its argument, so it behaves the same as passing callback
            // directly, as DownloadShoesIcon does.
            DownloadItemIcon("hair",id,(byte[] s)=>{callback(s);});
        }
          public static void DownloadHandbagIcon(string id, Action<byte[]> callback)
        {

            DownloadItemIcon("handbags",id,(byte[] s)=>{callback(s);});
        }

        
          public static void DownloadShoesIcon(string id, Action<byte[]> callback)
        {

            DownloadItemIcon("shoes",id,callback);
        }

        public static void DownloadEnvironmentIcon(string id, Action<byte[]> callback)
        {

            DownloadItemIcon("environment",id,(byte[] s)=>{callback(s);});
        }
       
       /// <summary>
       /// The pattern, graphic and generated cloth downloads below share the same raw-bytes-or-null
       /// contract.
       /// </summary>
       public static void DownloadPattern( string id, Action<byte[]> callback)
       {

                 NetworkClient.New().Get(AssetGlossary.GetPattern(id), GetHeader(), (bool success, byte[] data) =>
                 {

                     if (success)
                     {
                         callback(data);
                         return;
                     }

                     callback(null);
                 });
        
        
        
        }


          public static void DownloadGraphic(string id, Action<byte[]> callback)
        {

            NetworkClient.New().Get(AssetGlossary.GetGraphic(id), GetHeader(), (bool success, byte[] data) =>
            {

                if (success)
                {
                    callback(data);
                    return;
                }

                callback(null);
            });
        }

        /// <summary>
        /// gid identifies a generated cloth; its icon and its texture come from separate addresses
        /// built from the same gid.
        /// </summary>
        public static void DownloadCustomClothIcon(string gid, Action<byte[]> callback)
        {

            NetworkClient.New().Get(AssetGlossary.GetGenClothIcon(gid), GetHeader(), (bool success, byte[] data) =>
           {

               if (success)
               {
                   callback(data);
                   return;
               }

               callback(null);
           });
        }

        public static void DownloadCustomClothTexture(string gid, Action<byte[]> callback)
        {

            NetworkClient.New().Get(AssetGlossary.GetGenClothTexture(gid), GetHeader(), (bool success, byte[] data) =>
            {

                if (success)
                {
                    callback(data);
                    return;
                }

                callback(null);
            });
        }

        /// <summary>
        /// The user downloads report success as a separate bool and pass null data when the request
        /// fails.
        /// </summary>
        public static void DownloadUserHeadTexture(string email, Action<bool, byte[]> callback)
        {
            NetworkClient.New().Get(AssetGlossary.GetHeadTex, GetHeader(), (bool success, byte[] data) =>
           {

               if (!success)
               {
                   callback(false, null);
                   return;
               }
               callback(true, data);


           });
        }
        /// <summary>
        /// The mesh arrives as bytes and is handed to the caller as text through the ToUTF8String
        /// extension.
        /// </summary>
        public static void DownloadUserHeadMesh(string email, Action<bool, string> callback)
        {
            NetworkClient.New().Get(AssetGlossary.GetHeadMesh, GetHeader(), (bool success, byte[] data) =>
            {

                if (!success)
                {
                    callback(false, null);
                    return;
                }
                callback(true, data.ToUTF8String());


            });
        }

        public static void DownloadNeckOverlay(string email, Action<bool, byte[]> callback)
        {
            NetworkClient.New().Get(AssetGlossary.GetNeckOverlay, GetHeader(), (bool success, byte[] data) =>
           {

               if (!success)
               {
                   callback(false, null);
                   return;
               }
               // The callback runs before the log line, so the payload is logged as UTF-8 text
               // only after the caller has handled it.
               callback(true, data);
               Debug.Log("Data - " + System.Text.Encoding.UTF8.GetString(data));


           });
        }
        /// <summary>
        /// Requests the GetBodySkinTone address, with the same flag-and-bytes contract and logging
        /// order as the neck overlay.
        /// </summary>
        public static void DownloadBodyOverlay(string email, Action<bool, byte[]> callback)
        {
            NetworkClient.New().Get(AssetGlossary.GetBodySkinTone, GetHeader(), (bool success, byte[] data) =>
           {

               if (!success)
               {
                   callback(false, null);
                   return;
               }
               callback(true, data);
               Debug.Log("Data - " + System.Text.Encoding.UTF8.GetString(data));


           });
        }

        /// <summary>
        /// The front and side pose responses are handed over as UTF-8 strings, with null text when
        /// the request fails.
        /// </summary>
        public static void DownloadFrontJson(Action<bool, string> callback)
        {
            NetworkClient.New().Get(AssetGlossary.getFrontJson, GetHeader(), (bool success, byte[] data) =>
            {

                if (!success)
                {
                    callback(false, null);
                    return;
                }
                callback(true, System.Text.Encoding.UTF8.GetString(data));


            });
        }

        public static void DownloadSideJson(Action<bool, string> callback)
        {
            NetworkClient.New().Get(AssetGlossary.getSideJson, GetHeader(), (bool success, byte[] data) =>
            {

                if (!success)
                {
                    callback(false, null);
                    return;
                }
                callback(true, System.Text.Encoding.UTF8.GetString(data));


            });
        }

        /// <summary>
        /// The body is a JSON array of strings, deserialized into a list of hair ids; for example,
        /// ["h1","h2"] gives a two-item list. On failure the callback gets null.
        /// </summary>
        public static void DownloadHairJson(Action<List<string>> callback)
        {
            NetworkClient.New().Get(AssetGlossary.getHairWardrobe, GetHeader(), (bool success, byte[] data) =>
            {

                if (!success)
                {
                    callback(null);
                    return;
                }
                var dataStr = Encoding.UTF8.GetString(data);

                // A body of JSON null also deserializes to a null list, so a null result does not
                // always mean the request failed.
                List<string> hairIds = JsonConvert.DeserializeObject<List<string>>(dataStr);


                callback(hairIds);


            });
        }
    }
}
