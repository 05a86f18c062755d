/*
 * Lists every available graphic as a selectable tile for ClothCreatorScreen, led by a blank tile
 * that clears the graphic. Opening asks AssetLookup for the ids, then starts a coroutine that
 * spawns the tiles and fetches each image in the background. Selecting a tile turns on only its
 * image 1 and passes its id to the screen. instantiatedTiles holds the blank tile at index 0 and
 * graphic i at index i + 1, and the selection code depends on that layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Welridor.Clothes
{
    public class GraphicsLobby : Window
    {
        public ClothCreatorScreen screen;

        [SerializeField] private Transform tileParent;
        [SerializeField] private GameObject blankButton;
        [SerializeField] private GameObject tilePrefab;

        private Coroutine coroutine;
        private List<GenericTile> instantiatedTiles;
        private List<Texture2D> textures = new List<Texture2D>();

        public override void OnWindowOpen()
        {
            // Stops a population still running from an earlier open, so two coroutines don't add
            // tiles to the same parent at once.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            AssetLookup.GetAllGraphicIds((string[] graphics) =>
            {
                if (graphics == null)
                {
                    return;
                }

                coroutine = StartCoroutine(Populate(graphics));
            });
        }

        public override void OnWindowClose()
        {
            foreach (Transform child in tileParent)
            {
                Destroy(child.gameObject);
            }

            foreach (var tex in textures)
            {
                Destroy(tex);
            }
        }

        private IEnumerator Populate(string[] graphics)
        {
            instantiatedTiles = new List<GenericTile>();
            GenericTile blankTile = Instantiate(blankButton, tileParent).GetComponent<GenericTile>();
            blankTile.GetButton(0).onClick.AddListener(() =>
            {
                DeselectTiles();
                OnSelectBlankTile();
            });
            instantiatedTiles.Add(blankTile);
            // Sets the screen's graphic to empty from the start; the highlight it turns on is
            // cleared again by DeselectTiles after the loop.
            OnSelectBlankTile();
            
            for (var i = 0; i < graphics.Length; i++)
            {
                string graphic = graphics[i];
                GameObject instance = Instantiate(tilePrefab, tileParent);
                GenericTile tile = instance.GetComponent<GenericTile>();
                instantiatedTiles.Add(tile);

                // Offset by one because the blank tile sits at index 0, so graphics[0] maps to
                // instantiatedTiles[1]; it is copied into a local so each listener keeps its own
                // value.
                int tempIndex = i + 1;
                tile.GetButton(0).onClick.AddListener(() =>
                {
                    OnSelectTile(graphic, tempIndex);
                });

                AssetFetcher.FetchGraphic(graphic, (tex) =>
                {
                    if (tex != null)
                    {
                        textures.Add(tex);
                        if (tile != null)
                        {
                            tile.SetSprite(tex.ToSprite(), 0);
                        }
                    }
                });

                // Yields once per tile, so instantiation is spread over frames instead of all
                // happening in one.
                yield return null;
            }

            DeselectTiles();
        }

        private void OnSelectTile(string graphic, int index)
        {
            DeselectTiles();
            instantiatedTiles[index].GetImage(1).enabled = true;
            screen.SetGraphic(graphic);
        }

        private void DeselectTiles()
        {
            foreach (GenericTile tile in instantiatedTiles)
            {
                if(tile != null)
                {
                    tile.GetImage(1).enabled = false;
                }
            }
        }

        private void OnSelectBlankTile()
        {
            if (instantiatedTiles[0] != null)
            {
                instantiatedTiles[0].GetImage(1).enabled = true;
            }

            screen.SetGraphic(string.Empty);
        }
    }
}
