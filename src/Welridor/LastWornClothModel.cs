using System;

namespace Welridor
{
    /// <summary>
    /// One worn cloth as lastWorn.json keeps it.
    /// </summary>
    [Serializable]
    public class LastWornClothModel
    {
        public string clothId;
        public string genClothId;
    }
}
