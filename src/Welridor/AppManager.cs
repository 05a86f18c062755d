/*
 * Starts the main scene once a user is known. Start either signs in the inspector's test account
 * or loads the stored user info, and both paths then call Begin. Begin sends new users into
 * onboarding and restores a returning user's defaults, last worn clothes and items. It then
 * subscribes handlers to the static tile-click, creation, shop and logout events. Each lambda
 * handler is kept in a field, so the logout path can unsubscribe the very same delegate instances.
 * Every wear flow follows one chain: fetch the cloth bundle, load its object, fetch the generated
 * texture, then instantiate and dress the avatar, stopping at the first null.
 */
using System;
using UnityEngine;
using Welridor.Auth;
using Welridor.Avatar;
using Welridor.Clothes;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Welridor.Desires;
using Welridor.Items;
using Newtonsoft.Json;
using System.IO;
using System.Linq;

namespace Welridor
{
    public class AppManager : MonoBehaviour
    {
        #region Fields
        [Header("Onboarding")]
        [SerializeField] GenderScreen m_GenderScreen;
        [SerializeField] UserCaptureScreen m_UserCaptureScreen;
        [SerializeField] CustomizationScreen m_CustomizationScreen;
        [SerializeField] BlipSequence m_FTUESequence;
        [SerializeField] GoogleVisionResultPopulator m_GoogleVisionResultPopulator;
        [SerializeField] ItemManager m_ItemManager;

        [Header("Test User")]
        public bool testMode;
        public string testEmail;
        public string testPassword;
        public string testUsename;
        public bool testNew;
        public bool testFemale;
        public bool needHead;
        public int height;
        [Header("ClothCreation")]
        public ClothCreatorScreen clothCreatorScreen;
        public ModifyLobby modifyScreen;
        public ItemizedBill itemizedBill;

        [Header("Default Avatar")]
        public GameObject MalePrefab;
        public GameObject FemalePrefab;

        AvatarAnimator animator;
        // The global handlers, kept so that logging out removes these very ones.
        Action<WardrobeEntry> onWardrobeTileClick;
        Action<string> onDefaultTileClick;
        Action<CartEntry> onCartTileClick;
        Action<string, string> onFittingRoomTileClick;
        Action<ClothCreationResult, ClothCreationParams> onCreate;
        Action<string> onShopTileClick;
        [SerializeField]
        AvatarScreenshotHelper screenshotHelper;
        #endregion

        #region Unity-Methods
        void Start()
        {
            if (testMode)
            {
                Auth.Auth.Init(() =>
                {
                    Auth.Auth.Instance.SignIn(testEmail, testPassword, (success, response) =>
                     {
                         // User state and Unity objects are touched only inside this queued
                         // action, not directly in the sign-in callback.
                         MainThreadDispatcher.Instance.Enqueue(() =>
                         {
                             User.Current.email = testEmail;
                             if (!testUsename.IsNullOrEmpty())
                             {
                                 User.Current.username = testUsename;
                             }
                             User.Current.isFemale = testFemale;
                             User.Current.height = height;
                             Color hairColor;
                             ColorUtility.TryParseHtmlString("#7E631EFF", out hairColor);
                             User.Current.hairColor = hairColor;
                             User.isNew = testNew;
                             // The token is stored with its fixed prefix before "got-access-token"
                             // is published, so anything waiting on that blip finds Config.Token
                             // already set.
                             Config.Token = "COGNIT " + response;
                             BlipSystem.Publish("got-access-token");
                             AvatarManager.Instance.Activate();
                             // Begin reads User.Current.email and User.isNew, so every field above
                             // must be filled before it runs.
                             Begin();
                             API.SetGender(testFemale, User.Current.email, null);
                             // The animator comes from the prefab matching the chosen gender and
                             // is only picked after Begin has run.
                             animator = User.Current.isFemale ? FemalePrefab.GetComponent<AvatarAnimator>() : MalePrefab.GetComponent<AvatarAnimator>();
                             Debug.Log(Config.Token);
                         });
                     });
                });
            }
            else
            {
                API.GetUserInfo((success, res) =>
                {
                    // If the request fails or returns an empty body, User.isNew keeps its earlier
                    // value and Begin still runs.
                    if (success && res.IsNullOrEmpty() == false)
                    {
                        UserInfo info = JsonUtility.FromJson<UserInfo>(res);
                        User.isNew = info.isNew;
                        if (!User.isNew)
                        {
                            User.Current.username = info.avatarName;
                            // The cast drops any fractional part, so a stored height of 172.9
                            // becomes 172.
                            User.Current.height = (int)info.height;
                            // A genderByte of 0 means female and any other value means male; for
                            // example, 1 gives isFemale false and the male prefab's animator.
                            User.Current.isFemale = info.genderByte == 0;
                            API.SetGender(User.Current.isFemale, User.Current.email, null);
                        }

                    }
                    Begin();
                    animator = User.Current.isFemale ? FemalePrefab.GetComponent<AvatarAnimator>() : MalePrefab.GetComponent<AvatarAnimator>();
                });
            }

        } 
        #endregion

