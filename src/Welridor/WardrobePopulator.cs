using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Wardrobe window listing the default top and bottom tiles, then every bought cloth in
    /// Closet.Wardrobe with its generated icon.
    /// </summary>
    public class WardrobePopulator : Window
    {
        public static event Action<WardrobeEntry> OnTileClick;
        /// <summary>
        /// Gets the gender and kind of the default cloth, e.g. "female_tops".
        /// </summary>
        public static event Action<string> OnDefaultTileClick;

        public GameObject defaultTopTile;
        public GameObject defaultBottomTile;

        public GameObject prefab;
        public Transform content;

        protected Coroutine coroutine;

        public int frameDelay = 1;
        private List<Texture2D> textures = new List<Texture2D>();

        public override void OnWindowOpen()
        {
            coroutine = StartCoroutine(Populate());
        }

        public override void OnWindowClose()
        {
            if (coroutine != null)
                StopCoroutine(coroutine);

            foreach (Transform child in content.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Texture2D t in textures)
            {
                Destroy(t);
            }
            textures.Clear();
        }

        IEnumerator Populate()
        {
            var gender = User.Current.isFemale ? "female" : "male";
            AddDefaultTile(defaultTopTile, gender + "_tops");
            AddDefaultTile(defaultBottomTile, gender + "_bottoms");

            // A copy, so entries added while the tiles are built don't break the loop.
            foreach (var entry in new List<WardrobeEntry>(Closet.Wardrobe))
            {
                var tile = Instantiate(prefab, content).GetComponent<GenericTile>();

                tile.GetButton(0).onClick.AddListener(() =>
                {
                    OnTileClick?.Invoke(entry);
                });

                AssetFetcher.FetchGeneratedClothIcon(User.Current.email, entry.genClothId, (tex) =>
                {
                    if (tex != null)
                    {
                        textures.Add(tex);
                        // The tile may be gone if the window closed before the icon came.
                        if (tile != null)
                            tile.SetSprite(tex.ToSprite(), 0);
                    }
                });

                for (int i = 0; i < frameDelay; i++)
                {
                    yield return null;
                }
            }
        }

        void AddDefaultTile(GameObject tilePrefab, string partialClothId)
        {
            var tile = Instantiate(tilePrefab, content).GetComponent<GenericTile>();
            tile.GetButton(0).onClick.AddListener(() =>
            {
                OnDefaultTileClick?.Invoke(partialClothId);
            });
        }
    }
}
