/*
 * Opens a window listing every cloth id that begins with a given prefix for the current user's
 * gender, one tile per id, and fetches each tile's icon separately. A tile click raises the static
 * OnTileClick with its id and closes the window. Closing destroys all tiles and the icons
 * collected in textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Welridor
{
    public class ClothPopulator : Window
    {
        public GameObject prefab;
        public Transform parent;

        public static event Action<string> OnTileClick;

        List<Texture2D> textures = new List<Texture2D>();

        public void PopulateFromPartialClothId(string partialClothId)
        {
            OpenWindow();

            var localIcons = LocalPaths.StandardIconDir.GetFilesInDirectory();
            var allLocalIcons = localIcons.Select(x => x.GetFileNameFromPath().Split('.')[0]);

            AssetLookup.GetAllClothIds(User.Current.isFemale, allIds =>
            {
                // A null or empty id list shows an error dialog and leaves the window open with no
                // tiles.
                if (allIds == null || allIds.Length == 0)
                {
                    DialogBox.Instance.Show("Could not load clothes!", () => { });
                    return;
                }

                // Prefix match: with the prefix "top", "top_01" is kept and "shirt_top" is not.
                var filteredIds = allIds.Where(x => x.StartsWith(partialClothId)).ToList();

                
                foreach (var id in filteredIds)
                {
                    var tile = Instantiate(prefab, parent).GetComponent<GenericTile>();
                    // Each listener captures its own id, because the foreach variable is fresh on
                    // each iteration.
                    tile.GetButton(0).onClick.AddListener(()=>{
                        OnTileClick?.Invoke(id);
                        Debug.Log(id);
                        CloseWindow();
                    });
                    // An icon that fails to load leaves the tile with the prefab's sprite; one that
                    // arrives after the window closed is freed at once.
                    AssetFetcher.FetchClothIcon(id, tex =>
                    {
                        if (tex != null && tile == null)
                        {
                            Destroy(tex);
                        }
                        else if (tex != null)
                        {
                            textures.Add(tex);
                            tile.SetSprite(tex.ToSprite());
                        }
                        else
                        {
                            Debug.Log("Could not load sprite, show a placeholder maybe?");
                        }
                    });
                    
                }
            });
        }

        /// <summary>
        /// Tiles and fetched icons are freed together, so the next opening starts empty.
        /// </summary>
        public override void OnWindowClose()
        {
            foreach (Transform t in parent)
            {
                Destroy(t.gameObject);
            }

            foreach (var t in textures)
            {
                Destroy(t);
            }
            textures.Clear();
        }
    }
}
