/*
 * Drives the avatar customization step that follows user capture. When the capture screen reports
 * its selfie, front and side photos, onDone rotates them and hands them to a UserCaptureManager.
 * It then dresses the avatar in default clothes and the saved hair, and fills a grid of hair
 * tiles. The two sliders feed GetHairColor, which every hair change and every slider move
 * reapplies through the Dresser. Init must run first, because it creates the capture manager and
 * subscribes onDone. Done then checks the username and height, stores them with the hair color and
 * hair id in User.Current, and raises OnDone.
 */
using Welridor.Avatar;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welridor
{
    public class CustomizationScreen : MonoBehaviour
    {
        /// <summary>
        /// Raised by Done only after the name and height pass and the user has been written.
        /// </summary>
        [HideInInspector] public UnityEvent OnDone;
        [HideInInspector] public UnityEvent OnInvalid;

        /// <summary>
        /// Set in Init, which must run before onDone or DeInit use it.
        /// </summary>
        UserCaptureManager m_UserCaptureManager;

        [Header("UI")]
        [SerializeField] private TipsLoadingPanel m_LoadingScreen;
        [SerializeField] private UserCaptureScreen m_UserCaptureScreen;
        [SerializeField] private Text m_Message;
        /// <summary>
        /// Separate from m_LoadingScreen: this object is shown in Init and hidden when the selfie
        /// result arrives, while m_LoadingScreen is opened and closed within onDone itself.
        /// </summary>
        [SerializeField] private GameObject LoadingScreen;

        [System.Serializable]
        public class HairEntry
        {
            public Sprite sprite;
            public string id;
            public GameObject prefab;
        }

        [Header("Hair")]
        public HairEntry[] maleHairs;
        public HairEntry[] femaleHairs;
        /// <summary>
        /// Chooses the list by the current user's gender each time it is read, so PopulateHairs and
        /// onDone see whichever list matches the gender at that moment.
        /// </summary>
        private HairEntry[] Hairs => User.Current.isFemale ? femaleHairs : maleHairs;

        public GameObject hairTile;
        public Transform hairContainer;

        [Header("Input")]
        public InputField usernameInput;
        public Slider hairColorSlider;
        public Slider hairDarknessSlider;
        public InputField heightInput;

        int count = 0;
        public void Init()
        {
            m_UserCaptureManager = new UserCaptureManager();
            
            // onDone runs when the capture screen finishes; DeInit removes this same method.
            m_UserCaptureScreen.OnDone += onDone;
            // Stays shown until the ManageSelfie callback in onDone hides it.
            LoadingScreen.SetActive(true);
            // Nested so the side handler is attached only once the front has been managed; each
            // front event attaches one more side handler.
            m_UserCaptureManager.OnFrontManaged += () =>
            {
                m_UserCaptureManager.OnSideManaged += () =>
                {
                    string frontJson = AssetReader.ReadFrontPhysiqueJson(User.Current.email);
                    string sideJson = AssetReader.ReadSidePhysiqueJson(User.Current.email);
                    // The physique is set only when both the front and side JSON can be read for
                    // the user's email; otherwise nothing happens.
                    if (frontJson != null && sideJson != null)
                    {
                        AvatarManager.Physique.SetCharacterPhysique(User.Current.isFemale, frontJson, sideJson);
                    }
                };
            };
        }

        public void OnHeadManaged()
        {
            // If either texture file exists, both are deleted; File.Delete does not throw for a
            // path that is missing, so the one that may be absent is harmless.
            if (System.IO.File.Exists(PathUtility.ToBodyTexture(User.Current.email)) || System.IO.File.Exists(PathUtility.ToNeckTexture(User.Current.email)))
            {
                System.IO.File.Delete(PathUtility.ToBodyTexture(User.Current.email));
                System.IO.File.Delete(PathUtility.ToNeckTexture(User.Current.email));
                Debug.Log("deleted previous things");
            }
            Debug.Log("now Setting Head");
            AvatarManager.Dresser.SetHead(User.Current.email);
        }

        /// <summary>
        /// Called by the capture screen with the three photos; any photo may be null and is then
        /// passed on as null instead of being rotated.
        /// </summary>
        public void onDone(Texture2D selfie, Texture2D front, Texture2D side)
        {
            CameraSetup.Instance.EnableSecondaryCamera();
            gameObject.Show();
            PopulateHairs();
            m_LoadingScreen.Open();
            // The selfie is rotated anticlockwise and the body photos clockwise. The callback may
            // run later; on failure it only hides LoadingScreen and leaves the head as it was.
            m_UserCaptureManager.ManageSelfie(selfie == null ? null : selfie.RotateAntiClockWise(), (success) => {
                Debug.Log("managing head");
                if (!success)
                {
                    LoadingScreen.SetActive(false);
                    return;
                }
                if (System.IO.File.Exists(PathUtility.ToBodyTexture(User.Current.email)) || System.IO.File.Exists(PathUtility.ToNeckTexture(User.Current.email)))
                {
                    System.IO.File.Delete(PathUtility.ToBodyTexture(User.Current.email));
                    System.IO.File.Delete(PathUtility.ToNeckTexture(User.Current.email));
                    Debug.Log("deleted previous things");
                }
                Debug.Log("now Setting Head");
                AvatarManager.Dresser.SetHead(User.Current.email);
                LoadingScreen.SetActive(false);
            });
            m_UserCaptureManager.ManageFront(front == null ? null : front.RotateClockWise());
            m_UserCaptureManager.ManageSide(side == null ? null : side.RotateClockWise());
            AvatarManager.Instance.Activate();
            AvatarManager.Dresser.WearDefaultBottom();
            AvatarManager.Dresser.WearDefaultTop();
            AvatarManager.Dresser.WearDefaultShoes();

            // Falls back to the first entry of the gender's list when no id matches
            // User.Current.hairId, so that list needs at least one entry. If ids repeat, the last
            // match wins.
            var hairPrefab = Hairs[0].prefab;
            foreach (var entry in Hairs)
                if (User.Current.hairId == entry.id)
                    hairPrefab = entry.prefab;
            AvatarManager.Dresser.WearHair(User.Current.hairId, Instantiate(hairPrefab));
            // Applies the sliders' current color at once; the listeners below then reapply the
            // combined color on any slider change, and a new pair is added on each onDone call.
            SetHairColor();
            hairColorSlider.onValueChanged.AddListener((value) =>
            {
                SetHairColor();
            });
            hairDarknessSlider.onValueChanged.AddListener((value) =>
            {
                SetHairColor();
            });

            m_LoadingScreen.Close();
        }

        public void DeInit()
        {
            m_UserCaptureManager.OnFrontManaged -= () => { };
            m_UserCaptureManager.OnSideManaged -= () => { };
            m_UserCaptureManager.OnHeadManaged -= OnHeadManaged;
            m_UserCaptureScreen.OnDone -= onDone;
            Debug.Log("ASD blip ftue ended");
        }

        public void Done()
        {
            // Checks the username first, then the height as a whole number. A height such as
            // "170.5" or an empty field fails int.TryParse and shows the second message, leaving
            // User.Current untouched.
            if (usernameInput.text.IsNullOrEmpty())
            {
                m_Message.text = "Please Enter a userName";
            }
            else if (int.TryParse(heightInput.text, out int height))
            {
                User.Current.height = height;
                User.Current.username = usernameInput.text;
                User.Current.hairColor = GetHairColor();
                // The slider color is stored with its alpha forced to 1.
                User.Current.hairColor.a = 1;
                // The hair id comes from what the Dresser is wearing, which may be a tile picked
                // in PopulateHairs.
                User.Current.hairId = AvatarManager.Dresser.Worn[AvatarClothType.Hair].id;

                // Written to storage before OnDone listeners run.
                UserUtility.WriteCurrentUser();
                OnDone.Invoke();
                gameObject.Hide();
                CameraSetup.Instance.EnablePrimaryCamera();
                // Sent only once the name and height are valid.
                API.SetHeightAndUsername(User.Current.height, User.Current.username);
            }
            else
            {
                m_Message.text = "Please enter a username and a valid height. (cms)";
            }
        }



        /// <summary>
        /// Clears the container, then adds one tile per entry.
        /// </summary>
        void PopulateHairs()
        {
            // Destroy removes the old tiles at the end of the frame, so they still exist while the
            // new ones are added.
            foreach (Transform child in hairContainer)
                Destroy(child.gameObject);
            foreach (var entry in Hairs)
            {
                var newTile = Instantiate(hairTile, hairContainer);
                var tile = newTile.GetComponent<GenericTile>();
                tile.GetImage(0).sprite = entry.sprite;
                // Each button captures its own entry, so a click instantiates that prefab, wears
                // it under its id and reapplies the slider color.
                tile.GetButton(0).onClick.AddListener(() =>
                {
                    var prefab = Instantiate(entry.prefab);
                    AvatarManager.Dresser.WearHair(entry.id, prefab);
                    SetHairColor();
                });
            }
        }

        void SetHairColor()
        {
            AvatarManager.Dresser.SetColor(GetHairColor(), AvatarClothType.Hair);
        }

        Color GetHairColor()
        {
            // The hue slider gives a base color, which the darkness slider then adjusts.
            var hueColor = Utilities.ColorFromFloat(hairColorSlider.value);
            var color = Utilities.SetColorDarkness(hueColor, hairDarknessSlider.value);
            return color;
        }
    }
}
