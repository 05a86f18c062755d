using System;

namespace Welridor.Clothes
{
    /// <summary>
    /// The server's reply to a cloth creation; icon and texture come as base64 strings.
    /// </summary>
    [Serializable]
    public class ClothCreationResult
    {
        public string clothId;
        public string generatedClothId;
        public string iconBytes;
        public string textureBytes;
    }
}
