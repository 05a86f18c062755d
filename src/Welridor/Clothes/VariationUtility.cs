using Welridor.Avatar;

namespace Welridor.Clothes
{
    /// <summary>
    /// The variation keys ClothCreator knows, offered by the kind of cloth in the id; a kind without
    /// a variation gets an empty array.
    /// </summary>
    public static class VariationUtility
    {
        static readonly string[] sleeves = { "sleeves_full", "sleeves_threeforth", "sleeves_short", "sleeves_sleeveless" };

        static readonly string[] necks = { "neck_v", "neck_deepv", "neck_high", "neck_crew", "neck_scoop", "neck_boat", "neck_square", "neck_offshoulder", "neck_oneshoulder", "neck_turtle" };

        static readonly string[] lengths = { "length_full", "length_calf", "length_knee", "length_thigh" };

        // Tops, one-pieces and outerwear have sleeves.
        public static string[] GetSleeves(string id)
        {
            var type = Parser.GetAvatarClothTypeFromId(id);
            if (type == AvatarClothType.Tops || type == AvatarClothType.OnePiece || type == AvatarClothType.Outerwear)
                return sleeves;
            return new string[0];
        }

        // Tops and one-pieces have a neckline.
        public static string[] GetNecks(string id)
        {
            var type = Parser.GetAvatarClothTypeFromId(id);
            if (type == AvatarClothType.Tops || type == AvatarClothType.OnePiece)
                return necks;
            return new string[0];
        }

        // Bottoms, one-pieces and outerwear have a length.
        public static string[] GetLength(string id)
        {
            var type = Parser.GetAvatarClothTypeFromId(id);
            if (type == AvatarClothType.Bottoms || type == AvatarClothType.OnePiece || type == AvatarClothType.Outerwear)
                return lengths;
            return new string[0];
        }
    }
}
