/*
 * Runs the hair shop. On open it closes the customise window, looks up every hair id, keeps those
 * starting with the user's "female" or "male" prefix, and builds one tile per id across frames,
 * loading each icon asynchronously. Clicking a tile opens the customise window and raises
 * OnTryHairStyle with the id and the current colour. The cancel and purchase buttons then raise
 * OnCancel or OnTryPurchase. The colour wheel and darkness slider together make the colour, and
 * any change to either raises OnTryHairColor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Welridor
{

    public class HairShopPopulator : Window
    {
        public static event Action<string, Color> OnTryHairStyle;
        public static event Action<Color> OnTryHairColor;
        public static event Action OnCancel;
        public static event Action<string, Color> OnTryPurchase;

        public GameObject prefab;
        public Transform content;
        public Window cusomizeWindow;
        public Clothes.ColorWheelUI colorWheel;
        public Slider darknessSlider;
        public Button purchaseButton;
        public Button cancelButton;
        public Button GreyButton;

        /// <summary>
        /// Handle of the running Populate coroutine, kept so Init can stop it before a new build
        /// starts.
        /// </summary>
        private Coroutine coroutine;
        private List<GenericTile> instantiatedTiles;
        private bool isGreySelected;

        public int frameDelay = 1;
        /// <summary>
        /// Icon textures downloaded for the tiles. Destroying the tile objects leaves these
        /// textures alive, so Deinit destroys them separately.
        /// </summary>
        private List<Texture2D> textures = new List<Texture2D>();

        /// <summary>
        /// Destroys tiles and the downloaded icon textures, and empties the texture list.
        /// </summary>
        private void Deinit()
        {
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

        void Start()
        {
            // Both controls go through SetColor, which rebuilds the colour from the wheel and the
            // slider and clears the grey choice.
            colorWheel.OnChanged.AddListener(color =>
            {
                SetColor();
            });

            darknessSlider.onValueChanged.AddListener(x =>
            {
                SetColor();
            });
        }

        void WhenSetGray()
        {
            darknessSlider.gameObject.SetActive(false);
        }

        void WhenSetRandomColor()
        {
            darknessSlider.interactable = true;
            darknessSlider.GetComponentInParent<Transform>().gameObject.SetActive(true);
            darknessSlider.gameObject.SetActive(true);


        }

        public override void OnWindowOpen()
        {
            cusomizeWindow.CloseWindow();

            // The coroutine starts when the id lookup answers; an answer after the window closed is
            // dropped, and a later answer replaces the tiles of an earlier one.
            AssetLookup.GetAllHairIds((result) =>
            {
                if (!isOpen) return;
                Refresh();
                coroutine = StartCoroutine(Populate(result));
            });
        }

        /// <summary>
        /// Choosing grey hides the darkness slider. The next wheel or slider change shows it again
        /// and clears isGreySelected.
        /// </summary>
        public void SetWhite()
        {
            WhenSetGray();
            isGreySelected = true;
        }

        public override void OnWindowClose()
        {
            Deinit();
        }

        IEnumerator Populate(List<ItemLookupResult> result)
        {
            instantiatedTiles = new List<GenericTile>();

            if (result == null)
                yield break;

            // The filter is a case-sensitive prefix match: for a female user, ids "female_01" and
            // "male_01" leave only "female_01".
            var filter = User.Current.isFemale ? "female" : "male";
            var ids = result.Select(x => x.id).Where(x => x.StartsWith(filter)).ToList();


            for (int index = 0; index < ids.Count; index++)
            {
                var go = Instantiate(prefab, content);
                var tile = go.GetComponent<GenericTile>();
                instantiatedTiles.Add(tile);
                // Copied so each click handler keeps its own index instead of the loop's final
                // value.
                int tempIndex = index;

                tile.GetButton(0).onClick.AddListener(() =>
                {
                    cusomizeWindow.OpenWindow();
        
                    OnTryHairStyle?.Invoke(ids[tempIndex], GetColor());


                    cancelButton.onClick.AddListener(() =>
                    {
                        cusomizeWindow.CloseWindow();
                        OnCancel?.Invoke();
                    });

                    purchaseButton.onClick.AddListener(() =>
                    {
                        cusomizeWindow.CloseWindow();
                        OnTryPurchase?.Invoke(ids[tempIndex], GetColor());
                    });
                });

                // The tile may be destroyed before its icon arrives; Unity's null check on a
                // destroyed component skips it. The texture is still added to the list so Deinit
                // frees it.
                AssetFetcher.FetchItemIcon("hair", ids[index], (tex) =>
                {
                    if (tex != null)
                    {
                        textures.Add(tex);
                        if (tile != null)
                            tile.SetSprite(tex.ToSprite(), 0);
                    }
                });

                // Waits frameDelay frames after each tile, which spreads a long list over several
                // frames. With frameDelay 0, all tiles are made in one frame.
                for (int i = 0; i < frameDelay; i++)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Darkens the wheel colour by the slider value through SetColorDarkness. Picking a wheel
        /// colour and moving the slider both end up here.
        /// </summary>
        Color GetColor()
        {
            return colorWheel.Col.SetColorDarkness(darknessSlider.value);
        }

        void SetColor()
        {
            OnTryHairColor?.Invoke(GetColor());
            WhenSetRandomColor();
            isGreySelected = false;
        }

        /// <summary>
        /// Image 1 of a tile is its selection marker; every other tile's marker is hidden first, so
        /// only one shows at a time.
        /// </summary>
        void OnSelectTile(int index)
        {
            OnDeselectTiles();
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
