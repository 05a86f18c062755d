using System;

namespace Welridor.Clothes
{
    /// <summary>
    /// The server's reply to a garment detection on a photo: the cloth found and the colour codes of
    /// its segmented regions, one of which CreateSegmented sends back.
    /// </summary>
    [Serializable]
    public class ClothDetectionResult
    {
        public string clothId;
        public string[] colorCodes;
    }
}