        #region  Private Methods

        void Begin()
        {

            CameraSetup.Instance.EnablePrimaryCamera();
            MainThreadDispatcher.Instance.Init();
            // Persistence is keyed on the current email, so User.Current must already hold it.
            PersistenceManager.Instance.Init(User.Current.email);
            //check if new user
            if (User.isNew)
            {
                CameraSetup.Instance.EnableSecondaryCamera();
                //avater customization
                m_CustomizationScreen.Init();
                // The customization screen tears itself down when it reports done.
                m_CustomizationScreen.OnDone.AddListener(m_CustomizationScreen.DeInit);
                //Onboarding
                m_GenderScreen.Open();
                // Finishing the gender screen opens the capture screen, so onboarding moves from
                // gender choice to user capture.
                m_GenderScreen.OnDone.AddListener(m_UserCaptureScreen.Open);

                m_GenderScreen.OnDone.AddListener(() =>
                {
                    Debug.Log("starting up ftue");
                    string mascotText = User.Current.isFemale ? "Hi! Welcome to Lyflike. I’m Meliké but you can call me Like. I’m your personal assistant. Now, let’s check out your outfits." : "Hi! Welcome to Lyflike. I’m Lyf and I’m your personal assistant. Now, let’s check out your outfits.";
                });
                MascotConfig.Init();
                // Both branches read the closet, so new and returning users both have closet data
                // before the global handlers are added.
                Closet.Read();
            }
            else
            {
                AvatarManager.Instance.Activate();
                // Defaults are worn first, so any cloth type missing from the last-worn file keeps
                // its default.
                AvatarManager.Dresser.WearDefaults();
                AvatarManager.Dresser.SetHead(User.Current.email);
                Debug.Log("closet reading");
                Closet.Read();
                Debug.Log("closet reading finished");

                BlipSystem.Publish("Initialized");
                // Last worn clothes are restored only when this user's file exists on disk.
                if (File.Exists(LocalPaths.LastWornClothes(User.Current.email)))
                {
                    HandleLastWornClothes();
                }
                TipsLoadingPanel.Instance.Close();
            }
            // Handlers are subscribed for new and returning users alike, and last-used items are
            // then restored if their per-user file exists.
            HandleGlobalEvents();
            if (File.Exists(LocalPaths.LastWornItems(User.Current.email)))
            {
                ItemManager.Instance.HandleLastUsedItems();
            }
        }

        void HandleGlobalEvents()
        {
            ItemManager.Instance.InitItems();
            HandleWardrobeEvents();
            HandleClothEvents();
            HandleShopClicks();
            ClothPopulator.OnTileClick += ClothPopulator_OnTileClick;
            HandleLogout();
        }

        /// <summary>
        /// A named method rather than a lambda, so it can be removed with -= on logout.
        /// </summary>
        void ClothPopulator_OnTileClick(string id)
        {
            AudioManager.Instance.PlaySfx(SfxType.ClickButton);
            clothCreatorScreen.OpenForCreate(id);
        }

