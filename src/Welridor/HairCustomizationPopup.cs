/*
 * Lets the user pick a hair style and colour and enter a username and height. On wake it shows
 * only the avatar that matches the user's gender and dresses it in defaults; Dresser resolves to
 * that avatar on each access. Hair tiles are built one per frame, free styles first, then the
 * remaining looked-up styles that match the gender. The two sliders recolour the hair live, and
 * OnDone stores the typed name and height on the current user.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Welridor.Avatar;

namespace Welridor
{
    public class HairCustomizationPopup : MonoBehaviour
    {
        [SerializeField] InputField usernameInput;
        [SerializeField] InputField heightInput;
        [SerializeField] Slider colorSlider;
        [SerializeField] Slider darknessSlider;
        [SerializeField] AvatarDresser femaleDresser;
        [SerializeField] AvatarDresser maleDresser;

        AvatarDresser Dresser
        {
            get
            {
                if (User.Current.isFemale)
                {
                    return femaleDresser;
                }
                return maleDresser;
            }
        }

        [SerializeField] GameObject prefab;
        [SerializeField] Transform content;
        public bool testMode;

        void Awake()
        {
            // Test mode overwrites the current user's email and gender before anything reads them.
            if (testMode)
            {
                User.Current.email = "test.user@mail.example";
                User.Current.isFemale = true;
            }

            if (User.Current.isFemale)
            {
                maleDresser.gameObject.SetActive(false);
            }
            else
            {
                femaleDresser.gameObject.SetActive(false);
            }

            Dresser.WearDefaults();
        }

        void Start()
        {
            // Listeners are added before the starting values are set, so setting a value that
            // differs from the slider's current one recolours the hair at once.
            colorSlider.onValueChanged.AddListener(value => ShowHairColor());
            darknessSlider.onValueChanged.AddListener(value => ShowHairColor());
            colorSlider.value = 0.33f;
            darknessSlider.value = 0.75f;

            AssetLookup.GetAllHairIds(result =>
            {
                if (result != null)
                    StartCoroutine(Populator(result));
            });
        }

        IEnumerator Populator(List<ItemLookupResult> result)
        {
            // Ids are matched by prefix; "female_1" does not start with "male", so the two sets
            // stay apart.
            var filter = User.Current.isFemale ? "female" : "male";

            var freeHairIds = FreeAssetUtility.GetHairs().Where(x => x.StartsWith(filter));

            // Free styles are removed here because the first loop already made their tiles.
            var ids = result.Select(x => x.id).Where(x => x.StartsWith(filter)).Where(x => !freeHairIds.Contains(x)).ToList();

            foreach (var id in freeHairIds)
            {
                var tile = Instantiate(prefab, content).GetComponent<GenericTile>();
                tile.name = id;
                // Free tiles hide their first child object, which paid tiles keep shown.
                tile.GetGameObject(0).SetActive(false);
                AssetFetcher.FetchHairIcon(id, tex =>
                {
                    tile.GetImage(0).sprite = tex.ToSprite();
                });

                yield return null;
            }

            foreach (var id in ids)
            {
                var tile = Instantiate(prefab, content).GetComponent<GenericTile>();
                tile.name = id;
                AssetFetcher.FetchHairIcon(id, tex =>
                {
                    tile.GetImage(0).sprite = tex.ToSprite();
                });

                yield return null;
            }
        }

        public void OnDone()
        {
            User.Current.username = usernameInput.text;

            // A height that is not a whole number leaves the stored height unchanged.
            if (int.TryParse(heightInput.text, out var result))
            {
                User.Current.height = result;
            }
        }

        void ShowHairColor()
        {
            Dresser.SetColor(GetHairColor(), AvatarClothType.Hair);
        }

        Color GetHairColor()
        {
            var color = Utilities.ColorFromFloat(colorSlider.value);
            return Utilities.SetColorDarkness(color, darknessSlider.value);
        }
    }
}
