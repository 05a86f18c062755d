/*
 * A serializable cart item holding a cloth id, its generated id and the chosen options; a new
 * entry gets the current time and three trials.
 */
using System;

namespace Welridor {
    [Serializable]
    public class CartEntry {
        public string clothId;
        public string genId;
        public float darkness;
        public string material;
        public bool selfCreated;
        public long timestamp;
        public int trialsLeft;
        public bool isUsingGraphic;
        public bool isUsingPattern;

        public CartEntry() {
            timestamp = DateTime.Now.ToBinary();
            trialsLeft = 3;
        }
    }
}
