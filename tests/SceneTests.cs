/*
 * Exercises the GIF capture scene, the camera controls, touch input, the VR switch and audio
 * through the same command runner. The tests check scene load state, which components are enabled,
 * animator state from "show" output, the server user record and the mail outbox. The GIF tests
 * depend on the main camera, light and canvas raycaster being disabled while the GifLyf scene is
 * open and re-enabled when it closes, which MainViewOn checks. The touch test changes
 * Application.platform and restores it in a finally block, so later tests still run as desktop.
 */
using System.IO;
using System.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using Welridor.Example;
using Xunit;

namespace Welridor.Tests
{
    /// <summary>The GIF scene, the camera controls, VR and sound.</summary>
    public class SceneTests : AppTest
    {
        public SceneTests(ServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// The first line of the "show" output holds the avatar's animator description.
        /// </summary>
        static string Playing(string avatar) { return Run("show " + avatar).Split('\n')[0]; }

        /// <summary>
        /// True only when all three main-view components are enabled; the GIF scene turns them off
        /// while it is open.
        /// </summary>
        static bool MainViewOn()
        {
            return Find("PrimaryCamera").GetComponent<Camera>().enabled && Find("Directional Light").GetComponent<Light>().enabled
                && Find("Canvas").GetComponent<GraphicRaycaster>().enabled;
        }

        static UserRecord ServerUser(string email)
        {
            // Takes the lock on ServerState.Current, so the lookup cannot interleave with other
            // code holding that lock, and throws if the email has no record.
            lock (ServerState.Current) return ServerState.Current.users[email];
        }

        /// <summary>
        /// Mail sent to a user is read back from a text file named after the email in the server
        /// data folder's outbox.
        /// </summary>
        string Mail() { return File.ReadAllText(Path.Combine(ServerState.Current.DataFolder, "outbox", Email + ".txt")); }

        // Opens the GIF scene, dances and records: the clip goes to the server and the buy panel shows.
        string RecordGif(string dance)
        {
            // The wait is needed because clicking GifOpen straight after sign-in does not load the
            // GifLyf scene.
            Run("wait 2");
            Run("click GifOpen");
            Run("click " + dance);
            Run("click CaptureGifButton");
            // The three-second wait lets recording and saving finish before the buy panel is
            // checked.
            return Run("wait 3");
        }

        [Fact]
        public void GifIsRecordedSavedAndItsPurchaseFailsWithoutCoins()
        {
            SignIn();
            // An immediate click leaves GifLyf unloaded; the same click after a two-second wait
            // opens it.
            Assert.Contains("GifOpen", Run("click GifOpen"));
            Assert.False(SceneManager.GetSceneByName("GifLyf").isLoaded);

            Run("wait 2");
            Run("click GifOpen");
            Assert.False(MainViewOn());
            foreach (var dance in new[] { "punchingbag", "sillydance", "macarenadance", "mmakick" })
            {
                // Each dance is started from a turned avatar to show that choosing a dance resets
                // its rotation to identity.
                Find("FemaleAvatar").transform.localRotation = Quaternion.Euler(0, 90, 0);
                Run("click " + dance);
                Assert.Contains("[animator FemaleGifFlat playing " + dance + "]", Playing("FemaleAvatar"));
                Assert.Equal(Quaternion.identity, Find("FemaleAvatar").transform.localRotation);
            }
            Run("click CaptureGifButton");
            var screen = Run("wait 3");
            Assert.Contains("Question \"Buy this GIF? It is emailed to you.\"", screen);
            Assert.DoesNotContain("CaptureGifButton", screen);
            // The server keeps the zipped 0.gif; the local copies are gone once it is saved.
            var saved = Assert.Single(ServerUser(Email).gifs);
            // "PK" is the ZIP file signature, which shows the server keeps the zipped clip.
            Assert.Equal("PK", File.ReadAllText(saved).Substring(0, 2));
            Assert.False(File.Exists(LocalPaths.GifPath(Email)));

            // No starts over; Yes with no coins fails and closes the scene.
            Assert.Contains("CaptureGifButton", Run("click NoButton"));
            Run("click CaptureGifButton");
            Run("wait 3");
            Assert.Contains("message \"Purchase failed!\"", Run("click YesButton"));
            Assert.False(SceneManager.GetSceneByName("GifLyf").isLoaded);
            Assert.True(MainViewOn());
            Assert.Contains("[animator FemaleAvatar playing idle]", Playing("FemaleAvatar"));
            // The second recording is also saved on the server even though its purchase failed, so
            // the count is 2 and the coins stay at 0.
            Assert.Equal(2, ServerUser(Email).gifs.Count);
            Assert.Equal(0, ServerUser(Email).coins);
        }

        [Fact]
        public void AManBuysHisGifWithCoinsAndGetsItByMail()
        {
            SignIn(female: false);
            // The user starts with 500 coins and ends with 301, so the purchase costs 199.
            ServerState.Credit(Email, 500);
            RecordGif("sillydance");
            Assert.Contains("[animator MaleGif playing sillydance]", Playing("MaleAvatar"));

            Assert.Contains("message \"Please check your Email for your purchased GIF!\"", Run("click YesButton"));
            Assert.Equal(301, ServerUser(Email).coins);
            // The mail names the most recently saved GIF.
            Assert.Contains("Your GIF is attached: " + ServerUser(Email).gifs.Last(), Mail());
            Assert.True(MainViewOn());
            Assert.Contains("[animator MaleAvatar playing idle]", Playing("MaleAvatar"));

            // Closing without buying also hands the avatar back.
            RecordGif("mmakick");
            Run("click closeButton");
            Assert.False(SceneManager.GetSceneByName("GifLyf").isLoaded);
            Assert.True(MainViewOn());
            Assert.Contains("[animator MaleAvatar playing idle]", Playing("MaleAvatar"));
        }

        [Fact]
        public void AGifThatCannotBeSavedSaysSoAndLiftsTheLoadingScreen()
        {
            SignIn();
            // A directory at the GIF file path makes saving fail, and the error path must still
            // hide the loading screen.
            Directory.CreateDirectory(LocalPaths.GifPath(Email));
            Assert.Contains("message \"Sorry! There was some issue creating your GIF. Please try again!\"", RecordGif("sillydance"));
            Assert.False(Find("loadingGO").activeSelf);
        }

        [Fact]
        public void KeysZoomLiftPitchAndOrbitTheCamera()
        {
            SignIn();
            var orbiter = Live<CameraOrbiter>();
            var pivot = Find("CameraPivot").transform;
            var rotator = Live<CameraRotator>();
            float yaw = orbiter.yaw, distance = orbiter.distance;

            // Holding Q moves the camera out; after 30 seconds the distance is capped between 5.9
            // and 6.
            Run("key Q down");
            Run("wait 1");
            Assert.True(orbiter.distance > distance);
            Run("wait 30");
            Run("key Q up");
            Assert.InRange(orbiter.distance, 5.9f, 6f);

            // Far out, the vertical axis pitches (up to its bound) and hardly lifts; close in it lifts.
            Run("axis Vertical 1");
            Run("wait 2");
            Run("axis Vertical 0");
            // The pitch stops at its bound of 30 degrees, which reads as 330 on the camera's local
            // x angle.
            Assert.Equal(30f, rotator.currAngle);
            Assert.Equal(330f, Find("PrimaryCamera").transform.localEulerAngles.x, 1);
            Assert.InRange(pivot.position.y, 1.2f, 1.3f);
            // Holding E draws the camera in to a distance between 1 and 1.1.
            Run("key E down");
            Run("wait 30");
            Run("key E up");
            Assert.InRange(orbiter.distance, 1f, 1.1f);
            Run("axis Vertical -1");
            Run("wait 2");
            Run("axis Vertical 0");
            // Close in, the negative vertical axis lowers the pivot to 0.6 and leaves the pitch
            // near its bound.
            Assert.Equal(0.6f, pivot.position.y, 3);
            Assert.InRange(rotator.currAngle, 29f, 30f);

            Run("axis Horizontal 2");
            Run("axis Horizontal 0");
            Assert.True(orbiter.yaw > yaw);

            // Full and Half ease the camera's yaw towards 2 and -25 degrees.
            var setup = Live<CameraSetup>();
            Run("call CameraSetup.SetToHalf");
            Run("wait 2");
            Assert.Equal(-25f, setup.angle, 1);
            Run("call CameraSetup.SetToFull");
            Run("wait 2");
            Assert.Equal(2f, setup.angle, 1);
            // Enabling the secondary camera turns the primary one off, and enabling the primary
            // turns the secondary off again.
            Run("call CameraSetup.EnableSecondaryCamera");
            var cameras = Run("show CameraSetup");
            Assert.Contains("PrimaryCamera [camera off]", cameras);
            Assert.Contains("SecondaryCamera [camera at", cameras);
            Run("call CameraSetup.EnablePrimaryCamera");
            Assert.Contains("SecondaryCamera [camera off]", Run("show CameraSetup"));
        }

        [Fact]
        public void TouchesMoveTheCameraOnlyOnAPhoneAndNotOverTheUi()
        {
            SignIn();
            var orbiter = Live<CameraOrbiter>();
            var pivot = Find("CameraPivot").transform;
            var rotator = Live<CameraRotator>();
            float yaw = orbiter.yaw, distance = orbiter.distance;
            try
            {
                // On the desktop touches do nothing; the keys do nothing on a phone.
                Run("touch 500,1000,40,30");
                Assert.Equal(yaw, orbiter.yaw);
                // On Android the keys stop working; the platform is reset to LinuxPlayer in the
                // finally block.
                Application.platform = RuntimePlatform.Android;
                Run("key Q down");
                Run("wait 1");
                Run("key Q up");
                Assert.Equal(distance, orbiter.distance);

                // A horizontal drag of 40 turns yaw by -4 degrees and a vertical drag of 30 raises
                // the pitch to 3, so both use 0.1 degree per unit, and the pitch drag also lifts
                // the pivot above 1.2.
                Run("touch 500,1000,40,0");
                Assert.Equal(yaw - 4f, orbiter.yaw, 3);
                Run("touch 500,1000,0,30");
                Assert.Equal(3f, rotator.currAngle, 3);
                Assert.True(pivot.position.y > 1.2f);
                // A bare "touch" lifts all fingers, so the next gesture starts fresh.
                Run("touch");

                // Spreading two fingers brings the camera in, pinching sends it out.
                Run("touch 400,1000,-50,0 700,1000,50,0");
                Assert.True(orbiter.distance < distance);
                distance = orbiter.distance;
                Run("touch 400,1000,50,0 700,1000,-50,0");
                Assert.True(orbiter.distance > distance);
                Run("touch");

                // A finger over the UI, or a selected UI object, leaves the camera alone.
                EventSystem.current.PointersOverUI.Add(0);
                Run("touch 500,1000,40,0");
                Assert.Equal(yaw - 4f, orbiter.yaw, 3);
                EventSystem.current.PointersOverUI.Clear();
                EventSystem.current.SetSelectedGameObject(Find("GifOpen"));
                Run("touch 500,1000,40,0");
                Assert.Equal(yaw - 4f, orbiter.yaw, 3);
                EventSystem.current.SetSelectedGameObject(null);
                // With no UI selection the same drag works again, taking the yaw to yaw - 8.
                Run("touch 500,1000,40,0");
                Assert.Equal(yaw - 8f, orbiter.yaw, 3);
            }
            finally
            {
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
        }

        [Fact]
        public void VrIsAskedForThenCardboardRunsUntilEscape()
        {
            SignIn();
            // Declining leaves the VR camera inactive and XR disabled.
            Assert.Contains("message \"Want to switch to VR?\"", Run("call VrSwitch.SwitchToVr"));
            Run("click noButton");
            Assert.False(Find("VRCamera").activeSelf);
            Assert.False(XRSettings.enabled);

            // Accepting activates the VR camera, hides the normal camera rig and loads the
            // cardboard device.
            Run("call VrSwitch.SwitchToVr");
            Run("click yesButton");
            Assert.True(Find("VRCamera").activeSelf);
            Assert.False(Find("CameraRig").activeSelf);
            Assert.Equal("cardboard", XRSettings.loadedDeviceName);
            Assert.True(XRSettings.enabled);

            // Escape undoes the switch: the camera rig is back and XR is disabled.
            Run("key Escape");
            Assert.False(Find("VRCamera").activeSelf);
            Assert.True(Find("CameraRig").activeSelf);
            Assert.Equal("", XRSettings.loadedDeviceName);
            Assert.False(XRSettings.enabled);
        }

        [Fact]
        public void SoundsPlayByNameOrIndexAndMusicAndEffectsAreSet()
        {
            Open("Account");
            var sfx = Find("sfxAudioSource").GetComponent<AudioSource>();
            var music = Find("musicAudioSource").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);

            // PlaySFX looks clips up by name and reports unknown names as an error.
            Run("call AudioManager.PlaySFX SignIn");
            Assert.Equal("SignIn", sfx.LastOneShot.name);
            Assert.Contains("Error: No entry named Nope", Run("call AudioManager.PlaySFX Nope"));
            // PlaySfx takes an index; 4 plays PurchaseComplete, while 99 and -1 play nothing, so
            // the last one-shot is unchanged.
            Run("call AudioManager.PlaySfx 4");
            Assert.Equal("PurchaseComplete", sfx.LastOneShot.name);
            Run("call AudioManager.PlaySfx 99");
            Run("call AudioManager.PlaySfx -1");
            Assert.Equal("PurchaseComplete", sfx.LastOneShot.name);

            Run("call AudioManager.SetMusicVolume 0.5");
            Run("call AudioManager.SetSFXVolume 0.25");
            // Turning music off stops playback but keeps the volume of 0.5 for when it is turned
            // back on.
            Run("call AudioManager.ToggleMusic off");
            Assert.Contains("musicAudioSource [sound stopped, volume 0.5]", Run("show AudioManager"));
            Run("call AudioManager.ToggleMusic on");
            Assert.True(music.isPlaying);
            Assert.Equal(0.25f, sfx.volume);
        }
    }
}
