/*
 * Handles hair changes from the wardrobe and the hair shop through static populator events
 * attached in Init and removed in Deinit. Wardrobe tiles, shop tries and cancels restoring a
 * fetched style all go through FetchAndApplyHair. It loads the style's bundle, wears and colors
 * it, and records the id and color as last worn. The memento fields hold what was worn before the
 * first shop try, so a cancel can put it back. A purchase clears them and asks for confirmation
 * before adding the style to the closet and the server.
 */
using Welridor.Avatar;
using Welridor.Currency;
using UnityEngine;


namespace Welridor
{

    public class HairManager
    {
        /// <summary>
        /// Empty and clear until a style has been tried, and again once the tries end in a cancel
        /// or a purchase answer; a cancel with nothing tried restores nothing.
        /// </summary>
        string hairIdMemento = string.Empty;
        /// <summary>
        /// Paired with hairIdMemento and read only when that id is non-empty.
        /// </summary>
        Color hairColorMemento = Color.clear;

        #region Subscription

        public void Deinit()
        {
            HairWardrobePopulator.onDefaultHairTileClick -= HairWardrobePopulator_onDefaultHairTileClick;
            HairWardrobePopulator.OnTileClick -= HairWardrobePopulator_OnTileClick;
            HairShopPopulator.OnTryHairStyle -= HairShopPopulator_OnTryHairStyle;
            HairShopPopulator.OnTryHairColor -= HairShopPopulator_OnTryHairColor;
            HairShopPopulator.OnCancel -= HairShopPopulator_OnCancel;
            HairShopPopulator.OnTryPurchase -= HairShopPopulator_OnTryPurchase;
        }

        public void Init()
        {
            HairWardrobePopulator.onDefaultHairTileClick += HairWardrobePopulator_onDefaultHairTileClick;
            HairWardrobePopulator.OnTileClick += HairWardrobePopulator_OnTileClick;
            HairShopPopulator.OnTryHairStyle += HairShopPopulator_OnTryHairStyle;
            HairShopPopulator.OnTryHairColor += HairShopPopulator_OnTryHairColor;
            HairShopPopulator.OnCancel += HairShopPopulator_OnCancel;
            HairShopPopulator.OnTryPurchase += HairShopPopulator_OnTryPurchase;
        }

        void HairShopPopulator_OnTryPurchase(string id, Color col)
        {
            // Cleared before the dialog, so a later cancel no longer restores the hair from before
            // the tries. Declining puts on the default hair rather than the remembered one.
            hairIdMemento = string.Empty;
            ConfirmationBox.Instance.Show("Add to your Collection?", response =>
            {
                if (!response)
                {
                    AvatarManager.Dresser.WearDefaultHair();
                    return;
                }

                // Added to the local closet before the server answers; the color is sent as six
                // hex digits, for example pure red becomes "FF0000".
                Closet.AddToHair(new HairEntry(id, col));
                CurrencyAPI.AddHairtoWB(id, ColorUtility.ToHtmlStringRGB(col), (success, res) =>
                {
                    Debug.Log(res);
                    if (success)
                    {
                        AlertBox.Instance.Show("Added to your Collection!", () => { 
                            AppsFlyerEvents.Instance.InvokeBuyItem("hair", 449);
                            AudioManager.Instance.PlaySfx(SfxType.PurchaseComplete);
                        });
                    }
                });
            });
        }

        void HairShopPopulator_OnCancel()
        {
            // Restores and clears in one step, so a second cancel returns at once.
            var id = hairIdMemento;
            if (id == string.Empty) return;
            hairIdMemento = string.Empty;
            // The default hair is worn under the id "default", which names no bundle.
            if (id == "default")
            {
                AvatarManager.Dresser.WearDefaultHair();
                // The default look is recorded with the user's saved hair color, not with
                // hairColorMemento.
                LastWorn.Instance.WriteToItemJson(AvatarClothType.Hair, id + "+" + ColorUtility.ToHtmlStringRGB(User.Current.hairColor));
                return;
            }
            // Any other id is fetched again with its remembered color, which also rewrites
            // User.Current.hairId and last worn.
            FetchAndApplyHair(id, hairColorMemento);
        }

        void HairShopPopulator_OnTryHairColor(Color color)
        {
            // Color tries only tint the worn hair; nothing is remembered or saved for them.
            AvatarManager.Dresser.SetColor(color, AvatarClothType.Hair);
        }

        void HairShopPopulator_OnTryHairStyle(string id, Color color)
        {
            ItemLoadingScreen.Instance.Open();
            // Kept before the first style of the tries is fetched, so cancel can bring back what was
            // worn before them.
            if (hairIdMemento == string.Empty)
            {
                hairIdMemento = AvatarManager.Dresser.Worn[AvatarClothType.Hair].id;
                hairColorMemento = AvatarManager.Dresser.Worn[AvatarClothType.Hair].color;
            }
            Debug.Log(id);
            FetchAndApplyHair(id, color);
        }

        void HairWardrobePopulator_OnTileClick(HairEntry entry)
        {
            ItemLoadingScreen.Instance.Open();
            AudioManager.Instance.PlaySfx(SfxType.ClickButton);
            // The entry's stored color is converted with ToColor before fetching.
            FetchAndApplyHair(entry.id, entry.color.ToColor());
        }

        public void HairWardrobePopulator_onDefaultHairTileClick(Color clr)
        {
            // A fixed style per gender whose bundle and prefab share its name; a missing bundle is
            // ignored without an alert. Unlike FetchAndApplyHair, this does not update hairId or
            // last worn.
            var hair = User.Current.isFemale ? "female_hair_longlayeredbob" : "male_hair_sidepart";
            AssetFetcher.FetchHairBundle(hair, (bundle) =>
            {
                if (bundle == null) return;
                GameObject prefabGO = (GameObject)bundle.LoadObject(hair);
                AvatarManager.Dresser.WearHair(hair, Object.Instantiate(prefabGO));
                AvatarManager.Dresser.SetColor(User.Current.hairColor, AvatarClothType.Hair);
            });
        }

        #endregion

        #region Fetch Methods

        /// <summary>
        /// Loads the prefab under the same id as the bundle. Only after the hair is worn and
        /// colored are hairId and last worn updated, with last worn written as id, "+", then the
        /// hex color, for example "male_hair_sidepart+FF0000".
        /// </summary>
        public void FetchAndApplyHair(string id, Color color)
        {

            AssetFetcher.FetchHairBundle(id, (bundle) =>
            {
                // A missing bundle returns with no alert; the item loading screen is closed.
                if (bundle == null) { ItemLoadingScreen.Instance.Close(); return; }
                var prefab = bundle.LoadObject(id);
                if (prefab == null) { ItemLoadingScreen.Instance.Close(); AlertBox.Instance.Show("Cannot load hairstyle", () => { }); return; }
                GameObject prefabGO = (GameObject)prefab;
                var instance = Object.Instantiate(prefabGO);
                AvatarManager.Dresser.WearHair(id, instance);
                AvatarManager.Dresser.SetColor(color, AvatarClothType.Hair);
                User.Current.hairId = id;
                AudioManager.Instance.PlaySfx(SfxType.ItemEquipped);
                LastWorn.Instance.WriteToItemJson(AvatarClothType.Hair, id + "+" + ColorUtility.ToHtmlStringRGB(color));
                ItemLoadingScreen.Instance.Close();
            });
        }



        #endregion


    }

}
