/*
 * Maps cloth ids and material names onto the cloth enums, the type by substring match and the
 * material by exact enum parse.
 */
using System;
using UnityEngine;

namespace Welridor.Avatar
{
    public static class Parser
    {
        public static AvatarClothType GetAvatarClothTypeFromId(string clothId)
        {
            // Checks run in order, so an id containing both "tops" and "bottoms" gives Tops; a
            // null id throws.
            if (clothId.Contains("tops")) return AvatarClothType.Tops;
            else if (clothId.Contains("bottoms")) return AvatarClothType.Bottoms;
            else if (clothId.Contains("outer")) return AvatarClothType.Outerwear;
            else if (clothId.Contains("onepiece")) return AvatarClothType.OnePiece;

            return AvatarClothType.UNKNOWN;
        }


        public static AvatarClothMaterial GetAvatarClothMaterialFromName(string name)
        {
            // Enum.Parse is case-sensitive here and throws on a null or unknown name.
            return (AvatarClothMaterial)Enum.Parse(typeof(AvatarClothMaterial), name);
        }

    }
}
