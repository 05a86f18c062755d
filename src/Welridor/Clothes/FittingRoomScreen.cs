/*
 * Fills a window with one clickable tile per generated cloth tag. Each tag is looked up for a
 * cloth id, then a tile is spawned and its icon is fetched for the current user. Clicks go out
 * through a static event carrying the id and the tag. Closing the window destroys the tiles and
 * every icon texture fetched along the way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Welridor.Clothes
{
    public class FittingRoomScreen : Window
    {
        public GameObject prefab;
        public Transform parent;
        /// <summary>
        /// Raised with the resolved cloth id first and the original tag second; being static, a
        /// subscriber hears clicks from every instance.
        /// </summary>
        public static event Action<string, string> OnTileClick;

        /// <summary>
        /// Collects each fetched icon texture so OnWindowClose can destroy them along with the
        /// tiles.
        /// </summary>
        private List<Texture2D> textures = new List<Texture2D>();

        public override void OnWindowClose()
        {
            foreach (Transform child in parent)
            {
                Destroy(child.gameObject);
            }

            foreach(var tex in textures)
            {
                Destroy(tex);
            }
        }

        /// <summary>
        /// Each tag resolves asynchronously, so tiles appear in callback order, not list order, and
        /// tags with no cloth id, or that resolve after the window closed, get no tile.
        /// </summary>
        public void Show(List<string> tagList)
        {
            for (int i = 0; i < tagList.Count; i++)
            {
                string tag = tagList[i];
                Debug.Log(tagList[i]);
                ClothAPI.GetClothIdFromGenId(tag, (id) =>
                {
                    if (id == null || !isOpen)
                    {
                        return;
                    }

                    GameObject newObj = Instantiate(prefab, parent);
                    GenericTile tile = newObj.GetComponent<GenericTile>();

                    // The icon request goes out after the tile exists, so a tile shows without an
                    // image until its texture arrives; a null texture leaves it blank.
                    AssetFetcher.FetchGeneratedClothIcon(User.Current.email, tag, (tex) =>
                    {
                        if (tex != null)
                        {
                            textures.Add(tex);
                            if (tile != null)
                            {
                                tile.GetImage(0).sprite = tex.ToSprite();
                            }
                        }
                    });

                    tile.GetButton(0).onClick.AddListener(() =>
                    {
                        OnTileClick?.Invoke(id, tag);
                    });

                });
            }
        }
    }
}
