/*
 * Runs a new user from gender choice through the three capture steps to name and height, and
 * starts a returning user again. Each step checks screens, server records and local files.
 * MainSceneTest feeds every test the same generated camera photo. It also offers helpers to
 * onboard as a person would, read a server record under its lock, and read a bone's scale or an
 * object's visibility. A bone scale equal to Vector3.one means the body has not been scaled from
 * measurements.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Welridor.Avatar;
using Welridor.Example;
using Xunit;

namespace Welridor.Tests
{
    /// <summary>
    /// What the main scene's start, onboarding, profile and settings tests share: a camera that
    /// sees a photo, onboarding as a person does it, and a later launch of the app.
    /// </summary>
    public abstract class MainSceneTest : AppTest
    {
        /// <summary>
        /// Static, so the photo is made once and shared by every test of every derived class.
        /// </summary>
        static readonly string Photo = MakePhoto();

        protected MainSceneTest(ServerFixture server) : base(server)
        {
            // Set in the constructor, so the camera shows the photo before any test step.
            Devices.CameraImage = Photo;
        }

        static string MakePhoto()
        {
            var tex = new Texture2D(60, 80);
            // A 60 by 80 gradient: column i % 60 over 60 gives red, row i / 60 over 80 gives
            // green, and blue stays 0.5; pixel 61 is column 1, row 1, so its red is 1/60 and its
            // green is 1/80.
            tex.SetPixels(Enumerable.Range(0, 60 * 80).Select(i => new Color(i % 60 / 60f, i / 60 / 80f, 0.5f)).ToArray());
            // A new GUID in the name keeps separate runs from sharing a file.
            var path = Path.Combine(Path.GetTempPath(), "welridor-camera-" + System.Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(path, tex.EncodeToPNG());
            return path;
        }


        /// <summary>A new user signs in and onboards: gender, three snaps (or two skips), name and height.</summary>
        protected void Onboard(bool photos = true)
        {
            // The first Done accepts the gender screen's choice, which the tests below show is
            // female unless changed.
            SignIn(returning: false);
            Run("click DoneButton");
            foreach (var _ in Enumerable.Range(0, photos ? 3 : 0)) Run("click SnapButton");
            // Two skips end capture: the selfie skip moves on to the front photo, and skipping
            // that finishes with no photos.
            if (!photos) { Run("click SkipButton"); Run("click SkipButton"); }
            Run("type usernameInput Ann");
            Run("type heightInput 170");
            Run("click CustomizationScreen/DoneButton");
        }


        protected static UserRecord ServerUser(string email)
        {
            lock (ServerState.Current) return ServerState.Current.users[email];
        }

        protected static Vector3 Bone(string path)
        {
            // Measurement scaling changes local scale, so comparing the result with Vector3.one
            // shows whether the body was scaled.
            return Commands.Find(path, true).transform.localScale;
        }

        protected static bool Shown(string name)
        {
            // activeInHierarchy is false when any parent is inactive, so a screen under a hidden
            // parent counts as not shown.
            return Commands.Find(name, true).activeInHierarchy;
        }
    }

    public class OnboardingTests : MainSceneTest
    {
        public OnboardingTests(ServerFixture server) : base(server)
        {
        }

        [Fact]
        public void NewUserOnboardsFromGenderToAvatar()
        {
            SignIn(returning: false);
            Assert.True(Shown("GenderScreen"));
            Run("click MaleButton");
            // Male then female leaves female, which the gender saved on the server confirms.
            Run("click FemaleButton");
            var capture = Run("click DoneButton");
            Assert.Equal("female", ServerUser(Email).gender);
            Assert.Contains("header \"Step 1 / 3 - Selfie Mode\"", capture);
            // The feed shows the 60x80 generated photo, so the camera image reached the capture
            // screen.
            Assert.Contains("feedDisplay [picture 60x80]", capture);

            Run("click SnapButton");
            Run("click SnapButton");
            // The third snap, the side, completes capture and opens customization with default
            // clothes and the captured head.
            var screen = Run("click SnapButton");
            Assert.Contains("FemaleAvatar wears: Bottoms=default, Tops=default, Shoes=", screen);
            Assert.Contains("Head=head", screen);
            Assert.Contains("CustomizationScreen", screen);
            // Capture stores a head mesh and front measurements under the user's email.
            Assert.True(File.Exists(PathUtility.ToHeadMesh(Email)));
            Assert.True(File.Exists(PathUtility.ToFrontPhysiqueJson(Email)));
            // Scaled when the side answer comes after the front one, else by AvatarPhysique 5 s on.
            Run("wait 5");
            Assert.NotEqual(Vector3.one, Bone("FemaleAvatar/LeftArm"));

            Run("type usernameInput Ann");
            Run("type heightInput 170");
            // A valid name and a whole height close the screen, clear the server's new-user flag
            // and write the name to the profile file.
            Assert.DoesNotContain("CustomizationScreen", Run("click CustomizationScreen/DoneButton"));
            Assert.False(ServerUser(Email).IsNew);
            Assert.Equal("Ann", JObject.Parse(File.ReadAllText(PathUtility.ToProfileJson(Email)))["username"]);
        }

        [Fact]
        public void AskingForTheCameraOpensOneFeed()
        {
            SignIn(returning: false);
            // The permission is answered while the capture screen shows.
            UniAndroidPermission.Granted.Remove(AndroidPermission.CAMERA);
            Find("UserCaptureScreen").SetActive(true);
            Assert.Contains("feedDisplay [picture 60x80]", Run("click DoneButton"));
            // A single camera-opening log line shows the feed was started once.
            Assert.Single(Debug.Logged, l => l.Contains("time to open up camera"));
        }

        [Fact]
        public void ANewUsersDefaultHairComesBackOnCancelInTheHairShop()
        {
            Onboard(photos: false);
            Run("click HairShop");
            Run("click HairShopPopulator/Tile#3");
            Assert.Contains("Hair=default", Run("click HairShopPopulator/cancelButton"));
            Relaunch();
            Assert.Contains("Hair=default", Run("show AvatarManager"));
        }

        [Fact]
        public void CaptureSkipsAndFlipsAndTheSlidersRecolourTheHair()
        {
            SignIn(returning: false, female: false);
            Run("click MaleButton");
            Run("click DoneButton");
            var outline = Commands.Find("outlineDisplay", true).GetComponent<Image>();
            Run("click FlipButton");
            // On the selfie step, flipping keeps the face outline.
            Assert.Equal("faceOutline", outline.sprite.name);

            // A skipped selfie moves on to the front; flipping swaps the front outline.
            Assert.Contains("\"Step 2 / 3 - Frontal\"", Run("click SkipButton"));
            Assert.Equal("maleFrontOutlines0", outline.sprite.name);
            Run("click FlipButton");
            Assert.Equal("maleFrontOutlines1", outline.sprite.name);

            // Skipping the front finishes with no photos: no head, no measurements, defaults worn.
            var screen = Run("click SkipButton");
            Assert.Contains("MaleAvatar wears: Bottoms=default, Tops=default, Shoes=", screen);
            // No selfie, so no head part is worn and no capture files exist.
            Assert.DoesNotContain("Head=", screen);
            Assert.False(File.Exists(PathUtility.ToHeadMesh(Email)));
            Assert.False(File.Exists(PathUtility.ToFrontPhysiqueJson(Email)));
            Assert.Contains("hairContainer", screen);

            // The worn hair entry is read once; each slider must change its colour, and the last
            // check ties that colour to the first renderer's material.
            var hair = AvatarManager.Dresser.Worn[AvatarClothType.Hair];
            var before = hair.color;
            Run("set hairColorSlider 0.3");
            var hue = hair.color;
            Run("set hairDarknessSlider 0.5");
            Assert.NotEqual(before, hue);
            Assert.NotEqual(hue, hair.color);
            Assert.Equal(hair.color, hair.gameObjects[0].GetComponentInChildren<Renderer>().material.color);
        }

        [Fact]
        public void CustomizationNeedsANameAndAWholeHeight()
        {
            SignIn(returning: false);
            Run("click DoneButton");
            Run("click SkipButton");
            Run("click SkipButton");

            // An empty name is refused first, with its own message.
            Assert.Contains("\"Please Enter a userName\"", Run("click CustomizationScreen/DoneButton"));
            Run("type usernameInput Ann");
            Run("type heightInput 170.5");
            // 170.5 fails the whole-number height check, so the server record stays new and the
            // screen stays open.
            Assert.Contains("\"Please enter a username and a valid height. (cms)\"", Run("click CustomizationScreen/DoneButton"));
            Assert.True(ServerUser(Email).IsNew);
            Assert.True(Shown("CustomizationScreen"));

            Run("type heightInput 170");
            Run("click CustomizationScreen/DoneButton");
            Assert.False(Shown("CustomizationScreen"));
            // An accepted height goes both to the server and to the profile file.
            Assert.Equal(170, ServerUser(Email).height);
            var saved = JObject.Parse(File.ReadAllText(PathUtility.ToProfileJson(Email)));
            Assert.Equal(170, (int)saved["height"]);
            // The saved hair colour carries a full alpha of 1.
            Assert.Equal(1f, (float)saved["hairColor"]["a"]);
        }

        [Fact]
        public void ReturningUserGetsTheirAvatarAndCloset()
        {
            Onboard();
            // The local cart is written before the relaunch, and the local wardrobe gets a stale
            // entry that the server's closet must replace.
            File.WriteAllText(LocalPaths.Cart(Email), "[{\"clothId\":\"female_tops_top_tank\",\"genId\":\"g1\",\"material\":\"cotton\"}]");
            File.WriteAllText(LocalPaths.Wardrobe(Email), "[{\"defaultClothId\":\"stale\",\"genClothId\":\"stale_1\"}]");
            lock (ServerState.Current)
            {
                ServerUser(Email).closet.Add(new WardrobeRecord { defaultClothId = "female_tops_top_tank", genClothId = "g2", materialName = "silk" });
                // Only the female hair becomes a Hairs entry, and its id loses the colour suffix.
                ServerUser(Email).ownedHair.AddRange(new[] { "female_hair_pixie_ff0000", "male_hair_buzz_00ff00" });
            }

            Relaunch();
            var screen = Run("show");
            Assert.Contains("FemaleAvatar wears: Tops=default, Bottoms=default, Shoes=", screen);
            Assert.Contains("Head=head", screen);
            Assert.DoesNotContain("MaleAvatar", screen);
            // A returning user skips both the tips loading panel and the gender screen.
            Assert.DoesNotContain("TipsLoadingPanel", screen);
            Assert.DoesNotContain("GenderScreen", screen);
            Assert.Equal("g1", Assert.Single(Closet.Cart).genId);
            Assert.Equal("g2", Assert.Single(Closet.Wardrobe).genClothId);
            Assert.Equal("female_hair_pixie", Assert.Single(Closet.Hairs).id);
            // The stale wardrobe is replaced on disk as well as in memory.
            Assert.DoesNotContain("stale", File.ReadAllText(LocalPaths.Wardrobe(Email)));

            // The body is scaled from the stored measurements 5 s after the avatar appears.
            Run("wait 5");
            Assert.NotEqual(Vector3.one, Bone("FemaleAvatar/LeftArm"));

            // The global events are hooked: a cloth tile opens the cloth creator.
            Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            Assert.Contains("ClothCreatorScreen", Run("click Tile#1"));
        }

        [Fact]
        public void ReturningMaleWithoutMeasurementsKeepsHisBody()
        {
            SignIn(returning: true, female: false);
            Run("wait 5");
            var screen = Run("show");
            Assert.Contains("MaleAvatar wears: Tops=default, Bottoms=default, Shoes=", screen);
            Assert.DoesNotContain("Head=", screen);
            // After the 5 seconds in which scaling would run, a man with no stored measurements
            // keeps his arm at scale one.
            Assert.Equal(Vector3.one, Bone("MaleAvatar/LeftArm"));
            Assert.Empty(Closet.Wardrobe);
        }
    }
}
