/*
 * Checks small main-scene components one at a time: capture help panels, tips and loading
 * animations, FTUE highlighting and popup layering, and aspect-based layout. It also covers the
 * rotating knob, decal materials, screenshots, the cloth-creation blocker, the mascot setting,
 * event and blip messaging, and the animator, physique and capture test hooks. Most steps call a
 * component method through Run's call command. They then read the returned scene dump or the
 * component's fields. Time-driven behaviour is moved forward with the wait command or Host.Run
 * steps of 0.1 s.
 */
using System.Collections;
using System.IO;
using System.Linq;
using StandInServer;
using TriLib.Samples;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Welridor.Avatar;
using Welridor.Clothes;
using Welridor.Example;
using Xunit;

namespace Welridor.Tests
{
    /// <summary>The loading and help panels, the small controls and the editor's context-menu hooks.</summary>
    public class PartsTests : AppTest
    {
        public PartsTests(ServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// Paths in the app's persistent data folder, where the capture hooks leave their files.
        /// </summary>
        static string Data(string file) { return Path.Combine(Application.persistentDataPath, file); }

        [Fact]
        public void HelpPanelsAddALinePerTapAndFinishWithDone()
        {
            SignIn(returning: false);
            // The first Done opens the capture screen with the selfie help panel showing its first
            // line.
            Assert.Contains("text \"Hold the phone at eye level.\"", Run("click DoneButton"));
            var selfie = Find("SelfiePanel").GetComponent<InformationPanel>();
            var button = selfie.button.GetComponent<Image>();
            // The button image reads next while more lines remain and done once the last line is
            // added.
            Assert.Equal("nextButtonImage", button.sprite.name);
            Assert.Contains("Info(Clone) \"Keep your face inside the outline.\"", Run("click SelfiePanel/NextButton"));
            Assert.Equal("doneButtonImage", button.sprite.name);
            // One more tap is done: the capture screen stops the panel (its added lines go) and hides it.
            Run("click SelfiePanel/NextButton");
            Assert.False(selfie.gameObject.activeSelf);
            // Only the panel's own text is left under its parent, so every added Info line was
            // removed.
            Assert.Equal(selfie.text.transform, Assert.Single(selfie.parentTransform.Cast<Transform>()));

            Run("click SnapButton");
            var measure = Find("MeasurementPanel").GetComponent<InformationPanel>();
            // The measurement panel has two extra lines, so next stays until the second one is
            // added.
            Assert.Contains("Info(Clone) \"Wear fitting clothes.\"", Run("click MeasurementPanel/NextButton"));
            Assert.Equal("nextButtonImage", measure.button.GetComponent<Image>().sprite.name);
            Assert.Contains("Info(Clone) \"Keep arms slightly apart.\"", Run("click MeasurementPanel/NextButton"));
            Assert.Equal("doneButtonImage", measure.button.GetComponent<Image>().sprite.name);
            Run("click MeasurementPanel/NextButton");
            Assert.False(measure.gameObject.activeSelf);
        }

        [Fact]
        public void TipsAndLoadingScreensAnimateUntilClosed()
        {
            SignIn();
            var tips = Live<TipsLoadingPanel>();
            Assert.Contains("TipPanelGo", Run("call TipsLoadingPanel.Open"));
            Assert.Contains(tips.tipText.text, tips.Tips);
            // The text is blanked, so the check after 10.1 seconds passes only if a new tip was
            // written.
            tips.tipText.text = "";
            Run("wait 10.1");
            Assert.Contains(tips.tipText.text, tips.Tips);
            Assert.StartsWith("Loading", tips.loadingText.text);
            // Tip after tip, one dot cycle runs: never more than three dots.
            Run("wait 30");
            // Twenty 0.1-second steps, 2 seconds in all, sample the dots after 30 seconds of tips;
            // each distinct text must be Loading with zero to three dots.
            var texts = Enumerable.Range(0, 20).Select(_ => { Host.Run(0.1f); return tips.loadingText.text; }).Distinct();
            Assert.All(texts, t => Assert.Contains(t, new[] { "Loading", "Loading.", "Loading..", "Loading..." }));
            Assert.DoesNotContain("TipPanelGo", Run("call TipsLoadingPanel.Close"));

            Run("call LoadingScreen.playAnim");
            var img = Find("animHolder/img").GetComponent<Image>();
            // Four 0.1-second steps must show exactly the two sprites alternating, with no third
            // one.
            var seen = Enumerable.Range(0, 4).Select(_ => { Host.Run(0.1f); return img.sprite.name; }).Distinct();
            Assert.Equal(new[] { "sprites0", "sprites1" }, seen.OrderBy(x => x));
            Run("call LoadingScreen.Stop");
            Assert.False(Find("animHolder").activeSelf);

            Run("call LoadingScreen.PlayClothUpload");
            Run("wait 1");
            // One second after it starts, the upload text begins with Generating Your Avatar.
            Assert.StartsWith("Generating Your Avatar", Find("Uploading/text").GetComponent<Text>().text);
            Run("call LoadingScreen.StopClothUpload");
            Assert.False(Find("Uploading").activeSelf);
        }

        [Fact]
        public void FtueElementsAndPopupLayersComeToTheFront()
        {
            SignIn();
            var ftue = Live<FTUEElement>();
            int activated = 0, deactivated = 0, whileActive = 0, whileInactive = 0;
            ftue.OnActivate.AddListener(() => activated++);
            ftue.OnDeactivate.AddListener(() => deactivated++);
            ftue.WhileActive.AddListener(() => whileActive++);
            ftue.WhileInactive.AddListener(() => whileInactive++);

            Run("call FTUEElement.Activate");
            // Activation adds a canvas in front with order 2 and a raycaster, so the highlight is
            // drawn above the rest and takes clicks.
            Assert.Equal("FTUEHighlight [canvas in front, order 2] [raycaster]", Run("show FTUEHighlight"));
            Assert.True(ftue.IsActive);
            Assert.Equal(1, activated);
            // During activation the while-active event has fired and the while-inactive one has
            // not.
            Assert.True(whileActive > 0 && whileInactive == 0);
            Run("call FTUEElement.Deactivate");
            Assert.False(ftue.IsActive);
            Assert.Equal(1, deactivated);
            // Deactivate removes the added canvas and raycaster instead of disabling them.
            Assert.Null(ftue.GetComponent<Canvas>());
            Assert.Null(ftue.GetComponent<GraphicRaycaster>());
            Assert.True(whileInactive > 0);

            // A popup goes to the FTUE layer only once it is enabled; Disable takes its canvas away.
            Run("call LayerSorting.Open");
            // The order rises from 0 to 1 over the two opens made while enabled.
            Assert.Equal("FTUEPopup [canvas in front, order 0]", Run("show FTUEPopup"));
            Run("call LayerSorting.Disable");
            Assert.Null(Find("FTUEPopup").GetComponent<Canvas>());
            Run("call LayerSorting.Enable");
            Run("call LayerSorting.Open");
            Assert.Equal("FTUEPopup [canvas in front, order 1]", Run("show FTUEPopup"));
            // Opened again, it keeps its one canvas, which Disable then takes away.
            Run("call LayerSorting.Open");
            Assert.Single(Find("FTUEPopup").GetComponents<Canvas>());
            Run("call LayerSorting.Disable");
            Assert.Null(Find("FTUEPopup").GetComponent<Canvas>());
        }

        [Fact]
        public void LayoutFollowsTheScreenAspect()
        {
            // The resolution is reset in finally, so later tests start from the 1080 by 2160
            // portrait screen.
            try
            {
                // A tall phone matches no layout and gets the 16:9 one.
                SignIn();
                // At 1080 by 2160, a 1:2 screen, the 16:9 layout moves the decal to y -80 and
                // scales it to 0.9.
                var decal = (RectTransform)Find("Decal").transform;
                Assert.Equal(new Vector2(0, -80), decal.anchoredPosition);
                Assert.Equal(new Vector3(0.9f, 0.9f, 1), decal.localScale);
                Assert.Equal(new Vector2(1080, 2160), Live<CanvasScaler>().referenceResolution);

                // Landscape 2160 by 1080 gets its own layout, y -120 at full scale.
                Screen.SetResolution(2160, 1080, true);
                Host.Reset();
                Open("MainScene");
                decal = (RectTransform)Find("Decal").transform;
                Assert.Equal(new Vector2(0, -120), decal.anchoredPosition);
                Assert.Equal(Vector3.one, decal.localScale);

                // 16:10 and 3:2 have no layout set (a zero scale): the element keeps its place.
                foreach (var size in new[] { new Vector2(2560, 1600), new Vector2(2160, 1440) })
                {
                    Screen.SetResolution((int)size.x, (int)size.y, true);
                    // Each resolution needs Host.Reset and a fresh scene so that the layout is
                    // chosen again on load.
                    Host.Reset();
                    Open("MainScene");
                    decal = (RectTransform)Find("Decal").transform;
                    Assert.Equal(Vector2.zero, decal.anchoredPosition);
                    Assert.Equal(Vector3.one, decal.localScale);
                    Assert.Equal(size, Live<CanvasScaler>().referenceResolution);
                }
            }
            finally
            {
                Screen.SetResolution(1080, 2160, true);
            }
        }

        [Fact]
        public void TheKnobTurnsWithTheDragAndHoldsItsListStill()
        {
            SignIn();
            var knob = Live<UIRotation>();
            var list = Find("KnobList").GetComponent<ScrollRect>();
            float raised = -1;
            // Keeps the last angle that onValueChanged raised, for the drag check.
            knob.onValueChanged.AddListener(a => raised = a);

            // Beginning a drag disables the scroll list holding the knob, so the drag turns the
            // knob instead of scrolling.
            Run("call UIRotation.OnBeginDrag");
            Assert.False(list.enabled);
            Run("touch 900,1080");
            Run("call UIRotation.OnDrag");
            // A drag to 900,1080 reports 90 degrees, to within one decimal place.
            Assert.Equal(90f, raised, 1);
            Run("touch 540,1800");
            // GetCurrentAngle reads the pointer: at 540,1800 it gives 0, the first line of the
            // call's output.
            Assert.Equal("= 0", Run("call UIRotation.GetCurrentAngle").Split('\n')[0]);

            Run("call UIRotation.OnEndDrag");
            // Ending the drag enables the list again, and pointer moves after that leave the angle
            // at 0.
            Assert.True(list.enabled);
            Run("touch 180,1080");
            Assert.Equal(0f, knob.GetCurrentAngle());
            Run("touch");

            // A tap without a drag leaves the knob where it is.
            Run("touch 540,1800");
            // Down and up with no drag between them must not turn the knob.
            Run("call UIRotation.OnPointerDown 540,1800");
            Run("call UIRotation.OnPointerUp 540,1800");
            Run("touch 900,1080");
            Assert.Equal(0f, knob.GetCurrentAngle());
            Run("touch");
        }

        [Fact]
        public void DecalScreenshotBlockerAndClosetControls()
        {
            SignIn();
            var image = Find("Decal").GetComponent<Image>();
            var shared = image.material;
            Run("call DecalImage.SetColor #ff0000");
            // SetColor gives the image its own material copy and leaves the shared material
            // uncoloured.
            var own = image.material;
            Assert.NotSame(shared, own);
            Assert.Equal(Color.red, own.GetColor("_Color"));
            Assert.NotEqual(Color.red, shared.GetColor("_Color"));
            var tex = new Texture2D(2, 2);
            image.GetComponent<DecalImage>().SetPrimary(tex);
            // SetPrimary reuses that copy and puts the texture in its _MainTexture slot.
            Assert.Same(own, image.material);
            Assert.Same(tex, own.GetTexture("_MainTexture"));

            Texture2D shot = null;
            // The callback keeps the delivered texture: Use delivers a full-screen shot, and
            // Cancel then delivers null.
            Live<AvatarScreenshotManager>().Open(t => shot = t);
            Run("call AvatarScreenshotManager.Use");
            Assert.Equal((Screen.width, Screen.height), (shot.width, shot.height));
            Run("call AvatarScreenshotManager.Cancel");
            Assert.Null(shot);

            // Cloth creation blocks the screen; leaving it asks first, then closes every window.
            Assert.Contains("blocker [blank image]", Run("call ClothCreateManager.OnClothCreateEnter"));
            Assert.Contains("WardrobePopulator", Run("click Wardrobe"));
            Assert.Contains("\"Are you sure to want to exit Cloth Creation\"", Run("call ClothCreateManager.ONClothCreateExit"));
            // No keeps the blocker and the open wardrobe; yes removes both.
            var screen = Run("click noButton");
            Assert.Contains("blocker", screen);
            Assert.Contains("WardrobePopulator", screen);
            Run("call ClothCreateManager.ONClothCreateExit");
            screen = Run("click yesButton");
            Assert.DoesNotContain("blocker", screen);
            Assert.DoesNotContain("WardrobePopulator", screen);

            // The mascot follows the setting; its default is the user's gender.
            Run("call MascotConfig.ChangeMascot off");
            Assert.False(User.Current.isFemaleMascot);
            Run("call MascotConfig.SetDefaultMascot");
            Assert.True(User.Current.isFemaleMascot);
            Run("call MascotConfig.ChangeMascot off");
            Run("call MascotConfig.ChangeMascot on");
            Assert.True(User.Current.isFemaleMascot);
        }

        [Fact]
        public void EventsBlipsAndAnimationTexts()
        {
            SignIn();
            var heard = new System.Collections.Generic.List<object>();
            System.Action<object> listener = heard.Add;
            var events = EventDispatcher.Instance;
            Assert.Same(Live<EventDispatcher>(), events);
            // The same listener subscribed twice is called twice for one publish, and other topics
            // never reach it.
            events.Subscribe("news", listener);
            events.Subscribe("news", listener);
            events.Publish("news", 7);
            events.Publish("other", 8);
            Assert.Equal(new object[] { 7, 7 }, heard);
            events.Unsubscribe("news", listener);
            // One Unsubscribe removes one of the two registrations, so the command's publish with
            // no payload still reaches the listener once, as null.
            Run("call EventDispatcher.Publish news");
            Assert.Equal(new object[] { 7, 7, null }, heard);

            // The email in the blip name keeps another test's publish from releasing this wait.
            string blip = "blip-" + Email;
            bool passed = false;
            IEnumerator Wait() { yield return new WaitForBlip(blip); passed = true; }
            // The coroutine runs on a live AudioManager; a second of waiting must not release it,
            // only publishing the blip does.
            Live<AudioManager>().StartCoroutine(Wait());
            Run("wait 1");
            Assert.False(passed);
            Run("call BlipSystem.Publish " + blip);
            Assert.True(passed);

            Run("call AnimationText.OnSelect");
            // Selecting the animation text sends its Text to the asset loader window: dance at
            // first, walk after the Text is changed.
            Assert.Equal("dance", TriLib.Samples.AssetLoaderWindow.Instance.HandledEvents.Last());
            Find("AnimationText").GetComponent<AnimationText>().Text = "walk";
            EventSystem.current.SetSelectedGameObject(Find("AnimationText"));
            Assert.Equal("walk", TriLib.Samples.AssetLoaderWindow.Instance.HandledEvents.Last());
        }

        [Fact]
        public void AnimatorAndPhysiqueHooks()
        {
            SignIn();
            // Each hook must start its matching animator state, read from the first line of the
            // avatar's dump.
            foreach (var (hook, state) in new[] { ("Dance", "dance"), ("Walk", "walk"), ("Look", "lookaround"), ("Idle", "idle") })
            {
                Run("call AvatarAnimatorTest." + hook);
                Assert.Contains("[animator FemaleAvatar playing " + state + "]", Run("show FemaleAvatar").Split('\n')[0]);
            }

            // Both hooks run the shipped default physique (a man's, the standard one) through the
            // avatar: no part is wide, so each keeps its size less its adjustment, on both sides.
            var physique = Find("FemaleAvatar").GetComponent<AvatarPhysique>();
            // With both adjustments at 0.05 and no wide part, the spine's y and z go from 1 to 1 -
            // 0.05 = 0.95.
            physique.waistAdj = physique.buttAdj = 0.05f;
            var spine = Find("FemaleAvatar/Spine").transform;
            foreach (var hook in new[] { "AvatarPhysique.Test", "AvatarPhysiqueTest.Test" })
            {
                // The spine is reset before each hook, so both are measured from scale one.
                spine.localScale = Vector3.one;
                Assert.DoesNotContain("Error", Run("call " + hook));
                Assert.Equal(0.95f, spine.localScale.y, 3);
                Assert.Equal(0.95f, spine.localScale.z, 3);
                Assert.Equal(Find("FemaleAvatar/RightButt").transform.localScale, Find("FemaleAvatar/LeftButt").transform.localScale);
            }
        }

        [Fact]
        public void CaptureHooksUploadAndTheHeadAndNeckHooksShowTheResult()
        {
            // The hooks' fixed address is the developer's own account.
            const string tester = "tester@mail.example";
            // The hooks use a fixed account, so it is signed up and given a gender, name and
            // height on the server before sign-in.
            Open("Account");
            Run("type SignupEmail " + tester);
            Run("type SignupPassword " + Password);
            Run("call AccountScreen.SignUp");
            lock (ServerState.Current)
            {
                var user = ServerState.Current.users[tester];
                user.gender = "female";
                user.avatarName = "Tess";
                user.height = 165;
            }
            Run("type LoginEmail " + tester);
            Run("type LoginPassword " + Password);
            Run("call AccountScreen.SignIn");

            // Before any selfie there is no neck texture and no head.
            Assert.Contains("image [blank picture]", Run("call Test.testPhysique"));
            Assert.Contains("shutterButton", Run("call UserCaptureTest.UploadSelfie"));
            Run("click shutterButton");
            // The selfie upload leaves the photo, the head mesh and its texture in persistent
            // data.
            foreach (var file in new[] { "test-selfie.jpg", "test-head-mesh.obj", "test-head-tex.png" })
                Assert.True(File.Exists(Data(file)), file);
            var headRef = Find("FemaleAvatar/HeadRef").transform;
            Assert.Equal(0, headRef.childCount);
            // HeadMeshTest loads the stored head as the single child of the head reference, after
            // which the neck image is a 16 by 16 picture.
            Run("call AvatarDresserTest.HeadMeshTest");
            Assert.Equal(1, headRef.childCount);
            Assert.Contains("image [picture 16x16]", Run("call Test.testPhysique"));

            Run("call UserCaptureTest.UploadFront");
            Run("click shutterButton");
            // A successful upload is logged, and the front photo is kept.
            Assert.Contains("Log: Upload selfie success: True", Debug.Logged);
            Assert.True(File.Exists(Data("test-front.jpg")));
        }
    }
}
