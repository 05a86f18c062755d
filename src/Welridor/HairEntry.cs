/*
 * A serializable hair record; the Color constructor sets genId to id plus the Color's ToString
 * text and stores color as RGB hex without '#'.
 */
using System;
using UnityEngine;

namespace Welridor {
    [Serializable]
    public class HairEntry {
        public string id;
        public string genId;
        public string color;
        public HairEntry() {
        }

        public HairEntry(string id, Color color) {
            this.id = id;
            this.genId = id + "_" + color;
            this.color = ColorUtility.ToHtmlStringRGB(color);
        }
    }
}
