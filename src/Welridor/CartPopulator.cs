/*
 * Fills a window with one tile per entry in Closet.Cart and loads each tile's generated icon for
 * the current user. Opening the window populates it, and closing it clears the tiles and icons. A
 * cart update or a newly created cloth rebuilds the list only while the window is open. Population
 * runs as a coroutine that adds one tile per frame, and a new run stops any run still going, so
 * two runs never fill the same parent. Clicking a tile raises the static OnTileClick with that
 * cart entry.
 */
using Welridor.Clothes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Welridor
{
    public class CartPopulator : Window
    {
        public GameObject prefab;
        public Transform parent;
    
        /// <summary>
        /// Icons fetched for the tiles; they are owned here and destroyed in Clear.
        /// </summary>
        List<Texture2D> textures = new List<Texture2D>();

        public static event Action<CartEntry> OnTileClick;

        /// <summary>
        /// The running population coroutine, kept so a new Populate can stop it first.
        /// </summary>
        Coroutine coroutine;

        void Start(){
            // These static subscriptions hold this instance until logout or its destruction removes
            // them.
            ClothCreatorScreen.OnCreate += ClothCreatorScreen_OnCreate;
            ProfileScreen.OnLogout += ()=>{
                ClothCreatorScreen.OnCreate -= ClothCreatorScreen_OnCreate;
                Closet.OnCartUpdate -= Closet_OnCartUpdate;
            };
            Closet.OnCartUpdate += Closet_OnCartUpdate;
            Closet.OnCartUpdate += () => {
                if (isOpen) Refresh();
            };
        }

        void OnDestroy(){
            ClothCreatorScreen.OnCreate -= ClothCreatorScreen_OnCreate;
            Closet.OnCartUpdate -= Closet_OnCartUpdate;
        }

        void Closet_OnCartUpdate(){
            if (isOpen) Refresh();
        }

        void ClothCreatorScreen_OnCreate(ClothCreationResult result, ClothCreationParams creationParams){
            if (isOpen) Refresh();
        }

        /// <summary>
        /// Clear must come first, because Populate only adds tiles; without it a refresh would
        /// duplicate every entry.
        /// </summary>
        void Refresh()
        {
            Clear();
            Populate();
        }

        public override void OnWindowOpen()
        {
            Populate();
        }

        public override void OnWindowClose()
        {
            Clear();
        }

        void Clear()
        {
            // Tiles and fetched textures are destroyed together, and the textures list emptied.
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

        void Populate()
        {
            // Unity cannot start a coroutine on an inactive object, so an inactive window skips
            // population and fills on its next open.
            if (!gameObject.activeInHierarchy) return;

			if(coroutine != null)
			{
				StopCoroutine(coroutine);
			}
            coroutine = StartCoroutine(PopulateCo());
        }
        IEnumerator PopulateCo()
        {
            foreach(var entry in Closet.Cart)
            {
                var instance = Instantiate(prefab, parent);
                AssetFetcher.FetchGeneratedClothIcon(User.Current.email, entry.genId , tex =>
                {
                        // A tile destroyed before its icon arrives compares equal to null and is
                        // skipped, and its icon freed.
                        if (tex != null && instance == null) Destroy(tex);
                        // A failed fetch leaves the tile with the prefab's sprite and no click
                        // listener.
                        if (tex == null || instance == null) return; 
                        var tile = instance.GetComponent<GenericTile>();
                        var clothId  = entry.clothId;
                        if (tex != null)
                        {
                            textures.Add(tex);
                            if (tile != null)
                            {
                                tile.SetSprite(tex.ToSprite());
                            }
                        }

                        // The window is closed before OnTileClick is raised, and the captured
                        // entry is passed as it is.
                        tile.GetButton(0).onClick.AddListener(() =>
                        {
                            CloseWindow();
                            OnTileClick.Invoke(entry);
                        });

                });
                // Yielding after each tile spreads instantiation over frames, one entry per frame.
                yield return null;
            }
        }
    }
}
