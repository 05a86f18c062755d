/*
 * Read-only lookups over Closet's cart and wardrobe lists. They match entries by generated id and
 * return base cloth ids, whole entries or material names. The Distinct methods and
 * getWardrobeEntry treat a null or empty list as having no matches. The GetClothID, material and
 * DoesGenIDExist lookups expect Read to have filled the lists already.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Welridor {
    public class ClosetHelper {
        /// <summary>
        /// Gets distinct base clothIDs from Cart
        /// </summary>
        public static List<string> GetDistinctClothIDsInCart() {
            if (Closet.Cart == null || Closet.Cart.Count == 0)
                return new List<string>();

            return Closet.Cart.Select(x => x.clothId).Distinct().ToList();
        }

        public static WardrobeEntry getWardrobeEntry(string genClothId) {
            if (Closet.Wardrobe == null || Closet.Wardrobe.Count == 0)
                return null;
            foreach (var item in Closet.Wardrobe) {
                if (item.genClothId == genClothId) {
                    return item;
                }
            }
            return null;
        }

        public static List<string> GetDistinctClothIDsInWardrobe() {
            if (Closet.Wardrobe == null || Closet.Wardrobe.Count == 0)
                return new List<string>();

            return Closet.Wardrobe.Select(x => x.defaultClothId).Distinct().ToList();
        }

        public static List<string> GetDistinctGenIDsInWardrobe() {
            if (Closet.Wardrobe == null || Closet.Wardrobe.Count == 0)
                return new List<string>();

            return Closet.Wardrobe.Select(x => x.genClothId).Distinct().ToList();
        }

        /// <summary>
        /// The cart is searched first, so if a genId is in both lists, the cart's cloth id is
        /// returned.
        /// </summary>
        public static string GetClothIDFromGenID(string genId) {
            string id = GetClothIDFromGenIDInCart(genId);
            if (id != null) {
                return id;
            }
            id = GetClothIDFromGenIDInWardrobe(genId);
            if (id != null) {
                return id;
            }

            return null;
        }

        public static string GetClothIDFromGenIDInCart(string genId) {
            // FirstOrDefault gives null when nothing matches, and also when the first match has a
            // null clothId.
            var id = Closet.Cart.Where(x => x.genId == genId).Select(x => x.clothId).FirstOrDefault();

            if (id != null)
                return id;

            return null; // Couldn't find, expected behavior
        }

        public static string GetClothIDFromGenIDInWardrobe(string genId) {
            var id = Closet.Wardrobe.Where(x => x.genClothId == genId).Select(x => x.defaultClothId).FirstOrDefault();

            if (id != null)
                return id;

            return null; // Couldn't find, expected behavior
        }

        public static string GetMaterialNameFromGenClothId(string genId) {
            // Only the wardrobe is searched, because cart entries keep their material under a
            // different field.
            var materialName = Closet.Wardrobe.Where(x => x.genClothId == genId).Select(x => x.materialName).FirstOrDefault();

            if (materialName != null) {
                return materialName;
            }

            return null;
        }

        /// <summary>
        /// True if the genId is in either list. An item moved by MoveFromCartToWardrobe still
        /// counts, because it is then in the wardrobe.
        /// </summary>
        public static bool DoesGenIDExist(string genId) {
            return Closet.Cart.Where(x => x.genId == genId).Count() > 0 || Closet.Wardrobe.Where(x => x.genClothId == genId).Count() > 0;
        }
    }
}
