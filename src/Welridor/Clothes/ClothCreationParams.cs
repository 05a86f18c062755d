using System;

namespace Welridor.Clothes
{
    /// <summary>
    /// The body of a cloth creation request, as ClothCreator fills it and ClothAPI sends it.
    /// </summary>
    [Serializable]
    public class ClothCreationParams
    {
        public string clothId;
        public string rgbValue;
        public string graphicsName;
        public string patternName;
        public string materialName;
        public float darkness;
        public bool hasVariation;
        // Created with the params so the variation setters can write into it at once.
        public ClothVariations variations = new ClothVariations();
    }

    /// <summary>
    /// Server variation codes; a null field means the variation was never set.
    /// </summary>
    [Serializable]
    public class ClothVariations
    {
        public string length;
        public string neck;
        public string sleeves;
    }
}
