/*
 * Builds the absolute URLs of the server endpoints used to look up and download assets. Every URL
 * starts with Server, which is evaluated again on each access. It is Config.LocalServer when
 * Config.isLocal is set and a fixed remote host otherwise, so switching the flag changes all later
 * URLs. Ids are placed into paths and queries verbatim with no URL encoding, so callers must pass
 * path-safe values.
 */
using UnityEngine;

namespace Welridor
{
    public class AssetGlossary
    {
        private static string Server
        {
            get
            {
                return Config.isLocal ? Config.LocalServer : "https://app.outfitstudio.example";
            }
        }

        /// <summary>
        /// materialId is sent as a query parameter; AssetLookup.GetPriceBreakdown adds the
        /// "material_" prefix before calling this.
        /// </summary>
        public static string GetPriceBreakdown(string gid, string materialId)
        {
            return Server + $"/api/clothes/{gid}/price-map?materialId={materialId}";
        }

        public static string GetClothAssetBundle(string clothId)
        {
            return Server + $"/api/clothes/download/{clothId}/asset";
        }

        /// <summary>
        /// itemName is the path segment for the item family; for example, ("hair", "42") gives
        /// Server + "/api/hair/42/asset".
        /// </summary>
        public static string GetItemAssetBundle(string itemName, string id)
        {
            return Server + $"/api/{itemName}/{id}/asset";
        }

        /// <summary>
        /// isFemale picks the path segment: true gives "/api/clothes/female/default-cloth-ids" and
        /// false gives "/api/clothes/male/default-cloth-ids".
        /// </summary>
        public static string GetAllClothIds(bool isFemale)
        {
            return Server + $"/api/clothes/" + (isFemale ? "female" : "male") + "/default-cloth-ids";
        }

        public static string GetClothIconById(string clothId)
        {
            return Server + $"/api/clothes/{clothId}/icons";
        }

        public static string GetEditableClothIcon(string id)
        {
            return Server + $"/api/clothes/{id}/icons-editable";
        }

        public static string GetClothIdFromGenId(string gid)
        {
            return Server + $"/api/clothes/{gid}/defaultClothId";
        }

        public static string GetGenClothTexture(string gid)
        {
            return Server + $"/api/clothes/download/{gid}/texture";
        }

        public static string GetGenClothIcon(string gid)
        {
            return Server + $"/api/clothes/{gid}/icon";
        }

        public static string GetItemIds(string itemType)
        {
            return Server + $"/api/{itemType}/ids";
        }

        public static string GetItemIcon(string itemName, string id)
        {
            return Server + $"/api/{itemName}/{id}/icon";
        }

        /// <summary>
        /// Endpoints that need no argument are exposed as properties, so callers use them without
        /// parentheses, as AssetLookup does.
        /// </summary>
        public static string GetGraphicsIds
        {
            get { return Server + $"/api/clothes/graphics-ids"; }
        }

        public static string GetGraphic(string graphicId)
        {
            return Server + $"/api/clothes/download/graphics/{graphicId}";
        }

        public static string GetPatternIds
        {
            get { return Server + $"/api/clothes/pattern-ids"; }
        }

        public static string GetPattern(string patternId)
        {
            return Server + $"/api/clothes/download/patterns/{patternId}";
        }
        
        /// <summary>
        /// The selfie and user-info URLs carry no user identifier in their path or query.
        /// </summary>
        public static string GetHeadTex
        {
            get { return Server + $"/api/selfie/download/texture"; }
        }

        public static string GetHeadMesh
        {
            get { return Server + $"/api/selfie/download/obj"; }
        }

        public static string GetNeckOverlay
        {
            get { return Server + $"/api/user-info/download/neck-skintone"; }
        }

        public static string GetBodySkinTone
        {
            get { return Server + $"/api/user-info/download/body-skintone"; }
        }

        public static string getFrontJson
        {
            get { return Server + "/api/body-measurement/get-front"; }
        }

        public static string getSideJson
        {
            get { return Server + "/api/body-measurement/get-side"; }
        }

        public static string getHairWardrobe
        {
            get { return Server + $"/api/user-info/user-owned-items/hair-ids"; }
        }

    }
}
