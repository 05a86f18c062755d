/*
 * Serializable wardrobe record that links a default cloth id to a generated cloth id, with an
 * optional contrast value and material name.
 */
using System;
using UnityEngine;

namespace Welridor
{
    [Serializable]
    public class WardrobeEntry
    {
        public string defaultClothId;
        public string genClothId;
        public float contrastValue;
        public string materialName;
        public WardrobeEntry()
        {
            
        }

        /// <summary>
        /// The darkness argument is stored in contrastValue.
        /// </summary>
        public WardrobeEntry(string clothId, string genId, float darkness, string material)
        {
            this.defaultClothId = clothId;
            this.genClothId = genId;
            this.contrastValue = darkness;
            this.materialName = material;
        }

        /// <summary>
        /// Leaves contrastValue at 0 and materialName null.
        /// </summary>
        public WardrobeEntry(string clothId, string genId)
        {
            this.defaultClothId = clothId;
            this.genClothId = genId;
        }
    }
}
