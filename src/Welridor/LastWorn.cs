using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Welridor.Avatar;

namespace Welridor
{
    /// <summary>
    /// Records what the current user wears: the cloths in lastWorn.json and the items (hair,
    /// shoes, backdrop) in lastWornItem.json, both keyed by AvatarClothType.
    /// </summary>
    public class LastWorn : MonoBehaviour
    {
        public static LastWorn Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void WriteToJson(Dictionary<AvatarClothType, LastWornClothModel> clothes)
        {
            File.WriteAllText(LocalPaths.LastWornClothes(User.Current.email), JsonConvert.SerializeObject(clothes));
        }

        /// <summary>
        /// Replaces the entry of that type and keeps the others.
        /// </summary>
        public void WriteToItemJson(AvatarClothType type, string entry)
        {
            var json = AssetReader.ReadLastUsedItems(User.Current.email);
            var items = json == null ? new Dictionary<AvatarClothType, string>() : JsonConvert.DeserializeObject<Dictionary<AvatarClothType, string>>(json);

            items[type] = entry;

            File.WriteAllText(LocalPaths.LastWornItems(User.Current.email), JsonConvert.SerializeObject(items));
        }
    }
}
