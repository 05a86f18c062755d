/*
 * Builds item tiles for a window component. CreateTiles starts a coroutine that adds one tile per
 * owned id, then one per unowned id, waiting frameDelay frames between tiles. Each tile's button
 * invokes onTileClicked with its id and owned flag, and its icon is fetched under the item
 * category. Deinit destroys the tiles and the fetched textures; Refresh also stops the running
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Welridor
{
    public class PopulatorBase : MonoBehaviour
    {
        public StringBoolUnityEvent onTileClicked;
        public GameObject prefab;
        public Transform content;

        /// <summary>
        /// Category name sent with every icon fetch.
        /// </summary>
        public string item;

        private Coroutine coroutine;
        private List<GenericTile> instantiatedTiles;

        public int frameDelay = 1;
        private List<Texture2D> textures = new List<Texture2D>();

       public void Deinit()
        {
            foreach (Transform child in content.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Texture2D t in textures)
            {
                Destroy(t);
            }
        }

        public void Init()
        {
            if (!gameObject.activeInHierarchy)
                return;

            if (coroutine != null)
                StopCoroutine(coroutine);
        }

        public void Refresh()
        {
            Deinit();
            Init();
        }

        public void CreateTiles(string[] ownedIds, string[] notOwnedIds)
        {
            // Starting again while a build is running replaces the stored handle, so Init can stop
            // only the newest build.
            coroutine = StartCoroutine(CreateTilesCo(ownedIds, notOwnedIds));
        }
        private IEnumerator CreateTilesCo(string[] owned, string[] notOwned)
        {
            instantiatedTiles = new List<GenericTile>();


            for (int i = 0; i < owned.Length; i++)
            {
                var instance = Instantiate(prefab, content);
                instantiatedTiles.Add(instance.GetComponent<GenericTile>());
                InstantiateTile(instance, owned[i], true, i + 1);
                

                for (int j = 0; j < frameDelay; j++)
                {
                    yield return null;
                }

                // Hides the selection image on every tile after each new tile is added, so a fresh
                // tile never starts out selected.
                OnDeselectTiles();
            }

            for (int i = 0; i < notOwned.Length; i++)
            {
                var instance = Instantiate(prefab, content);
                instantiatedTiles.Add(instance.GetComponent<GenericTile>());
                InstantiateTile(instance, notOwned[i], false, i + 1);
               

                for (int j = 0; j < frameDelay; j++)
                {
                    yield return null;
                }

                OnDeselectTiles();
            }
        }

        /// <summary>
        /// Returns quietly if the object or its GenericTile is missing. The click closure captures
        /// id and isOwned, so each tile reports its own values.
        /// </summary>
        void InstantiateTile(GameObject go, string id, bool isOwned, int index)
        {
            if (go == null)
                return;

            var tile = go.GetComponent<GenericTile>();

            if (tile == null)
                return;

            tile.GetButton(0).onClick.AddListener(() =>
            {
                onTileClicked.Invoke(id, isOwned);
            });

            AssetFetcher.FetchItemIcon(item, id, (tex) =>
            {
                // A failed fetch leaves the prefab's default sprite. A tile destroyed before its
                // icon arrives fails Unity's null check and is skipped, but the texture stays
                // listed for Deinit.
                if (tex != null)
                {
                    textures.Add(tex);
                    if (tile != null)
                        tile.SetSprite(tex.ToSprite(), 0);
                }
            });
        }

        public void OnSelectTile(int index)
        {
            OnDeselectTiles();
            // Indexes count owned tiles first: with three owned ids, index 3 is the first unowned
            // tile.
            instantiatedTiles[index].GetImage(1).enabled = true;
        }

        void OnDeselectTiles()
        {
            foreach (var t in instantiatedTiles)
            {
                if (t != null)
                    t.GetImage(1).enabled = false;
            }
        }
    }
}
