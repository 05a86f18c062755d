using System;
using Welridor.Avatar;

namespace Welridor
{
    public static class MaterialUtility
    {
        /// <summary>
        /// The fabric a cloth comes in: jeans are denim, an id naming a fabric gets that fabric, and
        /// anything else is cotton.
        /// </summary>
        public static string GetDefaultMaterial(string clothId)
        {
            if (clothId.Contains("jeans"))
                return AvatarClothMaterial.denim.ToString();

            foreach (var material in Enum.GetNames(typeof(AvatarClothMaterial)))
            {
                if (clothId.Contains(material))
                    return material;
            }

            return AvatarClothMaterial.cotton.ToString();
        }
    }
}
