/*
 * Queries the server for asset catalogues: price breakdowns, default cloth ids, item ids per item
 * family, graphic ids and pattern ids. Each call builds a URL with AssetGlossary and sends a GET
 * with an Authorization header through a new NetworkClient. The response body is decoded as UTF-8
 * JSON with Newtonsoft.Json and passed to the callback, or null is passed when the request reports
 * failure.
 */
using Welridor.Cog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Welridor
{
    public class AssetLookup
    {
        /// <summary>
        /// A new client is created for each request, so calls never reuse a client instance.
        /// </summary>
        private static NetworkClient GetClient()
        {
            return NetworkClient.New();
        }


        /// <summary>
        /// Config.Token is read each time the header is built, so a changed token applies from the
        /// next request on.
        /// </summary>
        private static Dictionary<string, string> GetHeader()
        {
            return new Dictionary<string, string>
            {
                { "Authorization", Config.Token },
            };
        }

        #region lookup
        public static void GetPriceBreakdown(string gid, string matID, Action<Dictionary<string,int>> callback)
        {
            // Normalises the material id; for example, "Cotton" becomes "material_cotton". A null
            // matID throws here before any request is made.
            matID = "material_" + matID.ToLowerInvariant();
            var client = GetClient();
            client.Get(AssetGlossary.GetPriceBreakdown(gid, matID), GetHeader(), (success, data) =>
            {
                // The body is decoded before success is checked, so data must be non-null on
                // failure as well, because Encoding.UTF8.GetString throws on a null array.
                var json = Encoding.UTF8.GetString(data);
                if (success)
                {
                    // The JSON must be an object whose keys are strings and whose values are
                    // integers.
                    callback(JsonConvert.DeserializeObject<Dictionary<string, int>>(json));
                }
                else
                {
                    callback(null);
                }
            });
        }
        public static void GetAllClothIds(bool isFemale, Action<string[]> callback)
        {
            var client = GetClient();
            client.Get(AssetGlossary.GetAllClothIds(isFemale), GetHeader(),(success, data) =>
            {
                var json = Encoding.UTF8.GetString(data);
                if (success)
                {
                    callback(JsonConvert.DeserializeObject<string[]>(json));
                }
                else
                {
                    callback(null);
                }
            });
        }

        /// <summary>
        /// itemType becomes a URL segment; for example, "shoes" requests Server + "/api/shoes/ids".
        /// The four wrappers below fix it to "hair", "shoes", "handbags" and "environment".
        /// </summary>
        public static void GetAllItemIds(string itemType, Action<List<ItemLookupResult>> callback)
        {
            var client = GetClient();
            client.Get(AssetGlossary.GetItemIds(itemType), GetHeader(), (success, data) =>
            {
                var json = Encoding.UTF8.GetString(data);
                if (success)
                {
                    callback(JsonConvert.DeserializeObject<List<ItemLookupResult>>(json));
                }
                else
                {
                    callback(null);
                }
            });
        }

        public static void GetAllHairIds(Action<List<ItemLookupResult>> callback)
        {
            GetAllItemIds("hair", callback);
        }

        public static void GetAllShoeIds(Action<List<ItemLookupResult>> callback)
        {
            GetAllItemIds("shoes", callback);
        }

        public static void GetAllHandbagsIds(Action<List<ItemLookupResult>> callback)
        {
            GetAllItemIds("handbags", callback);
        }

        public static void GetAllEnvironmentIds(Action<List<ItemLookupResult>> callback)
        {
            GetAllItemIds("environment", callback);
        }

        /// <summary>
        /// Graphic and pattern ids come back as plain string arrays rather than ItemLookupResult
        /// lists.
        /// </summary>
        public static void GetAllGraphicIds(Action<string[]> callback)
        {
            var client = GetClient();
            client.Get(AssetGlossary.GetGraphicsIds, GetHeader(), (success, data) =>
            {
                var json = Encoding.UTF8.GetString(data);
                if (success)
                {
                    callback(JsonConvert.DeserializeObject<string[]>(json));
                }
                else
                {
                    callback(null);
                }
            });
        }

        public static void GetAllPatternIds(Action<string[]> callback)
        {
            var client = GetClient();
            client.Get(AssetGlossary.GetPatternIds, GetHeader(), (success, data) =>
            {
                var json = Encoding.UTF8.GetString(data);
                if (success)
                {
                    callback(JsonConvert.DeserializeObject<string[]>(json));
                }
                else
                {
                    callback(null);
                }
            });
        }

        #endregion
    }
}
