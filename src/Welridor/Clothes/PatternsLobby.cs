/*
 * Lists every available pattern as a selectable tile for ClothCreatorScreen, led by a blank tile
 * that sets the pattern "black" rather than an empty id. Opening asks AssetLookup for the ids,
 * then starts a coroutine that spawns one tile per frame and fetches each pattern image in the
 * background. instantiatedTiles keeps the blank tile at index 0 and pattern i at index i + 1, so a
 * tile's selection index matches its list position. Clicking a tile clears every highlight,
 * enables that tile's image 1 and hands the pattern id to the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Welridor.Clothes
{
    public class PatternsLobby : Window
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
            // Stops a population left from an earlier open before a new one can start.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            AssetLookup.GetAllPatternIds((string[] patterns) =>
            {
                if (patterns == null)
                {
                    return;
                }

                coroutine = StartCoroutine(Populate(patterns));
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

        private IEnumerator Populate(string[] patterns)
        {
            instantiatedTiles = new List<GenericTile>();
            GenericTile blankTile = Instantiate(blankButton, tileParent).GetComponent<GenericTile>();
            blankTile.GetButton(0).onClick.AddListener(() =>
            {
                OnDeselectTiles();
                OnSelectBlankTile();
            });
            instantiatedTiles.Add(blankTile);
            // Sends "black" to the screen on open; the highlight it enables is cleared by
            // OnDeselectTiles once every tile exists.
            OnSelectBlankTile();

            for (var i = 0; i < patterns.Length; i++)
            {
                string pattern = patterns[i];
                GameObject instance = Instantiate(tilePrefab, tileParent);
                GenericTile tile = instance.GetComponent<GenericTile>();
                instantiatedTiles.Add(tile);
                // Hides the highlight on each new tile as soon as it is spawned, so none shows
                // while population is still running.
                tile.GetImage(1).enabled = false;

                // Captured per iteration because the loop variable is shared; the +1 skips the
                // blank tile, e.g. patterns[2] selects instantiatedTiles[3].
                int tempIndex = i + 1;
                tile.GetButton(0).onClick.AddListener(() =>
                {
                    OnSelectTile(pattern, tempIndex);
                });

                AssetFetcher.FetchPattern(pattern, (tex) =>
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

                // Spawns one tile per frame rather than all tiles in a single frame.
                yield return null;
            }

            OnDeselectTiles();
        }

        private void OnSelectTile(string pattern, int index)
        {
            OnDeselectTiles();
            instantiatedTiles[index].GetImage(1).enabled = true;
            screen.SetPattern(pattern);
        }

        private void OnDeselectTiles()
        {
            foreach (GenericTile tile in instantiatedTiles)
            {
                if (tile != null)
                {
                    tile.GetImage(1).enabled = false;
                }
            }
        }

        /// <summary>
        /// The pattern is set only when the blank tile still exists; if it has been destroyed, the
        /// screen keeps its current pattern.
        /// </summary>
        private void OnSelectBlankTile()
        {
            if (instantiatedTiles[0] != null)
            {
                instantiatedTiles[0].GetImage(1).enabled = true;
                screen.SetPattern("black");
            }
        }
    }


}
