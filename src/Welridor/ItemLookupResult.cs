using System;

namespace Welridor
{
    /// <summary>
    /// One entry of an item listing: the item id and whether the user owns it.
    /// </summary>
    [Serializable]
    public class ItemLookupResult
    {
        public string id;
        public bool isOwned;
    }
}
