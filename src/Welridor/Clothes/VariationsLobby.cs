/*
 * Offers the sleeve, neck and length variations of the screen's current cloth as three rows of
 * tiles, each under its own parent transform. Opening reads the three id arrays from
 * VariationUtility, builds each row and then clears all highlights. Clicking a tile passes its id
 * to the matching ClothCreatorScreen setter, highlights it alone within its row and raises
 * OnClicked. When the cloth has no variations at all, the screen is told to open the next lobby.
 * Closing destroys every tile and empties the row lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Welridor.Clothes
{
    public class VariationsLobby : Window
    {
        public ClothCreatorScreen screen;
        public GameObject tilePrefab;
        public Transform sleevesParent;
        public Transform neckParent;
        public Transform lengthParent;

        /// <summary>
        /// Static, so subscribers hear clicks from every instance, and they get only the id, not
        /// which row it came from.
        /// </summary>
        public static event Action<string> OnClicked;

        /// <summary>
        /// Refilled on each open; the tile listeners index into the same arrays by tile position.
        /// </summary>
        private string[] sleeves;
        private string[] necks;
        private string[] lengths;

        /// <summary>
        /// These lists are cleared on close with the tiles they hold, so an index is a tile's place
        /// in its row.
        /// </summary>
        private List<GenericTile> sleeveTiles = new List<GenericTile>();
        private List<GenericTile> lengthTiles = new List<GenericTile>();
        private List<GenericTile> neckTiles = new List<GenericTile>();

        /// <summary>
        /// Matches the ClothCreatorScreen setters passed in by OnWindowOpen, so one builder serves
        /// all three rows.
        /// </summary>
        private delegate void SetVariationMethod(string id);

        public override void OnWindowOpen()
        {
            string id = screen.Id;
            sleeves = VariationUtility.GetSleeves(id);
            necks = VariationUtility.GetNecks(id);
            lengths = VariationUtility.GetLength(id);
            // For example, 2 sleeves, 0 necks and 3 lengths give 5 and the lobby stays open; only
            // 0 across all three skips ahead.
            int numItems = sleeves.Length + necks.Length + lengths.Length;

            if (numItems == 0)
            {
                // Execution continues after this call, but with three empty arrays each builder
                // below returns at once and no tiles are spawned.
                screen.OpenNextLobby();
            }

            InstantiateTiles(sleeves, sleevesParent, screen.SetSleves, VariationTypes.Sleeve);
            InstantiateTiles(necks, neckParent, screen.SetNeck, VariationTypes.Neck);
            InstantiateTiles(lengths, lengthParent, screen.SetLength, VariationTypes.Length);
            DeselectAll();
        }

        public override void OnWindowClose()
        {
            foreach (Transform child in lengthParent)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in neckParent)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in sleevesParent)
            {
                Destroy(child.gameObject);
            }
            // Cleared together with the destroyed tiles, so indices restart at 0 on the next open.
            sleeveTiles.Clear();
            neckTiles.Clear();
            lengthTiles.Clear();
        }

        /// <summary>
        /// The row list a tile joins is picked by comparing parent with the three known parents,
        /// while type separately picks which list a click highlights.
        /// </summary>
        private void InstantiateTiles(string[] ids, Transform parent, SetVariationMethod method, VariationTypes type)
        {
            if (ids == null || ids.Length == 0)
            {
                return;
            }

            for (int i = 0; i < ids.Length; i++)
            {
                GameObject instance = Instantiate(tilePrefab, parent);
                var tile = instance.GetComponent<GenericTile>();
                if (parent == sleevesParent)
                {
                    sleeveTiles.Add(instance.GetComponent<GenericTile>());
                }
                if (parent == neckParent)
                {
                    neckTiles.Add(instance.GetComponent<GenericTile>());
                }
                if (parent == lengthParent)
                {
                    lengthTiles.Add(instance.GetComponent<GenericTile>());
                }
                // Copied because the for variable is shared across iterations; without the copy
                // every listener would read ids.Length.
                var tempIndex = i;
                tile.GetButton(0).onClick.AddListener(() =>
                {
                    // Sets the variation on the screen first, then highlights its tile and notifies
                    // listeners with the same id.
                    string id = ids[tempIndex];
                    method(id);
                    OnSelectTile(tempIndex, type);
                    OnClicked?.Invoke(id);
                });

                // Icons are loaded by id from Resources, e.g. id "x" looks for "Variation
                // Icons/x"; a missing sprite leaves the prefab's image unchanged.
                Sprite sprite = Resources.Load<Sprite>("Variation Icons/" + ids[i]);
                if (sprite != null && tile != null)
                {
                    tile.GetImage(0).sprite = sprite;
                }

            }
        }

        /// <summary>
        /// Relies on index being the tile's position in its row list, which holds because tiles are
        /// appended in ids order.
        /// </summary>
        private void OnSelectTile(int index, VariationTypes type)
        {
            OnDeselectTiles(type);

            switch (type)
            {
                case VariationTypes.Length:
                    lengthTiles[index].GetImage(1).enabled = true;
                    break;
                case VariationTypes.Neck:
                    neckTiles[index].GetImage(1).enabled = true;
                    break;
                case VariationTypes.Sleeve:
                    sleeveTiles[index].GetImage(1).enabled = true;
                    break;
            }
        }

        private void OnDeselectTiles(VariationTypes type)
        {
            switch (type)
            {
                case VariationTypes.Length:
                    foreach (GenericTile tile in lengthTiles)
                    {
                        if (tile != null)
                        {
                            tile.GetImage(1).enabled = false;
                        }
                    }
                    break;

                case VariationTypes.Neck:
                    foreach (GenericTile tile in neckTiles)
                    {
                        if (tile != null)
                        {
                            tile.GetImage(1).enabled = false;
                        }
                    }
                    break;

                case VariationTypes.Sleeve:
                    foreach (GenericTile tile in sleeveTiles)
                    {
                        if (tile != null)
                        {
                            tile.GetImage(1).enabled = false;
                        }
                    }
                    break;
            }
        }
        private void DeselectAll()
        {
            foreach (GenericTile tile in lengthTiles)
            {
                if (tile != null)
                {
                    tile.GetImage(1).enabled = false;
                }
            }
            foreach (GenericTile tile in neckTiles)
            {
                if (tile != null)
                {
                    tile.GetImage(1).enabled = false;
                }
            }
            foreach (GenericTile tile in sleeveTiles)
            {
                if (tile != null)
                {
                    tile.GetImage(1).enabled = false;
                }
            }
        }

        /// <summary>
        /// Marks a selection through each child's second child rather than the GenericTile images:
        /// the child matching button is activated and all its siblings are deactivated. Every child
        /// of parent needs at least two children.
        /// </summary>
        public void SetSelectedToggle(GameObject button, Transform parent)
        {
            foreach (Transform child in parent)
            {
                if (child == button.transform)
                {
                    child.GetChild(1).gameObject.SetActive(true);
                }
                else
                {
                    child.GetChild(1).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Advances to the next lobby without requiring any variation to be chosen.
        /// </summary>
        public void OnNext()
        {
            screen.OpenNextLobby();
        }
    }
}