        /// <summary>
        /// Removes every handler that HandleGlobalEvents added, using the stored delegates. A later
        /// HandleGlobalEvents call would then start from no subscriptions instead of doubling them.
        /// </summary>
        void HandleGlobalEventDeinitializing()
        {
            ItemManager.Instance.DeinitItems();
            ClothPopulator.OnTileClick -= ClothPopulator_OnTileClick;
            CartPopulator.OnTileClick -= onCartTileClick;
            FittingRoomScreen.OnTileClick -= onFittingRoomTileClick;
            WardrobePopulator.OnTileClick -= onWardrobeTileClick;
            WardrobePopulator.OnDefaultTileClick -= onDefaultTileClick;
            ClothCreatorScreen.OnCreate -= onCreate;
            GoogleVisionResultPopulator.OnTileClickEvent -= onShopTileClick;
            // The logout handler unsubscribes itself too, so this teardown runs once per
            // subscription.
            ProfileScreen.OnLogout -= ProfileScreen_OnLogout;
        }

        void HandleLogout()
        {
            ProfileScreen.OnLogout += ProfileScreen_OnLogout;
        }

        private void ProfileScreen_OnLogout()
        {
            HandleGlobalEventDeinitializing();
        }



        void HandleLastWornClothes()
        {
            string json = AssetReader.ReadLastWornClothes(User.Current.email);
            // The JSON maps each cloth type to the cloth id and generated id last worn in that
            // slot.
            Dictionary<AvatarClothType, LastWornClothModel> lastWorn = JsonConvert.DeserializeObject<Dictionary<AvatarClothType, LastWornClothModel>>(json);

            // Each slot is fetched on its own and the callbacks may finish in any order. Since C#
            // 5 each iteration captures its own type, so every callback dresses the slot it
            // started for.
            foreach (var type in lastWorn.Keys)
            {
                if (type == AvatarClothType.Tops && lastWorn[type].clothId == "default")
                {
                    AvatarManager.Dresser.WearDefaultTop();
                }
                else if (type == AvatarClothType.Bottoms && lastWorn[type].clothId == "default")
                {
                    AvatarManager.Dresser.WearDefaultBottom();
                }

                // A null bundle, object or texture quietly leaves that slot as it was.
                AssetFetcher.FetchClothBundle(lastWorn[type].clothId, (bundle) =>
                {
                    if (bundle == null) return;
                    var bundleObject = bundle.LoadObject(lastWorn[type].clothId, true);

                    if (bundleObject == null) return;

                    AssetFetcher.FetchGeneratedClothTexture(User.Current.email, lastWorn[type].genClothId, (tex) =>
                    {
                        if (tex == null) return;

                        AvatarManager.Dresser.WearCloth(lastWorn[type].clothId, lastWorn[type].genClothId, Instantiate((GameObject)bundleObject));
                        // This passes the cloth type as the texture target, while the other wear
                        // flows pass the cloth id.
                        AvatarManager.Dresser.SetTexture(tex, type);

                    });
                });
            }


        }

