/*
 * Drives the profile and settings screens through text commands run against the main scene. Each
 * test signs in or onboards first, fills inputs with "type" or "set", invokes screen methods with
 * "call", and then checks the returned screen text together with the server user record and the
 * files on disk. Order matters within a test: a typed value must be in place before the update
 * call that reads it, and a prompt must be open before its yes or no button is clicked.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Welridor.Example;
using Xunit;

namespace Welridor.Tests
{
    public class ProfileSettingsTests : MainSceneTest
    {
        public ProfileSettingsTests(ServerFixture server) : base(server)
        {
        }

        static AudioSource Source(string name)
        {
            return Commands.Find(name, true).GetComponent<AudioSource>();
        }

        [Fact]
        public void ProfileShowsAndUpdatesNameAndHeightThenSignsOut()
        {
            SignIn();
            var profile = Run("click Profile");
            Assert.Contains("Username \"Ann\"", profile);
            Assert.Contains("Height \"170 cms.\"", profile);

            // The typed name is read by UpdateUserName, and the screen returned by that call
            // already shows the new name.
            Run("type UsernameInput Anna");
            var screen = Run("call ProfileScreen.UpdateUserName");
            Assert.Contains("\"Congratulations, your username has been updated to Anna\"", screen);
            Assert.Contains("Username \"Anna\"", screen);
            Run("type HeightInput 172");
            screen = Run("call ProfileScreen.UpdateHeight");
            Assert.Contains("\"We have updated your height to 172 cms\"", screen);
            Assert.Contains("Height \"172 cms.\"", screen);
            // The change must reach both the server record and the local profile JSON, not only
            // the displayed text.
            Assert.Equal("Anna", ServerUser(Email).avatarName);
            Assert.Equal(172, ServerUser(Email).height);
            Assert.Equal(172, (int)JObject.Parse(File.ReadAllText(PathUtility.ToProfileJson(Email)))["height"]);
            Run("call API.SetHeightAndUsername 173");
            Assert.Contains("Log: API handed: True", Debug.Logged);

            // Signing out first asks for confirmation; No leaves the main scene loaded, and only
            // Yes moves to the account screen and deletes the remember file.
            Assert.Contains("\"Are you sure you want to sign out?\"", Run("call ProfileScreen.SignOut"));
            Run("click noButton");
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            Run("call ProfileScreen.SignOut");
            Assert.Contains("AccountScreen", Run("click yesButton"));
            Assert.False(File.Exists(LocalPaths.RememberJson));
        }

        [Fact]
        public void UpdateLookSetsTheFaceOrTheMeasurements()
        {
            // Right after onboarding without photos, in the same run.
            Onboard(photos: false);
            Run("click Profile");
            // UpdateLook opens a three-step capture that starts with the selfie.
            Assert.Contains("\"Step 1 / 3 - Selfie Mode\"", Run("call ProfileScreen.UpdateLook"));
            // A selfie followed by skipping the remaining steps updates only the face: the head is
            // swapped, the customization screen is not opened and the head mesh is written.
            Run("click SnapButton");
            var screen = Run("click SkipButton");
            Assert.Contains("\"Face Updated!\"", screen);
            Assert.Contains("Head=head", screen);
            Assert.DoesNotContain("CustomizationScreen", screen);
            Assert.True(File.Exists(PathUtility.ToHeadMesh(Email)));

            // A front shot without a side one fails; with both the bones are scaled.
            Run("call ProfileScreen.UpdateLook");
            // Skipping the selfie and snapping only the front shot leaves the LeftArm bone at its
            // unscaled Vector3.one.
            Run("click SkipButton");
            Run("click SnapButton");
            Assert.Contains("\"Measurement update failed. Please try again.\"", Run("click SkipButton"));
            Assert.Equal(Vector3.one, Bone("FemaleAvatar/LeftArm"));
            Run("call ProfileScreen.UpdateLook");
            Run("click SkipButton");
            Run("click SnapButton");
            Assert.Contains("\"Measurements updated!\"", Run("click SnapButton"));
            Assert.NotEqual(Vector3.one, Bone("FemaleAvatar/LeftArm"));
            Assert.True(File.Exists(PathUtility.ToFrontPhysiqueJson(Email)));

            // A height that is no number saves nothing.
            Run("type HeightInput tall");
            Assert.Contains("\"Please enter a valid height. (cms)\"", Run("call ProfileScreen.UpdateHeight"));
            // After the invalid input the server still holds the onboarding height of 170.
            Assert.Equal(170, ServerUser(Email).height);
        }

        [Fact]
        public void SettingsSetTheVolumesAndAreSavedOnClose()
        {
            SignIn();
            var screen = Run("click Settings");
            // Fresh settings start with full music volume and the mascot switch off.
            Assert.Contains("musicSlider [slider 1]", screen);
            Assert.Contains("MascotSwitch [toggle off]", screen);

            Run("set musicSlider 0.4");
            Run("set sfxSlider 0.6");
            Assert.Equal(0.4f, Source("musicAudioSource").volume);
            Assert.Equal(0.6f, Source("sfxAudioSource").volume);
            // Turning music off zeroes the source volume and locks the slider, but the slider
            // value of 0.4 is kept and comes back when music is turned on again.
            Run("set musicToggle off");
            Assert.Equal(0f, Source("musicAudioSource").volume);
            Assert.False(Commands.Find("musicSlider", true).GetComponent<Slider>().interactable);
            Run("set musicToggle on");
            Assert.Equal(0.4f, Source("musicAudioSource").volume);
            Run("set MascotSwitch on");
            Assert.True(User.Current.isFemaleMascot);
            Run("set sfxToggle off");

            // The settings file is written on CloseWindow, and Relaunch shows the values being
            // read back from it.
            Run("call SettingsScreen.CloseWindow");
            Assert.Equal(0.4f, (float)JObject.Parse(File.ReadAllText(LocalPaths.Settings))["MusicVolume"]);
            Relaunch();
            var settings = Run("click Settings");
            Assert.Contains("sfxSlider [slider 0.6]", settings);
            Assert.Contains("sfxToggle [toggle off]", settings);
            Assert.Contains("musicToggle [toggle on]", settings);

            // LogOut has the same effect as the profile sign-out: account screen shown and
            // remember file removed.
            Assert.Contains("AccountScreen", Run("call SettingsScreen.LogOut"));
            Assert.False(File.Exists(LocalPaths.RememberJson));
        }

        [Fact]
        public void ReferralCodeNeedsAHeadAndAKnownCode()
        {
            // Without a head mesh the referral code is refused before the code itself is checked.
            SignIn();
            Run("click Settings");
            Run("type ReferralInput WELCOME2024");
            Assert.Contains("\"Please create your personalized avatar to submit referral code. Go to Profile -> Update Look\"",
                Run("call SettingsScreen.SendReferralCode"));

            // Any file at the head mesh path, even a single vertex line, is enough to pass the
            // avatar check.
            File.WriteAllText(PathUtility.ToHeadMesh(Email), "v 0 0 0");
            Assert.Contains("\"Success: Your referral code is submitted!\"", Run("call SettingsScreen.SendReferralCode"));
            // Once the avatar check passes, an unknown code is rejected with its own error.
            Run("type ReferralInput NOPE");
            Assert.Contains("\"Error: Please enter a valid code.\"", Run("call SettingsScreen.SendReferralCode"));
        }
    }
}
