/*
 * Builds the app's three scenes in code and registers each builder under its scene name. Each
 * builder creates a SceneBuild, adds root objects and children carrying the components the scene's
 * code uses, fills their fields (many by field name through Set), wires buttons to the screens'
 * methods and ends with Done. Windows and popups are created inactive, so only their own code
 * shows them. Shared helpers build the sound player, hidden loading overlays and information
 * panels, and each avatar with its skeleton, skinned body and default garment prefabs, which are
 * created under the builder's Assets object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TriLib.Samples;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Welridor.Auth;
using Welridor.Avatar;
using Welridor.Clothes;
using Welridor.Currency;
using Welridor.Gif;
using static Welridor.Example.SceneBuild;

namespace Welridor.Example
{
    /// <summary>
    /// The app's three scenes as Unity would load them: a GameObject per component the code in the
    /// scene needs, serialized fields filled, blank placeholder art, tile prefabs and the avatars.
    /// Windows and popups start hidden; their code shows them.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            // Each name is paired with the builder that constructs that scene.
            SceneManager.Register("Account", Account);
            SceneManager.Register("MainScene", MainScene);
            SceneManager.Register("GifLyf", GifLyf);
        }

        /// <summary>
        /// The sign-in scene: a camera, the event system, sound and a canvas holding the account
        /// screen with its sign-in, sign-up and reset panels.
        /// </summary>
        static void Account()
        {
            var b = new SceneBuild();
            b.Root("Main Camera", typeof(Camera));
            b.Root("EventSystem", typeof(EventSystem));
            Audio(b);
            var canvas = b.Root("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));

            var screen = Add<AccountScreen>(canvas, "AccountScreen");
            var signIn = Child(screen.gameObject, "SignInGO");
            Set(screen, "SignInGO", signIn);
            b.Under(screen, signIn, "LoginEmail", "LoginPassword");
            // Each button's listener calls the screen method it is named after.
            NewButton(signIn, "SignInButton", screen.SignIn);
            NewButton(signIn, "ForgotPasswordButton", screen.ForgotPassword);
            var signUp = Child(screen.gameObject, "SignUpGO");
            b.Under(screen, signUp, "SignupEmail", "SignupPassword");
            NewButton(signUp, "SignUpButton", screen.SignUp);
            var reset = b.Panel(screen, "ResetPasswordGO", "ForgotEmail", "ForgotVerification", "ForgotPasswordInput");
            NewButton(reset, "ResetButton", screen.ConfirmForgotPassWord);
            b.Done();
        }

        /// <summary>
        /// The main scene. Cameras, managers and both avatars are built before the UI, because
        /// later parts read the avatar prefabs and their dressers.
        /// </summary>
        static void MainScene()
        {
            var b = new SceneBuild();

            // Cameras: the orbiting main camera (keys and touches move it), the onboarding camera,
            // the VR camera and the avatar's screenshot camera.
            var setup = b.Root("CameraSetup", typeof(CameraSetup)).GetComponent<CameraSetup>();
            var pivot = Child(setup.gameObject, "CameraPivot");
            // The pivot sits at height 1.2, and the orbiting rig, the keyboard input and the touch
            // input all turn around it.
            pivot.transform.position = new Vector3(0, 1.2f, 0);
            var rig = Child(setup.gameObject, "CameraRig", typeof(CameraOrbiter), typeof(KeyboardCameraInput), typeof(TouchCameraInput));
            var orbiter = rig.GetComponent<CameraOrbiter>();
            orbiter.target = pivot.transform;
            orbiter.minDistance = 1f;
            orbiter.maxDistance = 6f;
            // The orbit starts 3 units out and zooms between 1 and 6.
            orbiter.distance = 3f;
            var keys = rig.GetComponent<KeyboardCameraInput>();
            keys.rotationSensitivity = 1f;
            keys.liftSensitivity = 1f;
            keys.zoomSensitivity = 2f;
            Set(keys, "pivot", pivot.transform);
            Set(rig.GetComponent<TouchCameraInput>(), "pivot", pivot.transform);
            var primary = Child(rig, "PrimaryCamera", typeof(Camera), typeof(CameraRotator));
            // The primary camera's rotation is limited to 30 degrees either way.
            primary.GetComponent<CameraRotator>().minAngle = -30f;
            primary.GetComponent<CameraRotator>().maxAngle = 30f;
            setup.primaryCamera = primary;
            setup.secondaryCamera = Child(setup.gameObject, "SecondaryCamera", typeof(Camera));
            var vr = b.Root("VrSwitch", typeof(VrSwitch)).GetComponent<VrSwitch>();
            // The VR camera starts hidden; the rig is the camera used outside VR.
            vr.vrCamera = Hidden(Child(vr.gameObject, "VRCamera", typeof(Camera)));
            vr.nonVRCamera = rig;
            var light = b.Root("Directional Light", typeof(Light)).GetComponent<Light>();
            // The backdrop shown until one is chosen (EnvironmentManager swaps the object tagged ENV).
            var backdrop = b.Root("Backdrop", typeof(MeshFilter), typeof(MeshRenderer));
            backdrop.tag = "ENV";
            backdrop.transform.position = new Vector3(0f, 1.3f, 0f);
            // A root object with a mesh, so show prints it as "[mesh Cube at height 1.3]".
            backdrop.GetComponent<MeshFilter>().mesh = new Mesh { name = "Cube" };
            backdrop.GetComponent<MeshRenderer>().material = NewMaterial("backdrop_mat");
            b.Root("EventSystem", typeof(EventSystem));
            b.Root("ScreenshotCamera", typeof(Camera), typeof(AvatarScreenshotHelper));

            // Managers.
            Audio(b);
            var app = b.Root("AppManager", typeof(AppManager)).GetComponent<AppManager>();
            b.Root("ItemManager", typeof(ItemManager));
            b.Root("LastWorn", typeof(LastWorn));
            b.Root("BulkIconDownloader", typeof(BulkIconDownloader));
            b.Root("CurrencyManager", typeof(CurrencyManager));
            var avatars = b.Root("AvatarManager", typeof(AvatarManager));
            // The same avatar objects go to AppManager as prefabs and to AvatarManager's male and
            // female fields.
            app.MalePrefab = Avatar(b, avatars, "MaleAvatar", false);
            app.FemalePrefab = Avatar(b, avatars, "FemaleAvatar", true);
            Set(avatars.GetComponent<AvatarManager>(), "maleAvatar", app.MalePrefab);
            Set(avatars.GetComponent<AvatarManager>(), "femaleAvatar", app.FemalePrefab);

            // The UI: always-there parts first, then the windows and popups (hidden).
            var canvas = b.Root("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            // The GIF loader gets the main camera, the light, the canvas raycaster and a
            // controller per GIF body holding the four dances.
            var gif = Add<GifLyfSceneLoader>(canvas, "GifLyfSceneLoader");
            Set(gif, "mainCam", primary.GetComponent<Camera>());
            Set(gif, "m_light", light);
            Set(gif, "graphicRaycaster", canvas.GetComponent<GraphicRaycaster>());
            Set(gif, "maleGifAnimator", GifController("MaleGif"));
            Set(gif, "femaleGifFlatAnimator", GifController("FemaleGifFlat"));
            // The blocker image starts hidden.
            Add<ClothCreateManager>(canvas, "ClothCreateManager").blocker = Hidden(Child(canvas, "blocker", typeof(Image)));
            Add<AvatarScreenshotManager>(canvas, "AvatarScreenshotManager");
            var picker = Add<ImagePicker>(canvas, "ImagePicker");
            // The picker's source menu and camera instructions are hidden Windows under the
            // canvas.
            picker.home = Hidden(Add<Window>(canvas, "ImageSourceMenu").gameObject).GetComponent<Window>();
            picker.cameraInstructionPopup = Hidden(Add<Window>(canvas, "CameraInstructionPopup").gameObject).GetComponent<Window>();
            Add<ExternalIntent>(canvas, "ExternalIntent");
            Hidden(Add<PointAndClickCamera>(canvas, "PointAndClickCamera").gameObject);

            // Gender, capture and customization screens each sit on their own hidden object named
            // after their type.
            var gender = Hide<GenderScreen>(canvas);
            NewButton(gender.gameObject, "FemaleButton", gender.FemaleSelection);
            NewButton(gender.gameObject, "MaleButton", gender.MaleSelection);
            NewButton(gender.gameObject, "DoneButton", gender.Done);
            var capture = Hide<UserCaptureScreen>(canvas);
            // Each panel shows its lines one at a time through its NextButton.
            capture.selfiePanel = Info(b, capture.gameObject, "SelfiePanel", "Hold the phone at eye level.", "Keep your face inside the outline.");
            capture.measurementPanel = Info(b, capture.gameObject, "MeasurementPanel", "Stand 2 m from the camera.", "Wear fitting clothes.", "Keep arms slightly apart.");
            NewButton(capture.gameObject, "SnapButton", capture.Snap);
            NewButton(capture.gameObject, "SkipButton", capture.Skip);
            NewButton(capture.gameObject, "FlipButton", capture.Flip);
            var custom = Hide<CustomizationScreen>(canvas);
            Set(custom, "LoadingScreen", Loading(custom.gameObject, "LoadingScreen", "Building your avatar..."));
            // The hair lists reuse each avatar's default hair prefab, fetched by field name, under
            // the same ids as those garments.
            custom.maleHairs = new[] { new CustomizationScreen.HairEntry { id = "male_hair_sidepart", sprite = BlankSprite("male_hair_sidepart"), prefab = (GameObject)Get(app.MalePrefab.GetComponent<AvatarDresser>(), "defaultHair") } };
            custom.femaleHairs = new[] { new CustomizationScreen.HairEntry { id = "female_hair_longlayeredbob", sprite = BlankSprite("female_hair_longlayeredbob"), prefab = (GameObject)Get(app.FemalePrefab.GetComponent<AvatarDresser>(), "defaultHair") } };
            NewButton(custom.gameObject, "DoneButton", custom.Done);

            // Each screen gets its own hidden child named after its type; since they start
            // inactive, the lookups below pass true to GetComponentInChildren.
            foreach (var t in new[] { typeof(ProfileScreen), typeof(SettingsScreen), typeof(ClothPopulator), typeof(CartPopulator),
                typeof(WardrobePopulator), typeof(HairWardrobePopulator), typeof(ClothCreatorScreen), typeof(VariationsLobby),
                typeof(GraphicsLobby), typeof(PatternsLobby), typeof(ItemizedBill), typeof(FittingRoomScreen),
                typeof(UploadViaLinkPopup), typeof(AddClothModePopUp), typeof(GoogleVisionResultPopulator), typeof(ImageReviewPopup) })
                Hidden(Child(canvas, t.Name, t));
            var creator = canvas.GetComponentInChildren<ClothCreatorScreen>(true);
            // Variations moves on through its own OnNext, while graphics and patterns both move on
            // through the creator's OpenNextLobby.
            NewButton(canvas.GetComponentInChildren<VariationsLobby>(true).gameObject, "Next", canvas.GetComponentInChildren<VariationsLobby>(true).OnNext);
            NewButton(canvas.GetComponentInChildren<GraphicsLobby>(true).gameObject, "Next", creator.OpenNextLobby);
            NewButton(canvas.GetComponentInChildren<PatternsLobby>(true).gameObject, "Next", creator.OpenNextLobby);
            creator.colorWheel = Child(creator.gameObject, "colorWheel", typeof(RectTransform), typeof(ColorWheelUI)).GetComponent<ColorWheelUI>();
            // The photo path's buttons: the mode popup, the picker's sources, the link popup and the
            // review popup (a source or a verdict also closes its window).
            var mode = canvas.GetComponentInChildren<AddClothModePopUp>(true);
            NewButton(mode.gameObject, "Upload", mode.SelectUploadMode);
            NewButton(mode.gameObject, "Create", mode.SelectCreateMode);
            NewButton(mode.gameObject, "None", mode.SelectNone);
            // A source button first calls the picker, then closes the source menu.
            NewButton(picker.home.gameObject, "Gallery", picker.SelectFromGallery).onClick.AddListener(picker.home.CloseWindow);
            NewButton(picker.home.gameObject, "Camera", picker.SelectFromCamera).onClick.AddListener(picker.home.CloseWindow);
            NewButton(picker.home.gameObject, "Link", picker.SelectFromLink).onClick.AddListener(picker.home.CloseWindow);
            NewButton(picker.home.gameObject, "Back", picker.home.CloseWindow);
            var link = canvas.GetComponentInChildren<UploadViaLinkPopup>(true);
            NewButton(link.gameObject, "Submit", link.Submit);
            NewButton(link.gameObject, "Close", link.Close);
            var review = canvas.GetComponentInChildren<ImageReviewPopup>(true);
            b.Under(review, review.gameObject, "optionsBeforeDone", "optionsAfterDone");
            // Each verdict runs the review's method first, then closes the popup.
            NewButton(review.optionsBeforeDone, "Cancel", review.Cancel).onClick.AddListener(review.CloseWindow);
            NewButton(review.optionsAfterDone, "Confirm", review.Confirm).onClick.AddListener(review.CloseWindow);
            NewButton(review.optionsAfterDone, "Deny", review.Deny).onClick.AddListener(review.CloseWindow);
            var closets = Add<ClosetNavigator>(canvas, "ClosetNavigator");
            // One wardrobe serves both genders.
            closets.maleCloset = closets.femaleCloset = canvas.GetComponentInChildren<WardrobePopulator>(true);
            Items<ShoePopulator>(canvas, "shoes");
            Items<HandbagPopulator>(canvas, "handbags");
            Items<EnvironmentPopulator>(canvas, "environment");
            var hairShop = Hide<HairShopPopulator>(canvas);
            // The customize window is a hidden Window inside the hair shop, holding the purchase
            // and cancel buttons.
            var customize = Hidden(Add<Window>(hairShop.gameObject, "CustomizeWindow").gameObject);
            hairShop.cusomizeWindow = customize.GetComponent<Window>();
            hairShop.colorWheel = Child(hairShop.gameObject, "colorWheel", typeof(RectTransform), typeof(ColorWheelUI)).GetComponent<ColorWheelUI>();
            b.Under(hairShop, customize, "purchaseButton", "cancelButton");
            // The hair popup works on the scene's avatars; a menu button shows it.
            var hairPopup = Hide<HairCustomizationPopup>(canvas);
            Set(hairPopup, "femaleDresser", app.FemalePrefab.GetComponent<AvatarDresser>());
            Set(hairPopup, "maleDresser", app.MalePrefab.GetComponent<AvatarDresser>());
            NewButton(hairPopup.gameObject, "DoneButton", hairPopup.OnDone);
            var modify = Hide<ModifyLobby>(canvas);
            modify.Sizes = Child(modify.gameObject, "Sizes");
            // One size button per ClothSize name, in the enum's order.
            Set(modify, "childrens", Enum.GetNames(typeof(ClothSize)).Select(s => NewButton(modify.Sizes, s)).ToArray());
            // One tile per AvatarClothMaterial name, instanced from the Tile prefab and renamed to
            // its material, so a tile can be found by material name.
            modify.tiles = Enum.GetNames(typeof(AvatarClothMaterial)).Select(m => new ModifyLobby.ModifyScreenTileEntry
            {
                name = m,
                tile = UnityEngine.Object.Instantiate(b.Prefab("Tile"), modify.transform).GetComponent<GenericTile>(),
            }).ToList();
            // ModifyLobby marks the chosen material with a tile's image 0.
            modify.tiles.ForEach(x => { x.tile.name = x.name; x.tile.images[0].sprite = BlankSprite("selected"); Hidden(x.tile.images[1].gameObject); });
            NewButton(modify.gameObject, "Purchase", modify.Purchase);
            NewButton(modify.gameObject, "Cancel", modify.Cancel);

            // The main menu: buttons whose persistent listeners open the windows.
            var menu = Child(canvas, "Menu");
            // Button names come from type names with "Populator" and "Screen" removed:
            // CartPopulator gives "Cart", HairShopPopulator "HairShop", ProfileScreen "Profile".
            foreach (var w in new Window[] { canvas.GetComponentInChildren<CartPopulator>(true), hairShop, canvas.GetComponentInChildren<HairWardrobePopulator>(true),
                canvas.GetComponentInChildren<ShoePopulator>(true), canvas.GetComponentInChildren<HandbagPopulator>(true),
                canvas.GetComponentInChildren<EnvironmentPopulator>(true), canvas.GetComponentInChildren<ProfileScreen>(true), canvas.GetComponentInChildren<SettingsScreen>(true) })
                NewButton(menu, w.GetType().Name.Replace("Populator", "").Replace("Screen", ""), w.OpenWindow);
            NewButton(menu, "Wardrobe", closets.OpenCloset);
            // The hair popup is shown by activating its object directly.
            NewButton(menu, "HairCustomization", () => hairPopup.gameObject.SetActive(true));
            var shop = canvas.GetComponentInChildren<GoogleVisionResultPopulator>(true);
            // ShoppingResults opens the results window, then calls its OnButtonClick.
            NewButton(menu, "ShoppingResults", shop.OpenWindow).onClick.AddListener(shop.OnButtonClick);

            var tips = Add<TipsLoadingPanel>(canvas, "TipsLoadingPanel");
            tips.Tips = new[] { "Tap a tile to try it on.", "Your creations wait in the cart.", "Make a GIF of your avatar dancing." };
            b.Under(tips, Child(tips.gameObject, "TipPanelGo"), "tipText", "loadingText");
            // TipPanelGo is tipText's parent, the object passed to Under just above.
            Set(tips, "TipPanelGo", tips.tipText.transform.parent.gameObject);
            var loading = Add<LoadingScreen>(canvas, "LoadingScreen");
            loading.isGlobal = true;
            loading.animationSpeed = 0.1f;
            // The loading animation holder starts hidden, with an image child for the frames.
            loading.animHolder = Hidden(Child(loading.gameObject, "animHolder"));
            loading.img = Child(loading.animHolder, "img", typeof(Image));
            loading.UploadAnim = Add<ClothUploadAnimation>(loading.gameObject, "UploadAnim");
            // The upload animation's Uploading object starts hidden and carries a Text.
            loading.UploadAnim.prefab = Hidden(Child(loading.UploadAnim.gameObject, "Uploading"));
            loading.UploadAnim.text = Add<Text>(loading.UploadAnim.prefab, "text");

            var loadingItem = Add<ItemLoadingScreen>(canvas, "ItemLoadingScreen");
            Set(loadingItem, "panel", Loading(loadingItem.gameObject, "panel", "Loading..."));
            // Alert, dialog and confirmation boxes each get a panel with a message and their
            // buttons.
            b.Panel(Add<AlertBox>(canvas, "AlertBox"), "panel", "message", "okButton");
            b.Panel(Add<DialogBox>(canvas, "DialogBox"), "panel", "message", "okButton");
            b.Panel(Add<ConfirmationBox>(canvas, "ConfirmationBox"), "panel", "message", "yesButton", "noButton");

            // Parts no screen of the app opens (small controls and the editor's test hooks): `call` reaches them.
            var parts = Child(canvas, "Parts", typeof(ResolutionManager), typeof(EventDispatcher), typeof(UserCaptureTest));
            var decal = Child(parts, "Decal", typeof(RectTransform), typeof(Image), typeof(DecalImage), typeof(UIAlignment));
            decal.GetComponent<Image>().material = NewMaterial("decal_mat");
            var align = decal.GetComponent<UIAlignment>();
            // Anchored position and scale for each of the two layouts the UIAlignment field names
            // carry.
            align.anchoredPosition_18_9 = new Vector3(0, -120, 0);
            align.localScale_18_9 = Vector3.one;
            align.anchoredPosition_16_9 = new Vector3(0, -80, 0);
            align.localScale_16_9 = new Vector3(0.9f, 0.9f, 1);
            parts.GetComponent<ResolutionManager>().canvasScalar = new[] { canvas.GetComponent<CanvasScaler>() };
            Add<Test>(parts, "Test");
            var knob = Child(Child(parts, "KnobList", typeof(ScrollRect)), "Knob", typeof(Image), typeof(UIRotation)).GetComponent<UIRotation>();
            var uiCamera = b.Root("UICamera", typeof(Camera));
            // The UI camera sits 10 units back, the same distance the knob is given below.
            uiCamera.transform.position = new Vector3(0, 0, -10);
            Set(knob, "cam", uiCamera.GetComponent<Camera>());
            Set(knob, "distanceFromCam", 10f);
            Add<FTUEElement>(parts, "FTUEHighlight");
            Add<LayerSorting>(parts, "FTUEPopup");
            // The label's object also carries AnimationText.
            Label(parts, "AnimationText", "dance").gameObject.AddComponent<AnimationText>();
            b.Done();
        }

        /// <summary>
        /// The GIF scene: a recording camera in front of a blue background, the dance buttons, the
        /// buy question and a loading overlay.
        /// </summary>
        static void GifLyf()
        {
            var b = new SceneBuild();
            var cam = b.Root("GifCamera", typeof(Camera), typeof(Record)).GetComponent<Camera>();
            cam.backgroundColor = new Color(0.4f, 0.6f, 0.9f);
            var canvas = b.Root("GifCanvas", typeof(Canvas), typeof(GraphicRaycaster));
            var manager = Add<GifSceneManager>(canvas, "GifSceneManager");
            var side = Child(manager.gameObject, "SidePanel");
            Set(manager, "SidePanel", side);
            var dances = Add<GifSceneAnimationController>(side, "GifSceneAnimationController");
            // The dance buttons carry the same names as the dance states in GifController.
            dances.buttons = new[] { "mmakick", "punchingbag", "sillydance", "macarenadance" }.Select(n => NewButton(side, n)).ToArray();
            var buy = b.Panel(manager, "BuyPanel");
            // The question shown in the buy panel, answered by the yes and no buttons.
            Label(buy, "Question", "Buy this GIF? It is emailed to you.");
            NewButton(buy, "YesButton", manager.OnYesClick);
            NewButton(buy, "NoButton", manager.OnNoClick);
            Set(manager, "loadingGO", Loading(manager.gameObject, "loadingGO", "Making your GIF..."));
            b.Done();
        }

        // ---- parts

        /// <summary>The sound player: one clip per SfxType value (PlaySfx takes the index), then the named ones.</summary>
        static void Audio(SceneBuild b)
        {
            var audio = b.Root("AudioManager", typeof(AudioManager)).GetComponent<AudioManager>();
            // Maps each constant of SfxType to its name, by value.
            var sfx = typeof(SfxType).GetFields().Where(f => f.IsLiteral).ToDictionary(f => (int)f.GetValue(null), f => f.Name);
            // One clip per index from 0 to the highest value, with gaps named "Sfx" plus the
            // index, so a clip's list index equals its SfxType value. With values 0, 1 and 3 named
            // A, B and D, the names are A, B, Sfx2, D, then SignIn at index 4.
            var clips = Enumerable.Range(0, sfx.Keys.Max() + 1).Select(i => sfx.TryGetValue(i, out var n) ? n : "Sfx" + i)
                .Concat(new[] { "SignIn" })
                .Select(n => new AudioManager.ClipEntry { name = n, clip = Clip(n) }).ToList();
            Set(audio, "clipEntries", clips);
            // The music plays from its own looping AudioSource on the manager's object.
            var music = Add<AudioSource>(audio.gameObject, "musicAudioSource");
            music.clip = Clip("Music");
            music.loop = true;
            Set(audio, "musicAudioSource", music);
        }

        /// <summary>
        /// Adds T on an object named after the type under the canvas, then deactivates it.
        /// </summary>
        static T Hide<T>(GameObject canvas) where T : Component
        {
            var c = Add<T>(canvas, typeof(T).Name);
            c.gameObject.SetActive(false);
            return c;
        }

        /// <summary>
        /// A hidden store window named after T, with PopulatorBase's item set to the item kind it
        /// lists.
        /// </summary>
        static void Items<T>(GameObject canvas, string item) where T : Component
        {
            Hidden(Child(canvas, typeof(T).Name, typeof(PopulatorBase), typeof(T))).GetComponent<PopulatorBase>().item = item;
        }

        /// <summary>
        /// A hidden overlay with one Text label, returned so a screen's loading field can point at
        /// it.
        /// </summary>
        static GameObject Loading(GameObject parent, string name, string text)
        {
            var go = Hidden(Child(parent, name));
            Label(go, "Text", text);
            return go;
        }

        /// <summary>
        /// An information panel that starts hidden, holding its lines, an Infos container with a
        /// text child, and a NextButton.
        /// </summary>
        static InformationPanel Info(SceneBuild b, GameObject parent, string name, params string[] infos)
        {
            var panel = Add<InformationPanel>(parent, name);
            panel.gameObject.SetActive(false);
            panel.infos = infos;
            panel.parentTransform = Child(panel.gameObject, "Infos").transform;
            panel.text = Child(panel.parentTransform.gameObject, "text", typeof(Text));
            panel.button = NewButton(panel.gameObject, "NextButton");
            return panel;
        }

        static RuntimeAnimatorController GifController(string name)
        {
            // The empty state plus the four dances the GIF scene's buttons name.
            return Controller(name, "empty", "mmakick", "punchingbag", "sillydance", "macarenadance");
        }

        // Bone, parent: the skeleton every avatar and garment binds to by name.
        static readonly string[] Skeleton =
        {
            "Hips:", "Spine:Hips", "Chest:Spine", "ChestLeft:Chest", "ChestRight:Chest", "Neck:Chest", "Head:Neck",
            "LeftShoulder:Chest", "LeftArm:LeftShoulder", "LeftForeArm:LeftArm", "LeftHand:LeftForeArm",
            "RightShoulder:Chest", "RightArm:RightShoulder", "RightForeArm:RightArm", "RightHand:RightForeArm",
            "LeftButt:Hips", "RightButt:Hips", "LeftUpLeg:Hips", "LeftLeg:LeftUpLeg", "LeftFoot:LeftLeg",
            "RightUpLeg:Hips", "RightLeg:RightUpLeg", "RightFoot:RightLeg",
        };

        // AvatarPhysique field, bone.
        static readonly string[] PhysiqueBones =
        {
            "headT:Head", "rightShoulder:RightShoulder", "leftShoulder:LeftShoulder", "rightBicep:RightArm", "leftBicep:LeftArm",
            "leftForearm:LeftForeArm", "rightForearm:RightForeArm", "hipsT:Hips", "waistT:Spine", "rightButtSide:RightButt",
            "leftButtSide:LeftButt", "rightThigh:RightUpLeg", "leftThigh:LeftUpLeg", "rightCalves:RightLeg", "leftCalves:LeftLeg",
            "chestT:Chest", "ChestLeft:ChestLeft", "chestRight:ChestRight",
        };

        /// <summary>
        /// An avatar: Animator with its controller, the skeleton, the skinned body with body, neck
        /// and head materials (SetHead clears slot 2 with clear_mat and puts the neck on slot 1),
        /// the head and shoe anchors, and default top, bottom, shoes and hair prefabs.
        /// </summary>
        static GameObject Avatar(SceneBuild b, GameObject parent, string name, bool female)
        {
            // The avatar starts hidden, carrying its test components next to the ones the app
            // uses.
            var go = Hidden(Child(parent, name, typeof(UnityEngine.Animator), typeof(AvatarDresser), typeof(AvatarPhysique), typeof(AvatarAnimator),
                typeof(AvatarAnimatorTest), typeof(AvatarDresserTest), typeof(AvatarPhysiqueTest)));
            // The avatar's controller has idle, walk, dance and lookaround states.
            go.GetComponent<UnityEngine.Animator>().runtimeAnimatorController = Controller(name, "idle", "walk", "dance", "lookaround");

            var bones = new Dictionary<string, Transform>();
            foreach (var entry in Skeleton.Select(s => s.Split(':')))
                bones[entry[0]] = Child(entry[1] == "" ? go : bones[entry[1]].gameObject, entry[0]).transform;
            var physique = go.GetComponent<AvatarPhysique>();
            foreach (var entry in PhysiqueBones.Select(s => s.Split(':')))
                Set(physique, entry[0], bones[entry[1]]);

            var dresser = go.GetComponent<AvatarDresser>();
            var body = NewMaterial("body_mat");
            var neck = NewMaterial("neck_mat");
            var self = Add<SkinnedMeshRenderer>(go, "Body");
            self.bones = bones.Values.ToArray();
            self.sharedMesh = new Mesh { name = name + "_body" };
            // Slot 0 is the body, slot 1 the neck and slot 2 the head, matching headMatIndices {2}
            // and faceUpdateIndices {0} below.
            self.materials = new[] { body, neck, NewMaterial("head_mat") };
            Set(dresser, "m_Self", self);
            Set(dresser, "isFemale", female);
            Set(dresser, "bodyMaterial", body);
            Set(dresser, "neckMaterial", neck);
            Set(dresser, "clearMat", NewMaterial("clear_mat"));
            Set(dresser, "FaceMat", NewMaterial("face_mat"));
            Set(dresser, "headMatIndices", new[] { 2 });
            Set(dresser, "faceUpdateIndices", new[] { 0 });
            Set(dresser, "objLocalScale", Vector3.one);
            Set(dresser, "headRef", Child(bones["Head"].gameObject, "HeadRef").transform);
            Set(dresser, "leftShoeRef", Child(bones["LeftFoot"].gameObject, "LeftShoeRef").transform);
            Set(dresser, "rightShoeRef", Child(bones["RightFoot"].gameObject, "RightShoeRef").transform);
            // "topMat" gives "top_mat", "onepieceMat" gives "onepiece_mat" and "hairMat" gives
            // "hair_mat".
            foreach (var m in new[] { "topMat", "bottomMat", "outerMat", "onepieceMat", "hairMat" })
                Set(dresser, m, NewMaterial(m.Replace("Mat", "_mat").ToLowerInvariant()));

            string g = female ? "female" : "male";
            // Default garments are named by gender, such as "female_tops_default", and are bound
            // to this avatar's bones.
            Set(dresser, "defaultTop", Garment(b, g + "_tops_default", bones, "Chest", "Spine", "LeftArm", "RightArm"));
            Set(dresser, "defaultBottom", Garment(b, g + "_bottoms_default", bones, "Hips", "LeftUpLeg", "RightUpLeg", "LeftLeg", "RightLeg"));
            Set(dresser, "defaultHair", Garment(b, female ? "female_hair_longlayeredbob" : "male_hair_sidepart", bones, "Head"));
            // One default shoe per foot, each its own prefab.
            Set(dresser, "defaultLeftShoe", Shoe(b, g + "_shoes_default_left"));
            Set(dresser, "defaultRightShoe", Shoe(b, g + "_shoes_default_right"));

            // The editor's test hooks on this avatar.
            go.GetComponent<AvatarAnimatorTest>().animator = go.GetComponent<AvatarAnimator>();
            go.GetComponent<AvatarDresserTest>().dresser = dresser;
            go.GetComponent<AvatarDresserTest>().cloth = self;
            go.GetComponent<AvatarPhysiqueTest>().physique = physique;
            return go;
        }

        /// <summary>A skinned garment prefab bound to the named bones, with one material slot.</summary>
        static GameObject Garment(SceneBuild b, string name, Dictionary<string, Transform> bones, params string[] boneNames)
        {
            // The garment lives under the builder's Assets object, not under the avatar, yet skins
            // to the avatar's own bone transforms.
            var go = Child(b.Assets, name);
            var skin = Add<SkinnedMeshRenderer>(go, "mesh");
            skin.sharedMesh = new Mesh { name = name };
            skin.bones = boneNames.Select(n => bones[n]).ToArray();
            skin.materials = new[] { NewMaterial(name + "_mat") };
            return go;
        }

        static GameObject Shoe(SceneBuild b, string name)
        {
            // A shoe is a plain mesh with no bones, placed through the dresser's shoe anchors.
            var go = Child(b.Assets, name, typeof(MeshFilter), typeof(MeshRenderer));
            go.GetComponent<MeshFilter>().mesh = new Mesh { name = name };
            go.GetComponent<MeshRenderer>().material = NewMaterial(name + "_mat");
            return go;
        }
    }
}