        void HandleModifyScreenEvent(WardrobeEntry entry)
        {
            var defaultClothId = entry.defaultClothId;
            var genClothId = entry.genClothId;
            var materialName = entry.materialName;

            // isDefaultTop is true unless the id contains "_bottoms": "shirt_tops_01" gives true
            // and "jeans_bottoms_02" gives false. A null id throws here.
            bool isDefaultTop = defaultClothId.Contains("_bottoms") ? false : true;
            modifyScreen.OpenWindow();
            modifyScreen.Open(entry, isDefaultTop, (purchased) =>
            {
                Debug.Log(purchased);

            });
        }
        void HandleWardrobeEvents()
        {
            // The assignment inside += stores the lambda in the field and subscribes that same
            // instance, which is what allows removing it later.
            WardrobePopulator.OnTileClick += onWardrobeTileClick = (entry) =>
            {
                // The loading screen opened here is closed on every exit path below, both on
                // failure and once the texture fetch returns.
                ItemLoadingScreen.Instance.Open();
                AudioManager.Instance.PlaySfx(SfxType.ClickButton);
                HandleModifyScreenEvent(entry);
                // The bundle id is derived from the generated id, not from entry.defaultClothId.
                var clothId = ClosetHelper.GetClothIDFromGenID(entry.genClothId);

                AssetFetcher.FetchClothBundle(clothId, (bundle) =>
                {
                    if (bundle == null)
                    {
                        ItemLoadingScreen.Instance.Close();
                        AlertBox.Instance.Show("Could not load the cloth", () => { });
                        return;
                    }

                    UnityEngine.Object bundleObject = bundle.LoadObject(clothId, true);

                    if (bundleObject == null)
                    {
                        ItemLoadingScreen.Instance.Close();
                        AlertBox.Instance.Show("Could not load the cloth", () => { });
                        return;
                    }

                    AssetFetcher.FetchGeneratedClothTexture(User.Current.email, entry.genClothId, (tex) =>
                    {
                        ItemLoadingScreen.Instance.Close();
                        if (tex == null)
                        {
                            AlertBox.Instance.Show("Could not load the cloth", () => { });
                            return;
                        }

                        GameObject instance = UnityEngine.Object.Instantiate((GameObject)bundleObject);

                        // Texture and material are applied only when WearCloth reports that the
                        // instance was put on.
                        if (AvatarManager.Dresser.WearCloth(clothId, entry.genClothId, instance))
                        {
                            AvatarManager.Dresser.SetTexture(tex, clothId);
                            var storedMaterialName = ClosetHelper.GetMaterialNameFromGenClothId(entry.genClothId);
                            // The part after the first underscore is used: "fabric_silk" gives
                            // "silk", "a_b_c" gives "b", and a name without an underscore is used
                            // as it is.
                            var materialName = storedMaterialName.Contains("_") ? storedMaterialName.Split('_')[1] : storedMaterialName;
                            AvatarManager.Dresser.SetMaterial(materialName, clothId);
                        }
                    });

                });
            };

            WardrobePopulator.OnDefaultTileClick += onDefaultTileClick = (partialClothId) =>
            {
                AudioManager.Instance.PlaySfx(SfxType.ClickButton);

                // "tops" is tested first, so an id containing both words wears the default top. An
                // id containing neither does nothing.
                if (partialClothId.Contains("tops"))
                {
                    AvatarManager.Dresser.WearDefaultTop();

                }
                else if (partialClothId.Contains("bottoms"))
                {
                    AvatarManager.Dresser.WearDefaultBottom();

                }

            };

            // A cart entry is tried on, then its bill is shown; Done buys it.
            CartPopulator.OnTileClick += onCartTileClick = (entry) =>
            {
                AudioManager.Instance.PlaySfx(SfxType.ClickButton);
                // Wearing starts asynchronously and the bill opens at once without waiting for it.
                WearGeneratedCloth(entry.clothId, entry.genId, entry.material);
                itemizedBill.OpenPanel(entry, (buy) =>
                {
                    if (buy) itemizedBill.TryPurchaseCloth(entry, (success) => { });
                });
            };

            // A fitting-room tile is worn in the fabric its cart or wardrobe entry holds.
            FittingRoomScreen.OnTileClick += onFittingRoomTileClick = (clothId, genId) =>
            {
                AudioManager.Instance.PlaySfx(SfxType.ClickButton);
                // The material comes from the first cart entry with this generated id; if there is
                // none, it is looked up from the generated id.
                var inCart = Closet.Cart.FirstOrDefault(x => x.genId == genId);
                WearGeneratedCloth(clothId, genId, inCart != null ? inCart.material : ClosetHelper.GetMaterialNameFromGenClothId(genId));
            };
        }

        /// <summary>
        /// Unlike the wardrobe flow, this shows no loading screen or alert. The texture is fetched
        /// even when the bundle failed, but the cloth is worn only when the object, the texture and
        /// WearCloth all succeed.
        /// </summary>
        void WearGeneratedCloth(string clothId, string genId, string material)
        {
            AssetFetcher.FetchClothBundle(clothId, (bundle) =>
            {
                UnityEngine.Object bundleObject = bundle == null ? null : bundle.LoadObject(clothId, true);
                AssetFetcher.FetchGeneratedClothTexture(User.Current.email, genId, (tex) =>
                {
                    if (bundleObject != null && tex != null && AvatarManager.Dresser.WearCloth(clothId, genId, Instantiate((GameObject)bundleObject)))
                    {
                        AvatarManager.Dresser.SetTexture(tex, clothId);
                        AvatarManager.Dresser.SetMaterial(material, clothId);
                    }
                });
            });
        }

