/*
 * Profile window that shows and edits the stored username and height and runs two photo flows
 * through a shared UserCaptureManager. Awake creates the manager and subscribes once to the
 * capture screen's OnDone, which sends the front and side photos one after the other and applies
 * the measured physique. UpdateLook swaps in a new manager and hooks its head-done event to
 * refresh the face. Signing out forgets the user, switches to the Account scene and raises
 * OnLogout.
 */
using System;
using System.IO;
using Welridor.Avatar;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Welridor
{
    public class ProfileScreen : Window
    {
        [SerializeField] private UserCaptureScreen m_UserCaptureScreen;

        [SerializeField] private Text Username;
        [SerializeField] private InputField UsernameInput;

        [SerializeField] private Text Height;
        [SerializeField] private InputField HeightInput;

        UserCaptureManager captureManager;

        /// <summary>
        /// Static, so handlers outlive any one window, and both SignOut here and the settings
        /// log-out raise it.
        /// </summary>
        public static event Action OnLogout;

        /// <summary>
        /// Raises OnLogout for a log-out made elsewhere, so the main scene's handlers go too.
        /// </summary>
        public static void Logout()
        {
            OnLogout?.Invoke();
        }

        public override void OnWindowOpen()
        {
            SetUserName();
            SetHeight();
        }

        /// <summary>
        /// The label is always refreshed, but the server call is skipped for a null or empty name,
        /// and height goes as 0 in that call.
        /// </summary>
        public void SetUserName()
        {
            Username.text = User.Current.username;
            if (User.Current.username != null && User.Current.username!="")
                API.SetHeightAndUsername(0,User.Current.username, null);
        }

        public void SetHeight()
        {
            // A height of 170 reads "170 cms.", and the username goes to the server as null here.
            Height.text = User.Current.height.ToString() + " cms.";
            API.SetHeightAndUsername(User.Current.height,null, null);
        }

        void Awake()
        {
            captureManager = new UserCaptureManager();
            ManageMeasurement();
        }

        public void UpdateLook()
        {
            // The OnDone handler reads this field when it fires, so replacing it redirects later
            // captures to the new manager. The head handler below is attached only to this new
            // instance.
            captureManager = new UserCaptureManager();
            m_UserCaptureScreen.Open();
            captureManager.OnHeadManaged += () =>
            {
                // Either stale texture triggers deleting both, and File.Delete does nothing for a
                // path that does not exist.
                if (File.Exists(PathUtility.ToBodyTexture(User.Current.email)) || (File.Exists(PathUtility.ToNeckTexture(User.Current.email)))) 
                {
                    File.Delete(PathUtility.ToBodyTexture(User.Current.email));
                    File.Delete(PathUtility.ToNeckTexture(User.Current.email));
                    Debug.Log("deleted previous things");
                }
                Debug.Log("now Setting Head");
                AvatarManager.Dresser.SetHead(User.Current.email);
                AlertBox.Instance.Show("Face Updated!");
                LoadingScreen.Global.StopClothUpload();
            };            
        }
        
        public void ManageMeasurement()
        {
            // Subscribed from Awake. Calling this again would add a second handler, and every
            // capture would then be sent twice.
            m_UserCaptureScreen.OnDone += (selfie, front, side) => {
                // The selfie is turned anticlockwise and the body shots clockwise, and a missing
                // photo is passed on as null. The loading animation plays only when a selfie
                // exists.
                captureManager.ManageSelfie((selfie == null) ? null :selfie.RotateAntiClockWise());
                if(selfie!=null)
                    LoadingScreen.Global.PlayClothUpload();
                captureManager.ManageFront((front == null) ? null : front.RotateClockWise(), (success, data) =>
                {
                    Debug.Log(success + "---front Success---"+data);

                    // A failed front pass ends here, so the side photo is never sent.
                    if (!success)
                    {
                        AlertBox.Instance.Show("Measurement update failed. Please try again.");
                        return;
                    }
                    AlertBox.Instance.Show("Measurements almost completed. Hold on a moment.");
                    captureManager.ManageSide((side == null) ? null :side.RotateClockWise(), (successSide, dataSide) =>
                    {
                        Debug.Log(successSide + "---Side Success---"+dataSide);
                        // Reaching this callback means the front pass already succeeded, so the
                        // outcome rests on successSide. The physique takes the front and side data
                        // together.
                        if (success && successSide)
                        {
                            AlertBox.Instance.Show("Measurements updated!");
                            AvatarManager.Physique.SetCharacterPhysique(User.Current.isFemale, data, dataSide);
                        }
                        else
                        {
                            AlertBox.Instance.Show("Measurement update failed. Please try again.");
                        }
                    });
                });
            };
        }

        public void UpdateUserName()
        {
            User.Current.username = UsernameInput.text;
            UserUtility.WriteCurrentUser();
            AlertBox.Instance.Show(string.Format("Congratulations, your username has been updated to {0}", UsernameInput.text));         
            SetUserName();
        }
        public void UpdateHeight()
        {
            // Empty or non-numeric text is refused with a message, and nothing is saved then.
            HeightInput.contentType = InputField.ContentType.IntegerNumber;
            if (!int.TryParse(HeightInput.text, out int height)) { AlertBox.Instance.Show("Please enter a valid height. (cms)"); return; }
            // Any integer is accepted, so "170" stores 170 before the user is written out.
            User.Current.height = height;
            UserUtility.WriteCurrentUser();
            AlertBox.Instance.Show( string.Format("We have updated your height to {0} cms", int.Parse(HeightInput.text)));
            SetHeight();
        }

        public void SignOut()
        {
            ConfirmationBox.Instance.Show("Are you sure you want to sign out?", (confirmed) =>
            {
                if (confirmed)
                {
                    UserUtility.ForgetUser();

                    GameObject[] dontDestroyOnLoadObjects = GetDontDestroyOnLoadObjects();

                    // The Account scene loads next, and OnLogout is raised last, when the user is
                    // already forgotten.
                    SceneManager.UnloadSceneAsync("MainScene");
                    SceneManager.LoadScene("Account");

                    OnLogout?.Invoke();
                }
            });
        }

        public static GameObject[] GetDontDestroyOnLoadObjects()
        {
            GameObject temp = null;

            try
            {
                // A throwaway object is moved into the DontDestroyOnLoad scene only to get a
                // handle on that scene. It is then destroyed before the root objects are read.
                temp = new GameObject();
                DontDestroyOnLoad(temp);
                Scene dontDestroyOnLoad = temp.scene;
                DestroyImmediate(temp);
                temp = null;

                return dontDestroyOnLoad.GetRootGameObjects();
            }
            finally
            {
                // Cleans up the temporary object if anything threw before it was nulled.
                if (temp != null)
                    DestroyImmediate(temp);
            }
        }
    }
}
