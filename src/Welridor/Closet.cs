/*
 * A static store for the current user with three lists, cart, wardrobe and hair, each saved as
 * indented JSON at a LocalPaths path keyed by User.Current.email. Read must run first: it loads
 * the lists, and before it runs they are null. Each Add appends an entry, rewrites all three files
 * through Write and raises its own event plus OnUpdate. If the write fails, the entry is taken
 * back out. The Remove methods drop matching entries and rewrite the files but raise no events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welridor.Clothes;
using Newtonsoft.Json;

namespace Welridor {
    public class Closet {
        /// <summary>
        /// These flags make each server fetch run once. Nothing here resets them, so a later Read,
        /// even with another email, does not fetch again.
        /// </summary>
        private static bool isInitedHair = false;
        private static bool isInitedWB = false;

        public static event Action OnUpdate;
        public static event Action OnWardrobeUpdate;
        public static event Action OnCartUpdate;
        public static event Action OnHairUpdate;
        public static List<CartEntry> Cart { get; private set; }
        public static List<WardrobeEntry> Wardrobe { get; private set; }
        public static List<HairEntry> Hairs { get; private set; }

        public static void FetchWardrobeEntry() {
            if (isInitedWB)
                return;

            // The local wardrobe file is deleted so that the server list replaces it. Entries come
            // back through AddToWardrobe, and each one rewrites every file.
            File.Delete(LocalPaths.Wardrobe(User.Current.email));
            string result = string.Empty;
            ClothAPI.DownloadUserCloset((success , data) => {
                if(success) {
                    var wardrobeEntries = JsonConvert.DeserializeObject<List<WardrobeEntry>>(System.Text.Encoding.UTF8.GetString(data));
                    foreach (var item in wardrobeEntries)
                    {
                        AddToWardrobe(item);
                    }
                }
                else {
                    return;
                }
            });
            // The flag is set as soon as the call returns, whatever the download's outcome, so a
            // failed fetch is not retried.
            isInitedWB = true;
        }

        public static void FetchHairWardrobe() {
            if (isInitedHair)
                return;

            File.Delete(LocalPaths.Hairs(User.Current.email));
            string result = string.Empty;

            AssetDownloader.DownloadHairJson(hairIds => {
                if (hairIds != null) {
                    foreach (var item in hairIds) {
                        // Each hair id is split on underscores: the first three parts form the
                        // base id and the fourth is the color. For example,
                        // "female_hair_03_ABCDEF" gives id "female_hair_03" and color "ABCDEF". An
                        // id with fewer than four parts throws here.
                        var entryParts = item.Split('_');
                        string id = entryParts[0] + "_" + entryParts[1] + "_" + entryParts[2];
                        string color = entryParts[3];
                        string genID = item;
                        // Only hairs whose first part matches the user's gender are added. The
                        // full id becomes genId.
                        if (User.Current.isFemale && (entryParts[0] == "female")) {
                            AddToHair(new HairEntry() { id = id, genId = item, color = color });
                        } else if (!User.Current.isFemale && (entryParts[0] == "male")) {
                            AddToHair(new HairEntry() { id = id, genId = item, color = color });
                        }
                    }
                }
            });

            isInitedHair = true;
        }

        public static void Read() {
            string cartPath = LocalPaths.Cart(User.Current.email);
            string cartContents = string.Empty;

            if (File.Exists(cartPath)) {
                cartContents = File.ReadAllText(cartPath);
                // If the cart file is missing, the cart starts empty.
                Cart = JsonConvert.DeserializeObject<List<CartEntry>>(cartContents);
            } else {
                Cart = new List<CartEntry>() { };
            }

            // The fetch has just deleted the wardrobe file, so the list below is read from disk
            // only if a write has already recreated that file. Otherwise the wardrobe starts
            // empty.
            FetchWardrobeEntry();
            Wardrobe = new List<WardrobeEntry>() { };
            string wardrobePath = LocalPaths.Wardrobe(User.Current.email);
            string wardrobeContents = string.Empty;

            if (File.Exists(wardrobePath)) {
                wardrobeContents = File.ReadAllText(wardrobePath);
                Wardrobe = JsonConvert.DeserializeObject<List<WardrobeEntry>>(wardrobeContents);
            } else {
                Wardrobe = new List<WardrobeEntry>() { };
            }
            // The hair list goes through the same delete, fetch and reload steps as the wardrobe.
            FetchHairWardrobe();
            Hairs = new List<HairEntry>() { };
            string hairPath = LocalPaths.Hairs(User.Current.email);
            string hairContents = string.Empty;

            if (File.Exists(hairPath)) {
                hairContents = File.ReadAllText(hairPath);
                Hairs = JsonConvert.DeserializeObject<List<HairEntry>>(hairContents);
            } else {
                Hairs = new List<HairEntry>() { };
            }
        }

        /// <summary>
        /// All three lists are serialized before any file is written, so a serialization error
        /// writes nothing. An error partway through the file writes can leave some files updated.
        /// Any exception makes the method return false.
        /// </summary>
        public static bool Write() {
            try {
                var serializedCart = JsonConvert.SerializeObject(Cart, Formatting.Indented);
                var serializedWardrobe = JsonConvert.SerializeObject(Wardrobe, Formatting.Indented);
                var serializedHair = JsonConvert.SerializeObject(Hairs, Formatting.Indented);

                File.WriteAllText(LocalPaths.Cart(User.Current.email), serializedCart);
                File.WriteAllText(LocalPaths.Wardrobe(User.Current.email), serializedWardrobe);
                File.WriteAllText(LocalPaths.Hairs(User.Current.email), serializedHair);

                return true;
            } catch {
                return false;
            }
        }

        public static bool AddToCart(CartEntry entry) {
            Cart.Add(entry);

            if (Write()) {
                if (OnCartUpdate != null)
                    OnCartUpdate();
                if (OnUpdate != null)
                    OnUpdate();
                return true;
            }

            // The in-memory rollback keeps the list matching what was last saved to disk.
            Cart.Remove(entry);
            return false;
        }

        public static bool AddToWardrobe(WardrobeEntry entry) {
            Wardrobe.Add(entry);

            if (Write()) {
                if (OnWardrobeUpdate != null)
                    OnWardrobeUpdate();
                if (OnUpdate != null)
                    OnUpdate();
                return true;
            }

            Wardrobe.Remove(entry);
            return false;
        }

        public static bool AddToHair(HairEntry entry) {
            Hairs.Add(entry);

            if (Write()) {
                if (OnHairUpdate != null)
                    OnHairUpdate();
                if (OnUpdate != null)
                    OnUpdate();
                return true;
            }

            Hairs.Remove(entry);
            return false;
        }

        /// <summary>
        /// Exceptions from the removal, such as one from a null list, are swallowed, and Write
        /// still runs. Every entry with that genId is removed.
        /// </summary>
        public static void RemoveFromCart(string genId) {
            try {
                Cart.RemoveAll(x => x.genId == genId);
            } catch { }

            Write();
        }


        public static void RemoveFromWardrobe(string genId) {
            try {
                Wardrobe.RemoveAll(x => x.genClothId == genId);
            } catch { }

            Write();
        }

        public static void RemoveFromHairs(string genId) {
            try {
                Hairs.RemoveAll(x => x.genId == genId);
            } catch { }

            Write();
        }

        /// <summary>
        /// Copies the cart entry's fields into a wardrobe entry, with darkness becoming
        /// contrastValue. The cart entry is removed only after the wardrobe write succeeds, so a
        /// failed save leaves the item in the cart.
        /// </summary>
        public static void MoveFromCartToWardrobe(CartEntry entry) {
            WardrobeEntry wardrobeEntry = new WardrobeEntry() { defaultClothId = entry.clothId, genClothId = entry.genId, contrastValue = entry.darkness, materialName = entry.material };
            if (AddToWardrobe(wardrobeEntry)) {
                RemoveFromCart(entry.genId);
            }
        }

        /// <summary>
        /// Raises OnUpdate only, for callers that changed entries in place.
        /// </summary>
        public static void Update() {
            if (OnUpdate != null)
                OnUpdate();
        }
    }
}
