/*
 * Tests how a cloth enters and leaves the clothes flows: photos from the camera, the gallery, a
 * link or a shared intent, the cart bill and purchase, the wardrobe with its fabrics and sizes,
 * the outfit restored at the next start, the fitting room and the shopping-result tiles. Each test
 * signs in and drives the main scene through Run commands and the helpers Design, Buy, Picture and
 * Count from the other part of the class. It then checks the returned screen text, the Closet
 * lists and the server's user and cloth records. Host.RunUntilIdle follows each direct API call so
 * that its callbacks have fired before the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StandInServer;
using UnityEngine;
using Welridor.Avatar;
using Welridor.Clothes;
using Welridor.Cog;
using Xunit;
using Object = UnityEngine.Object;

namespace Welridor.Tests
{
    /// <summary>The photo sources, the cart, the wardrobe, the fitting room and the shopping results.</summary>
    public partial class ClothesTests
    {
        [Fact]
        public void EveryPhotoSourceIsReviewedAndARefusedPhotoCreatesNothing()
        {
            SignIn();
            // The camera hands out this plain green picture, so any photo taken with the shutter
            // below is known.
            Devices.CameraImage = Picture("camera.png", Color.green, 30, 40);
            Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            Run("click Tile#1");
            // Choosing None leaves the creator without making a cloth.
            Assert.DoesNotContain("ClothCreatorScreen", Run("click None"));

            Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            Run("click Tile#1");
            Run("click Upload");
            Run("click Camera");
            Run("click shutterButton");
            // Denying the reviewed camera photo must return without an exception and without
            // reopening the creator.
            var screen = Run("click Deny");
            Assert.DoesNotContain("Exception", screen);
            Assert.DoesNotContain("ClothCreatorScreen", screen);

            // A link must name a JPEG; one that gives no image says so, and Cancel hands null.
            Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            Run("click Tile#1");
            Run("click Upload");
            Run("click Link");
            Run("type UploadViaLinkPopup/input not-a-picture");
            // Text that is not an image link keeps the popup open.
            Assert.Contains("UploadViaLinkPopup", Run("click Submit"));
            // The server has no such image, so the screen must report the link as blocked.
            Run("type UploadViaLinkPopup/input " + Server.Url + "/images/missing.jpg?w=1");
            Assert.Contains("\"Source has blocked the link. Please try a different image.\"", Run("click Submit"));
            Assert.DoesNotContain("ClothCreatorScreen", Run("click Cancel"));
            // None of the attempts so far may have added a cart entry.
            Assert.Empty(Closet.Cart);

            Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            Run("click Tile#1");
            Run("click Upload");
            Run("click Link");
            Run("type UploadViaLinkPopup/input " + Server.Url + "/images/3366cc-2.jpg");
            Run("click Submit");
            // A link to an image the server does have is reviewed and confirmed, dressing the
            // avatar in the tank top.
            Assert.Contains("Tops=female_tops_top_tank", Run("click Confirm"));

            // A photo shared into the app while a cloth is being made from a photo.
            Run("call ClothPopulator.PopulateFromPartialClothId female_onepiece");
            Run("click Tile#1");
            Run("click Upload");
            // The shared picture arrives while the upload choice is open, and Confirm makes the
            // one-piece from it without asking for another source.
            Run("call ExternalIntent.Receive " + Picture("shared.png", Color.red, 20, 40));
            screen = Run("click Confirm");
            Assert.Contains("OnePiece=female_onepiece_dress_slip (" + Closet.Cart.Last().genId + ")", screen);
            // Two entries: the tank top from the link and the dress from the shared photo.
            Assert.Equal(2, Closet.Cart.Count);
        }

        [Fact]
        public void AGarmentFoundInAPhotoIsMadeFromOneOfItsColourRegions()
        {
            SignIn();
            var photo = File.ReadAllBytes(Picture("trousers.png", Color.red, 40, 50));
            ClothDetectionResult found = null;
            // The result is read only after RunUntilIdle, when the callback has run.
            ClothAPI.UploadImageForProcess(true, photo, r => found = r);
            Host.RunUntilIdle();
            Assert.StartsWith("female_bottoms_", found.clothId);

            var creator = new ClothCreator();
            creator.SetClothId(found.clothId);
            ClothCreationResult made = null;
            // The first detected colour code chooses the region the cloth is made from; the photo
            // is all red, so the texture's corner pixel must be red too.
            creator.CreateSegmented(photo, found.colorCodes[0], r => made = r);
            Host.RunUntilIdle();
            Assert.Equal(found.clothId, made.clothId);
            var tex = new Texture2D(1, 1);
            tex.LoadImage(System.Convert.FromBase64String(made.textureBytes));
            Assert.Equal(Color.red, tex.GetPixel(0, 0));

            // A non-null start value shows the callback really ran and handed null for bytes that
            // are no picture.
            found = new ClothDetectionResult();
            ClothAPI.UploadImageForProcess(true, new byte[] { 1, 2, 3 }, r => found = r);
            Host.RunUntilIdle();
            Assert.Null(found);
        }

        [Fact]
        public void ACartTileTriesTheClothOnAndBuysItOnlyWithCoins()
        {
            SignIn();
            var entry = Design("female_tops");
            Run("click Wardrobe");
            // Wearing the default top first makes the cart tile's try-on visible as a change of
            // the Tops slot.
            Assert.Contains("Tops=default", Run("click DefaultTop"));
            Run("click Cart");
            var bill = Run("click CartPopulator/Tile");
            Assert.Contains("Tops=female_tops_top_tank (" + entry.genId + ")", bill);
            // A cloth with no graphic, pattern or other fabric costs only the cloth price, 449.
            Assert.Contains("\"Cloth: 449 / Graphic: 0 / Pattern: 0 / Material: 0 / Purchase this for 449?\"", bill);

            // The user has no coins yet, so Done fails and both the cart and the wardrobe stay as
            // they were.
            Assert.Contains("\"Could not purchase!\"", Run("click DoneButton"));
            Assert.Single(Closet.Cart);
            Assert.Empty(Closet.Wardrobe);

            // Buy credits exactly the price, so after the purchase the balance is 0, the entry has
            // moved from cart to wardrobe and the server's closet holds the same genClothId.
            Assert.Contains("\"Purchased!\"", Buy(449));
            Assert.Empty(Closet.Cart);
            Assert.Equal(entry.genId, Assert.Single(Closet.Wardrobe).genClothId);
            var user = ServerState.Current.users[Email];
            Assert.Equal(entry.genId, Assert.Single(user.closet).genClothId);
            Assert.Equal(0, user.coins);
        }

        [Fact]
        public void TheBillChargesEachExtraAndCancelBuysNothing()
        {
            SignIn();
            Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            Run("click Tile#1");
            Run("click Create");
            Run("click VariationsLobby/Next");
            // Graphic Tile#2 and pattern Tile#3 are chosen, so the bill carries both extras.
            Run("click GraphicsLobby/Tile#2");
            Run("click GraphicsLobby/Next");
            Run("click PatternsLobby/Tile#3");
            Run("click PatternsLobby/Next");
            // 5000 coins cover the bill, so only Cancel can be the reason nothing is bought.
            ServerState.Credit(Email, 5000);
            Run("click Cart");
            // 449 for the cloth plus 249 each for the graphic and the pattern gives 947.
            Assert.Contains("\"Cloth: 449 / Graphic: 249 / Pattern: 249 / Material: 0 / Purchase this for 947?\"", Run("click CartPopulator/Tile"));
            var screen = Run("click CancelButton");
            Assert.DoesNotContain("ItemizedBill", screen);
            Assert.DoesNotContain("AlertBox", screen);
            Assert.Single(Closet.Cart);
            // Cancel leaves no bill and no alert, keeps the entry in the cart and leaves every
            // credited coin.
            Assert.Equal(5000, ServerState.Current.users[Email].coins);

            // Only a fabric other than the cloth's own costs.
            var bill = Object.FindObjectOfType<AppManager>().itemizedBill;
            // Silk on jeans adds 349, so the total is 449 + 349 = 798; carriage returns are
            // removed so the line break compares the same on every platform.
            bill.WriteBill(new CartEntry { clothId = "female_bottoms_jeans_skinny", material = "silk" });
            Assert.EndsWith("Material: 349\nPurchase this for 798?", bill.text.text.Replace("\r", ""));
            // Denim adds nothing, leaving only the cloth price.
            bill.WriteBill(new CartEntry { clothId = "female_bottoms_jeans_skinny", material = "denim" });
            Assert.EndsWith("Purchase this for 449?", bill.text.text);
        }

        [Fact]
        public void AWardrobeEntryIsWornWithItsFabricAndCanBeModified()
        {
            SignIn();
            var entry = Design("female_tops");
            Buy(449);
            var list = Run("click Wardrobe");
            Assert.Contains("DefaultTop(Clone)", list);
            Assert.Contains("DefaultBottom(Clone)", list);
            // Three icons: the two default tiles and the bought top.
            Assert.Equal(3, Count(Run("show WardrobePopulator"), "Icon [image]"));
            Assert.Contains("Tops=default", Run("click DefaultTop"));

            // Skipped body photos: no measurement files, so "L" and a request for them.
            var screen = Run("click WardrobePopulator/Tile");
            Assert.DoesNotContain("Exception", screen);
            Assert.Contains("Tops=female_tops_top_tank (" + entry.genId + ")", screen);
            Assert.Contains("\"Please take your body measurements to View correct size of your Created cloth\"", screen);
            // With no physique files the size row offers L as a button and shows M as off.
            Assert.Matches(@"\n\s+L \[button\]", screen);
            Assert.Matches(@"\n\s+M \[button, off\]", screen);
            // The entry's own fabric, cotton, is listed as a button followed by its icon.
            Assert.Matches(@"cotton \[button\]\s+Icon \[image\]", screen);

            Run("click okButton");
            // Silk is applied to the worn material at once, with a glossiness of 0.5.
            Run("click silk");
            Assert.Equal(0.5f, Worn(AvatarClothType.Tops).GetFloat("_Glossiness"));
            // Purchase closes the modify lobby and saves silk both in the wardrobe entry and in
            // the local wardrobe file.
            Assert.DoesNotContain("ModifyLobby", Run("click Purchase"));
            Assert.Equal("silk", ClosetHelper.getWardrobeEntry(entry.genId).materialName);
            Assert.Contains("\"materialName\": \"silk\"", File.ReadAllText(LocalPaths.Wardrobe(Email)));

            // After a relaunch the bought top is worn again.
            Relaunch();
            Assert.Contains("Tops=female_tops_top_tank (" + entry.genId + ")", Run("show AvatarManager"));
        }

        [Fact]
        public void TheSizeComesFromTheStoredMeasurements()
        {
            // Each body snap during onboarding takes this gray picture.
            Devices.CameraImage = Picture("body.png", Color.gray, 60, 100);
            // A first sign-in goes through onboarding, where three snaps plus the username and
            // height write the front and side physique files.
            SignIn(returning: false);
            Run("click DoneButton");
            for (int i = 0; i < 3; i++) Run("click SnapButton");
            Run("type usernameInput Ann");
            Run("type heightInput 170");
            Run("click CustomizationScreen/DoneButton");
            Assert.True(File.Exists(LocalPaths.FrontPhysiqueJson(Email)) && File.Exists(LocalPaths.SidePhysiqueJson(Email)));

            Design("female_bottoms");
            Buy(449);
            Run("click Wardrobe");
            var screen = Run("click WardrobePopulator/Tile");
            Assert.DoesNotContain("body measurements", screen);
            // The label of every size button is collected; exactly one may show, and it must equal
            // the size computed from the stored measurements.
            var sizes = Regex.Matches(Run("show Sizes"), @"(\w+) \[button\]").Select(m => m.Groups[1].Value);
            Assert.Equal(SizeCalculator.calculateBottomSize(true), Assert.Single(sizes));

            // Without one of the stored files there is no size, not the one measured before.
            var front = File.ReadAllText(LocalPaths.FrontPhysiqueJson(Email));
            File.Delete(LocalPaths.FrontPhysiqueJson(Email));
            Assert.Null(SizeCalculator.calculateTopSize(true));
            File.WriteAllText(LocalPaths.FrontPhysiqueJson(Email), front);
            File.Delete(LocalPaths.SidePhysiqueJson(Email));
            Assert.Null(SizeCalculator.calculateBottomSize(true));
        }

        [Fact]
        public void OnlyTheLastWornOutfitComesBackAtTheNextStart()
        {
            SignIn();
            Design("female_tops");
            // The dress is designed last, so a relaunch restores it, and a one-piece leaves no top
            // worn.
            var dress = Design("female_onepiece");
            Relaunch();
            var worn = Run("show AvatarManager");
            Assert.Contains("OnePiece=female_onepiece_dress_slip (" + dress.genId + ")", worn);
            Assert.DoesNotContain("Tops=", worn);

            // The second female top is the shirt; wearing it after the dress brings back the
            // default bottom and no one-piece.
            var top = Design("female_tops", 2);
            Relaunch();
            worn = Run("show AvatarManager");
            Assert.Contains("Tops=female_tops_top_shirt (" + top.genId + ")", worn);
            Assert.Contains("Bottoms=default", worn);
            Assert.DoesNotContain("OnePiece=", worn);
        }

        [Fact]
        public void AWardrobeClothThatCannotLoadSaysSoAndLiftsTheLoadingScreen()
        {
            SignIn();
            lock (ServerState.Current)
                ServerState.Current.users[Email].closet.Add(new WardrobeRecord { defaultClothId = "female_tops_top_tank", genClothId = "gen_gone", materialName = "silk" });
            Relaunch();
            Run("click Wardrobe");
            Assert.Contains("\"Could not load the cloth\"", Run("click WardrobePopulator/Tile"));
            // The loading panel must be hidden again even though the load failed.
            Assert.False(Find("ItemLoadingScreen/panel").activeSelf);
        }

        [Fact]
        public void AfterSigningOutAndInAgainACreatedClothIsAddedOnce()
        {
            SignIn();
            // Out through the profile, then through the settings: each cloth is added once.
            var logOuts = new[] { "click Profile|call ProfileScreen.SignOut|click yesButton", "click Settings|call SettingsScreen.LogOut" };
            // Each round signs out one way, signs in again and designs one top; a cart count of i
            // + 1 shows that each round added exactly one entry.
            for (int i = 0; i < logOuts.Length; i++)
            {
                foreach (var line in logOuts[i].Split('|')) Run(line);
                Run("type LoginEmail " + Email);
                Run("type LoginPassword " + Password);
                Run("call AccountScreen.SignIn");
                Design("female_tops");
                Assert.Equal(i + 1, Closet.Cart.Count);
            }
        }

        [Fact]
        public void AFittingRoomTileDressesTheAvatarInThatCloth()
        {
            SignIn();
            var entry = Design("female_tops");
            Run("click Wardrobe");
            Assert.Contains("Tops=default", Run("click DefaultTop"));
            Run("call FittingRoomScreen.OpenWindow");
            // Two ids are shown, but only the known generated cloth gets a tile; gen_unknown makes
            // none.
            var screen = Run("call FittingRoomScreen.Show " + entry.genId + ",gen_unknown");
            Assert.Equal(1, Count(screen, "Tile(Clone)"));
            // Counting icons on the window itself checks that the one tile received its image.
            Assert.Equal(1, Count(Run("show FittingRoomScreen"), "Icon [image]"));
            Assert.Contains("Tops=female_tops_top_tank (" + entry.genId + ")", Run("click FittingRoomScreen/Tile"));
        }

        [Fact]
        public void ShoppingResultsShowATilePerLinkFoundForAClothCreatedEarlier()
        {
            SignIn();
            var entry = Design("female_tops");
            // A relaunch makes the results come from a cloth created before this start.
            Relaunch();
            Run("click ShoppingResults");
            // The populator is searched with inactive objects included and must be the only one.
            var shop = Object.FindObjectsOfType<GoogleVisionResultPopulator>(true).Single();
            var icons = shop.GetComponentsInChildren<GenericTile>().Select(t => t.GetImage(0).sprite.name).ToList();
            // Ten tiles, each with a downloaded image rather than NullIcon; the image for index 9,
            // the tenth, is cached on disk.
            Assert.Equal(10, icons.Count);
            Assert.DoesNotContain("NullIcon", icons);
            Assert.True(File.Exists(PathUtility.ToCogImages(Email, entry.genId, "9")));
            Run("click GoogleVisionResultPopulator/Tile#2");
            // The second tile opens its link, and the last URL the app opened is the server's
            // address.
            Assert.Equal(Server.Url, Application.OpenedUrls.Last());
        }

        [Fact]
        public void ResultLinksAndImagesAreCachedAndAMissingImageGetsTheNullIcon()
        {
            SignIn();
            ClothCreationResult entry = null;
            var creator = new ClothCreator();
            creator.SetClothId("female_tops_top_tank");
            // A creation without a photo gives the generated cloth id that the results are stored
            // under.
            creator.Create((made, _) => entry = made);
            Host.RunUntilIdle();
            var urls = new List<string> { Server.Url + "/images/112233-0.png", Server.Url + "/images/none.png", Server.Url + "/images/112233-1.png" };
            var shop = Object.FindObjectsOfType<GoogleVisionResultPopulator>(true).Single();
            // Three links whose middle one names an image the server lacks, so only the files for
            // indexes 0 and 2 are written.
            shop.saveGoogleVisionResults(entry.generatedClothId, urls);
            Host.RunUntilIdle();
            Assert.Equal(new[] { true, false, true }, new[] { "0", "1", "2" }.Select(i => File.Exists(PathUtility.ToCogImages(Email, entry.generatedClothId, i))));

            // The same links are sent to the server so that Init can fetch them.
            ClothAPI.uploadGoogleVisionResults(entry.generatedClothId, urls);
            Host.RunUntilIdle();
            Run("call GoogleVisionResultPopulator.OpenWindow");
            Run("call GoogleVisionResultPopulator.Init " + entry.generatedClothId);
            var icons = shop.GetComponentsInChildren<GenericTile>().Select(t => t.GetImage(0).sprite.name).ToList();
            Assert.Equal(3, icons.Count);
            // The result with no cached image shows NullIcon.
            Assert.Equal(1, icons.Count(n => n == "NullIcon"));

            // Later links on the server don't replace the cached ones.
            ClothAPI.uploadGoogleVisionResults(entry.generatedClothId, new List<string> { Server.Url + "/images/445566-0.png" });
            Host.RunUntilIdle();
            Run("call GoogleVisionResultPopulator.CloseWindow");
            Run("call GoogleVisionResultPopulator.OpenWindow");
            // Closing and reopening makes Init run again, and three tiles still show the earlier
            // links, not the single later one.
            Assert.Equal(3, Count(Run("call GoogleVisionResultPopulator.Init " + entry.generatedClothId), "Tile(Clone)"));
        }

        [Fact]
        public void AFailedUploadOrSearchHandsOnNullAndASearchAnswersOnce()
        {
            SignIn();
            var lists = new List<List<string>>();
            // While the server is reachable, one search answers exactly once, with ten links.
            Cog.Cog.CogRequest(new Texture2D(2, 2), urls => lists.Add(new List<string>(urls)));
            Host.RunUntilIdle();
            Assert.Equal(10, Assert.Single(lists).Count);

            Devices.GalleryImage = Picture("top.png", Color.blue, 40, 30);
            Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            Run("click Tile#1");
            Run("click Upload");
            Run("click Gallery");
            var server = Config.LocalServer;
            // Requests to this address fail, which the rest of the block relies on; the address is
            // restored in finally so later tests reach the server again.
            Config.LocalServer = "http://127.0.0.1:9";
            try
            {
                Assert.Contains("\"Could not create the cloth\"", Run("click Confirm"));
                // Both slots start non-null, so null afterwards shows that each callback ran and
                // handed null.
                var answers = new List<object> { 0, 0 };
                var creator = new ClothCreator();
                creator.SetClothId("female_tops_top_tank");
                creator.CreateSegmented(new byte[] { 1, 2, 3 }, "FF0000", r => answers[0] = r);
                Cog.Cog.CogRequest(new Texture2D(2, 2), urls => answers[1] = urls);
                Host.RunUntilIdle();
                Assert.Equal(new object[] { null, null }, answers);
            }
            finally
            {
                Config.LocalServer = server;
            }
            // The failed Confirm added nothing to the cart.
            Assert.Empty(Closet.Cart);
        }

        [Fact]
        public void AVariationTileIsHighlightedInItsRowAndALinkKeepsItsUpperCaseExtension()
        {
            SignIn();
            // A tile's second image is its highlight; Marks lists it for each tile in row order.
            bool[] Marks(Transform row) => row.Cast<Transform>().Select(t => t.GetComponent<GenericTile>().GetImage(1).enabled).ToArray();
            // The same choices are made twice, the second time after leaving the creator, so marks
            // from the first round must not carry over.
            for (int i = 0; i < 2; i++)
            {
                Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
                Run("click Tile#1");
                Run("click Create");
                var lobby = Live<VariationsLobby>();
                Run("click VariationsLobby/neckParent/Tile#3");
                Run("click VariationsLobby/sleevesParent/Tile#1");
                Run("click VariationsLobby/sleevesParent/Tile#2");
                // Tile numbers in Run commands start at one: sleeves Tile#2 is index 1, and
                // clicking it after Tile#1 leaves only it marked.
                Assert.Equal(new[] { false, true, false, false }, Marks(lobby.sleevesParent));
                // Neck Tile#3 is index 2, and it must be the only mark in that row.
                Assert.Equal(2, Array.IndexOf(Marks(lobby.neckParent), true));
                Assert.Single(Marks(lobby.neckParent), true);

                var tiles = lobby.sleevesParent.Cast<Transform>().ToList();
                // SetSelectedToggle shows child 1 of the chosen tile only, here the fourth.
                lobby.SetSelectedToggle(tiles[3].gameObject, lobby.sleevesParent);
                Assert.Equal(new[] { false, false, false, true }, tiles.Select(t => t.GetChild(1).gameObject.activeSelf));
                Run("call ClothCreateManager.ONClothCreateExit");
                // yesButton confirms leaving the creator, so nothing is added to the cart.
                Run("click yesButton");
            }

            string link = null;
            Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            Run("click Tile#1");
            Run("click Upload");
            Run("click Link");
            // The listener records the link the popup accepts.
            Live<UploadViaLinkPopup>().OnValidInput.AddListener(url => link = url);
            Run("type UploadViaLinkPopup/input " + Server.Url + "/images/3366cc-2.JPG?w=1");
            Run("click Submit");
            // The query is dropped and the upper-case .JPG extension is kept.
            Assert.Equal(Server.Url + "/images/3366cc-2.JPG", link);
        }

        [Fact]
        public void AFittingRoomAnswerAfterCloseMakesNoTile()
        {
            SignIn();
            var entry = Design("female_tops");
            Run("call FittingRoomScreen.OpenWindow");
            var room = Live<FittingRoomScreen>();
            // Show starts loading and the window closes before the answer arrives; RunUntilIdle
            // then delivers that answer.
            room.Show(new List<string> { entry.genId });
            room.CloseWindow();
            Host.RunUntilIdle();
            // Reopening must show no tile from the answer that came after the close.
            Assert.Equal(0, Count(Run("call FittingRoomScreen.OpenWindow"), "Tile(Clone)"));
        }
    }
}
