/*
 * Reusable UI tile that exposes the images, texts, buttons and game objects assigned in the
 * Inspector by their position in each array. Callers fill or wire any tile layout through these
 * index-based methods. Every method defaults to index 0, and an index beyond an array's length
 * throws.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Welridor
{
    public class GenericTile : MonoBehaviour
    {
        [SerializeField]
        public Image[] images;
        [SerializeField]
        private Text[] texts;
        [SerializeField]
        private Button[] buttons;
        [SerializeField]
        private GameObject[] gameObjects;

        /// <summary>
        /// A null sprite is ignored, so the image keeps whatever sprite it already had.
        /// </summary>
        public void SetSprite(Sprite sprite, int index = 0)
        {
            if(sprite != null)
            {
                this.images[index].sprite = sprite;
            }
        }

        public void SetText(string text, int index = 0)
        {
            this.texts[index].text = text;
        }

        /// <summary>
        /// Listeners accumulate, and adding the same action twice makes it run twice per click.
        /// </summary>
        public void AddListener(UnityAction action, int index = 0)
        {
            this.buttons[index].onClick.AddListener(action);
        }

        public Text GetText(int index = 0)
        {
            return texts[index];
        }

        public Image GetImage(int index = 0)
        {
            return images[index];
        }

        public Button GetButton(int index = 0)
        {
            return buttons[index];
        }
        
        public GameObject GetGameObject(int index = 0)
        {
            return  gameObjects[index];
        }
    }
}
