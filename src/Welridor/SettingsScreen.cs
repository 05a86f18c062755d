/*
 * Settings window that loads audio preferences from a JSON file in Start and falls back to
 * full-volume defaults if reading or parsing throws. It shows them on the sliders and toggles and
 * wires listeners that apply changes to AudioManager and the shared Settings object. Closing the
 * window writes that object back. It also logs out and submits a referral code once the user has a
 * head mesh.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;

namespace Welridor
{
    public class SettingsScreen : Window
    {
        [SerializeField] private Slider musicSlider;
        [SerializeField] private Slider sfxSlider;

        [SerializeField] private Toggle musicToggle;
        [SerializeField] private Toggle sfxToggle;

        [SerializeField] private InputField ReferralInput;

		[SerializeField] private Toggle MascotSwitch;

		private Settings settings = new Settings();

        private void Start()
        {
            try
            {
                settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(LocalPaths.Settings));
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            // Values are set before any listener is added, so loading them does not fire the
            // handlers.
            musicSlider.value = settings.MusicVolume;
            sfxSlider.value = settings.SfxVolume;

            sfxToggle.isOn = settings.Sfx;
            musicToggle.isOn = settings.Music;

			// Female users start with the switch off, and all others with it on.
			if (User.Current.isFemale)
					MascotSwitch.isOn = false;
			else
					MascotSwitch.isOn = true; // default is boy

			musicSlider.onValueChanged.AddListener((value) =>
            {
                OnMusicSliderValueChanged(value);
            });

            sfxSlider.onValueChanged.AddListener((value) =>  
            {
                OnSfxSliderVakueChanged(value);
            });

            musicToggle.onValueChanged.AddListener((state) =>
            {
                // Turning music off sends volume 0 but keeps MusicVolume, so switching back on
                // restores, say, 0.6 rather than 0. The slider stays locked while off.
                AudioManager.Instance.SetMusicVolume(state ? settings.MusicVolume : 0);
                musicSlider.interactable = state;
                settings.Music = state;
            });
            sfxToggle.onValueChanged.AddListener((state) => 
            {
                AudioManager.Instance.SetSFXVolume(state ? settings.SfxVolume : 0);
                sfxSlider.interactable = state;
                settings.Sfx = state;
            });

			MascotSwitch.onValueChanged.AddListener((state) =>
			{
				MascotConfig.ChangeMascot(state);
			});

        }

        public void OnMusicSliderValueChanged(float value)
        {
            AudioManager.Instance.SetMusicVolume(value);
            settings.MusicVolume = value;
        }

        public void OnSfxSliderVakueChanged(float value)
        {
            AudioManager.Instance.SetSFXVolume(value);
            settings.SfxVolume = value;
        }

        public override void OnWindowClose()
        {
            Save();
        }

        public void LogOut()
        {
            // Unlike ProfileScreen.SignOut, this asks for no confirmation and does not unload
            // MainScene first.
            UserUtility.ForgetUser();
            SceneManager.LoadScene("Account");
            ProfileScreen.Logout();
        }

        [ContextMenu("test")]
        public void JsonTest()
        {
            Save();
        }

        public void Save()
        {
            // Written with JsonUtility and read back with Json.NET, and both work on the public
            // fields of Settings.
            File.WriteAllText(LocalPaths.Settings, JsonUtility.ToJson(settings));
        }

		public void SendReferralCode()
		{
			// A referral is sent only when a head mesh file exists for the user's email. Otherwise
			// a message points to Update Look.
			if (File.Exists(PathUtility.ToHeadMesh(User.Current.email)))
			{
				StartCoroutine(SendRequest());
			}
			else
			{
				AlertBox.Instance.Show("Please create your personalized avatar to submit referral code. Go to Profile -> Update Look");
			}
		}

		/// <summary>
		/// Config.isLocal sends the request to the local server's referral endpoint instead of the
		/// hosted one.
		/// </summary>
		string ReferralUrl => Config.isLocal ? Config.LocalServer + "/api/referral/add" : "https://referral.example/api/referral/add";

		IEnumerator SendRequest()
		{
			WWWForm form = new WWWForm();
			form.AddField("referenceCode", ReferralInput.text.ToString());
			using (UnityWebRequest request = UnityWebRequest.Post(ReferralUrl, form))
			{
				yield return request.SendWebRequest();

				// Either error flag shows the invalid-code message, whether the server rejected
				// the code or the request never arrived.
				if (request.isHttpError || request.isNetworkError)
				{
					Debug.Log(request.error);
					AlertBox.Instance.Show("Error: Please enter a valid code.");
				}
				else
				{
					Debug.Log("form Upload Complete");
					AlertBox.Instance.Show("Success: Your referral code is submitted!");
				}
			}
		}
    }

    /// <summary>
    /// These defaults apply whenever the settings file is missing or unreadable, with both channels
    /// on at full volume.
    /// </summary>
    public class Settings
    {
        public float MusicVolume = 1f;
        public bool Music = true;
        public float SfxVolume = 1f;
        public bool Sfx = true;
    }
}