        void HandleClothEvents()
        {
            ClothCreatorScreen.OnCreate += onCreate = (result, @params) =>
             {
                 // A null result stops the handler before any event, cart or file work.
                 if (result == null)
                 {
                     return;
                 }
                 AppsFlyerEvents.Instance.InvokeClothCreateEvent(result.clothId, User.Current.username.IsNullOrEmpty() ? "none":User.Current.username);

                 // The cart entry is added before the payloads are checked, so it stays in the
                 // cart even when the download below fails. A graphic counts as used unless
                 // graphicsName is exactly empty (null counts as used), and a pattern counts as
                 // used unless it is "black".
                 Closet.AddToCart(new CartEntry
                 {
                     clothId = result.clothId,
                     genId = result.generatedClothId,
                     darkness = @params.darkness,
                     material = @params.materialName,
                     isUsingGraphic = @params.graphicsName == string.Empty ? false : true,
                     isUsingPattern = @params.patternName == "black" ? false : true,
                 });
                 AppsFlyerEvents.Instance.InvokeClothCreateEvent(result.clothId,User.Current.email);
                 // With either payload empty, nothing is written, searched or worn.
                 if (result == null || string.IsNullOrEmpty(result.iconBytes) || string.IsNullOrEmpty(result.textureBytes))
                 {
                     AlertBox.Instance.Show("Created cloth could not be downloaded.", () => { });
                     return;
                 }

                 AppsFlyerEvents.Instance.InvokeClothEvent(result.clothId,@params.darkness.ToString(),@params.graphicsName,@params.patternName);
                 // Both payloads are base64, and Convert.FromBase64String throws FormatException
                 // on malformed input.
                 AssetWriter.WriteCustomTexture(User.Current.email, result.generatedClothId, Convert.FromBase64String(result.textureBytes));
                 AssetWriter.WriteCustomIcon(User.Current.email, result.generatedClothId, Convert.FromBase64String(result.iconBytes));

                 // Shopping results: the links the image search gives are stored.
                 var created = new Texture2D(1, 1);
                 // LoadImage resizes the 1×1 placeholder texture to the decoded image's size.
                 created.LoadImage(Convert.FromBase64String(result.textureBytes));
                 // The image search runs alongside the bundle fetch below. A null URL list is
                 // ignored; otherwise the links are uploaded and saved under the generated id.
                 Cog.Cog.CogRequest(created, (urls) =>
                 {
                     if (urls == null) return;
                     ClothAPI.uploadGoogleVisionResults(result.generatedClothId, urls);
                     m_GoogleVisionResultPopulator.saveGoogleVisionResults(result.generatedClothId, urls);
                 });

                 // Failures here use DialogBox, while the wardrobe flow uses AlertBox.
                 AssetFetcher.FetchClothBundle(result.clothId, (bundle) =>
                 {
                     if (bundle == null)
                     {

                         DialogBox.Instance.Show("Can not load the dress on your avatar", () => { });
                         return;

                     }

                     UnityEngine.Object bundleObject = bundle.LoadObject(result.clothId, true);

                     if (bundleObject == null)
                     {

                         DialogBox.Instance.Show("Can not load the dress on your avatar", () => { });
                         return;
                     }

                     AssetFetcher.FetchGeneratedClothTexture(User.Current.email, result.generatedClothId, (tex) =>
                     {
                         if (tex == null)
                         {
                             DialogBox.Instance.Show("Can not load the dress on your avatar", () => { });
                             return;
                         }
                         var clothType = Parser.GetAvatarClothTypeFromId(result.clothId);
                         if (AvatarManager.Dresser.WearCloth(result.clothId, result.generatedClothId, Instantiate((GameObject)bundleObject)))
                         {
                             AvatarManager.Dresser.SetTexture(tex, result.clothId);
                             AvatarManager.Dresser.SetMaterial(@params.materialName, result.clothId);
                            
                         }
                     });

                 });

             };
        }


        void HandleShopClicks()
        {
            GoogleVisionResultPopulator.OnTileClickEvent += onShopTileClick = (url) =>
            {
                // The link is handed to the platform through Application.OpenURL, outside the app.
                Application.OpenURL(url);
            };
        }
        #endregion
    }
}
