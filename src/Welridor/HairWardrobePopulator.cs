/*
 * Lists the user's owned hairs. On open, a coroutine adds an optional add button, then a
 * default-hair tile tinted with the user's hair colour, then one tile per Closet.Hairs entry,
 * waiting frameDelay frames between them. Every click plays a click sound, then raises
 * onAddButtonClick, onDefaultHairTileClick with the user's colour, or OnTileClick with the Closet
 * entry. Icons load asynchronously and are tinted with their entry's colour. Closing the window
 * destroys the tiles and icon textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welridor
{

    public class HairWardrobePopulator : Window
    {
        public static event Action<HairEntry> OnTileClick;
        public static event Action<Color> onDefaultHairTileClick;

        public GameObject addButton;
        public UnityEvent onAddButtonClick;

        /// <summary>
        /// Picked from the user's gender each time Populate runs.
        /// </summary>
        GameObject defaultHairPrefab;
        public GameObject maleDefaultHair;
        public GameObject femaleDefaultHair;

        public GameObject prefab;
        public Transform content;

        /// <summary>
        /// Handle of the running Populate coroutine, which Init stops.
        /// </summary>
        protected Coroutine coroutine;
        private List<GenericTile> instantiatedTiles;

        public int frameDelay = 1;
        private List<Texture2D> textures = new List<Texture2D>();


        /// <summary>
        /// Destroys tiles and icon textures, and empties the texture list.
        /// </summary>
        private void Deinit()
        {
            if (content.transform == null)
                return;
            

            foreach (Transform child in content.transform)
            {
                if (child.gameObject != null)
                    Destroy(child.gameObject);
            }

            if (textures == null)
                return;
            foreach (Texture2D t in textures)
            {
                Destroy(t);
            }
            textures.Clear();
        }

        private void Init()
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

        public override void OnWindowOpen()
        {
            // Each open starts a new build. Tiles from an earlier open are cleared by
            // OnWindowClose, not here.
            coroutine = StartCoroutine(Populate());
        }

        public override void OnWindowClose()
        {
            Deinit();
        }

        IEnumerator Populate()
        {
            instantiatedTiles = new List<GenericTile>();

            // The add button is never put in instantiatedTiles. So selection index 0 is the
            // default hair, and index k+1 is Closet.Hairs[k].
            if (addButton != null)
            {
                GameObject go = Instantiate(addButton, content);
                var button = go.GetComponent<Button>();

                button.onClick.AddListener(() =>
                {
                    AudioManager.Instance.PlaySfx(SfxType.ClickButton);
                    onAddButtonClick.Invoke();
                });
            }

            defaultHairPrefab = User.Current.isFemale ? femaleDefaultHair : maleDefaultHair;
            GameObject defaultHair = Instantiate(defaultHairPrefab, content);
            var defaultTile = defaultHair.GetComponent<GenericTile>();
            instantiatedTiles.Add(defaultTile);
            defaultTile.GetImage(0).color = User.Current.hairColor;

            defaultTile.GetButton(0).onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySfx(SfxType.ClickButton);
                onDefaultHairTileClick?.Invoke(User.Current.hairColor);

            });

            
         for (int index = 0; index < Closet.Hairs.Count; index++)
            {
                var instance = Instantiate(prefab, content);
                var tile = instance.GetComponent<GenericTile>();
                instantiatedTiles.Add(tile);
                // Closet.Hairs is read by this index when the tile is clicked and again when its
                // icon arrives, not when the tile is built.
                int tempIndex = index;
                
                
                tile.GetButton(0).onClick.AddListener(() =>
                {
                    AudioManager.Instance.PlaySfx(SfxType.ClickButton);
                    OnTileClick.Invoke(Closet.Hairs[tempIndex]);
                });

                AssetFetcher.FetchItemIcon("hair", Closet.Hairs[tempIndex].id, (tex) =>
                {
                    // A tile closed before its icon arrives is skipped and the icon freed.
                    if (tile == null)
                    {
                        if (tex != null)
                            Destroy(tex);
                        return;
                    }
                    if (tex != null)
                    {
                        textures.Add(tex);
                        if (tile != null)
                            tile.SetSprite(tex.ToSprite(), 0);
                           
                    }
                    (tile.GetImage(0)).color = Closet.Hairs[tempIndex].color.ToColor();
                });

                for (int i = 0; i < frameDelay; i++)
                {
                    yield return null;
                }

               
                // Runs after every hair tile and hides the selection markers on all tiles made so
                // far.
                OnDeselectTiles();
            }
        }

        void OnSelectTile(int index)
        {
            OnDeselectTiles();
            instantiatedTiles[index].GetImage(1).enabled = true;
        }

        /// <summary>
        /// Tiles with two or more images get image 1 hidden. The loop stops at the first live tile
        /// with at most one image, and tiles after it are left as they are.
        /// </summary>
        void OnDeselectTiles()
        {
            foreach (var t in instantiatedTiles)
            {
                if (t != null)
                {
                    if (t.images.Length <= 1)
                    {
                        return;
                    }
                    else
                    {
                        t.GetImage(1).enabled = false;
                    }
                    
                }
                    
            }
        }
    }
}
