namespace Welridor
{
    public static class HairMaterialUtility
    {
        /// <summary>
        /// The strand texture for a hairstyle: afro styles get the afro texture, tied-up styles
        /// (buns, ponytails, braids) the rotated one, and the rest, the defaults included, the
        /// straight one.
        /// </summary>
        public static string GetHairShader(string id)
        {
            // A new user's hair id is unset until a style is picked; that hair is the default one.
            if (id == null)
                return "HairTex_Straight";

            if (id.Contains("afro"))
                return "Afrohair";

            if (id.Contains("bun") || id.Contains("ponytail") || id.Contains("braid"))
                return "HairTex_Rotated";

            return "HairTex_Straight";
        }
    }
}
