/*
 * Drives a signed-in user's main menu through the text commands given to Run, then checks the
 * scene dump, the avatar, the last-worn file and the server record after each step. OnServer reads
 * or edits the user's server record under its lock. This lets a test give the user owned items
 * before the menu loads them, or read what a purchase wrote. Offline repeats commands while the
 * server address is switched away, to see the failure alerts. Hex turns a Unity colour into the
 * six-digit form the dumps print.
 */
using System;
using System.IO;
using System.Linq;
using StandInServer;
using UnityEngine;
using Xunit;

namespace Welridor.Tests
{
    /// <summary>
    /// Hair (wardrobe, shop, customization popup), shoes, handbags, backdrops, the items put back at
    /// start and the bulk icon download, through the main menu of a signed-in user.
    /// </summary>
    public class ItemsTests : AppTest
    {
        public ItemsTests(ServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// Reads the whole file on every use, so an assertion sees what the step just before it
        /// wrote.
        /// </summary>
        string LastWornItems => File.ReadAllText(LocalPaths.LastWornItems(Email));

        static string Hex(Color c) => ColorUtility.ToHtmlStringRGB(c);

        /// <summary>
        /// Holds ServerState.Current's lock while the callback runs; the user must already exist
        /// under Email, or the dictionary indexer throws.
        /// </summary>
        void OnServer(Action<UserRecord> change)
        {
            lock (ServerState.Current) change(ServerState.Current.users[Email]);
        }


        /// <summary>What the items' windows show while the server cannot be reached.</summary>
        static string Offline(params string[] lines)
        {
            // The old address is put back in finally, so a failing command never leaves later
            // steps using the wrong server; each line's output is joined with newlines in order.
            var url = Config.LocalServer;
            Config.LocalServer = "http://127.0.0.1:9";
            try { return string.Join("\n", lines.Select(Run)); }
            finally { Config.LocalServer = url; }
        }

        [Fact]
        public void HairWardrobeWearsTheDefaultAndTheOwnedHairsInTheirColours()
        {
            SignIn();
            // Owned hair ids carry their colour as a hex suffix; Relaunch makes the menu load
            // them.
            OnServer(u => u.ownedHair.AddRange(new[] { "female_hair_topbun_FF0000", "male_hair_buzzcut_00FF00" }));
            Relaunch();

            Run("click HairWardrobe");
            var wardrobe = Run("show HairWardrobePopulator");
            // Exactly one Tile(Clone): the male buzzcut is dropped for this female user, and the
            // default hair is listed under its own DefaultHair entry.
            Assert.Single(wardrobe.Split('\n'), l => l.Contains("Tile(Clone)"));
            // The default hair is tinted with the user's hair colour, while an owned hair takes
            // the colour from its id suffix.
            Assert.Matches("DefaultHair\\(Clone\\) \\[button\\]\\s+Icon \\[image\\] \\[tint " + Hex(User.Current.hairColor) + "\\]", wardrobe);
            Assert.Matches("Tile\\(Clone\\) \\[button\\]\\s+Icon \\[image\\] \\[tint FF0000\\]", wardrobe);

            Assert.Contains("Hair=female_hair_topbun", Run("click HairWardrobePopulator/Tile"));
            Assert.Contains("Hair colour FF0000", Run("show FemaleAvatar"));
            // The last-worn file stores hair as style and colour joined by a plus sign, with the
            // suffix split off the id.
            Assert.Contains("\"Hair\":\"female_hair_topbun+FF0000\"", LastWornItems);

            Assert.Contains("Hair=female_hair_longlayeredbob", Run("click HairWardrobePopulator/DefaultHair"));
            Assert.Contains("Hair colour " + Hex(User.Current.hairColor), Run("show FemaleAvatar"));
        }

        [Fact]
        public void HairShopSellsTheTriedStyleInTheWheelColourDarkened()
        {
            SignIn();
            // Crediting exactly 449 coins lets the later zero-balance check show that the purchase
            // charged that whole amount once.
            ServerState.Credit(Email, 449);
            Assert.Equal(4, Run("click HairShop").Split('\n').Count(l => l.Contains("Tile(Clone)")));

            Assert.Contains("Hair=female_hair_topbun", Run("click HairShopPopulator/Tile#2"));
            // A wheel press at 50,0 followed by darkness 0.5 must give RGB 0.5, 0, 0: the pure red
            // hue with each channel halved.
            Run("call ColorWheelUI.OnPointerDown 50,0");
            Run("set HairShopPopulator/darknessSlider 0.5");
            var color = Hex(new Color(0.5f, 0f, 0f));
            Assert.Contains("Hair colour " + color, Run("show FemaleAvatar"));

            Assert.Contains("\"Add to your Collection?\"", Run("click HairShopPopulator/purchaseButton"));
            Assert.Contains("\"Added to your Collection!\"", Run("click yesButton"));
            OnServer(u =>
            {
                // Bought hair is stored as style id, underscore and the darkened colour's hex, the
                // same form the wardrobe test seeds.
                Assert.Equal(new[] { "female_hair_topbun_" + color }, u.ownedHair);
                Assert.Equal(0, u.coins);
            });
            Run("click AlertBox/okButton");
            // The purchase also sends a buy_item analytics event whose item value is hair.
            Assert.Contains(AppsFlyerSDK.AppsFlyer.Sent, e => e.name == "buy_item" && e.values["item"] == "hair");
        }

        [Fact]
        public void HairShopPreviewsCancelsDeclinesAndIsNotPaidWithoutCoins()
        {
            SignIn();
            Run("click HairShop");

            // Cancel brings back the hair worn before the tries, after one or two of them.
            Run("click HairShopPopulator/Tile#3");
            Assert.Contains("Hair=default", Run("click HairShopPopulator/cancelButton"));
            Run("click HairShopPopulator/Tile#2");
            // Before any wheel press the tried hair is white, so darkness 0.5 alone gives mid grey
            // 0.5, 0.5, 0.5.
            Assert.Contains("Hair colour FFFFFF", Run("show FemaleAvatar"));
            Run("set HairShopPopulator/darknessSlider 0.5");
            Assert.Contains("Hair colour " + Hex(new Color(0.5f, 0.5f, 0.5f)), Run("show FemaleAvatar"));
            Run("call ColorWheelUI.OnPointerDown 0,50");
            // A press at 0,50 selects hue 0.25 at full saturation and value, and the 0.5 darkness
            // already set still applies, so the wheel and the slider combine.
            var preview = Hex(Color.HSVToRGB(0.25f, 1f, 1f).SetColorDarkness(0.5f));
            Assert.Contains("Hair colour " + preview, Run("show FemaleAvatar"));
            Run("click HairShopPopulator/Tile#3");
            Assert.Contains("Hair=default", Run("click HairShopPopulator/cancelButton"));
            // After two tries and a colour change, cancel restores both the style and the user's
            // stored hair colour.
            Assert.Contains("Hair colour " + Hex(User.Current.hairColor), Run("show FemaleAvatar"));

            // No wears the default hair; Yes with no coins is not paid.
            Run("click HairShopPopulator/Tile#4");
            Run("click HairShopPopulator/purchaseButton");
            Assert.Contains("Hair=default", Run("click noButton"));
            Run("click HairShopPopulator/Tile#4");
            Run("click HairShopPopulator/purchaseButton");
            // The user has no coins here, so yes adds nothing: the only traces are the Not paid
            // log line and an empty ownedHair on the server.
            var answer = Run("click yesButton");
            Assert.DoesNotContain("Added to your Collection!", answer);
            Assert.Contains("Log: Not paid", Debug.Logged);
            OnServer(u => Assert.Empty(u.ownedHair));
        }

        [Fact]
        public void HairPopupShowsTheUsersAvatarTintsItsHairAndStoresNameAndHeight()
        {
            SignIn();
            var popup = Run("click HairCustomization");
            // The popup shows the user's avatar in every default, and its tiles list only the
            // female styles.
            Assert.Contains("FemaleAvatar wears: Tops=default, Bottoms=default, Shoes=default_s_m_high, Hair=default", popup);
            var tiles = popup.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("female_hair") || l.StartsWith("male_hair")).ToArray();
            Assert.Equal(new[] { "female_hair_longlayeredbob [button]", "female_hair_topbun [button]", "female_hair_afro [button]", "female_hair_ponytail [button]" }, tiles);
            // Opening tints the hair from value 0.33 through ColorFromFloat, darkened by 0.75; at
            // slider 0.6 the same darkness is kept.
            Assert.Contains("Hair colour " + Hex(Utilities.ColorFromFloat(0.33f).SetColorDarkness(0.75f)), Run("show FemaleAvatar"));

            Run("set HairCustomizationPopup/colorSlider 0.6");
            Assert.Contains("Hair colour " + Hex(Utilities.ColorFromFloat(0.6f).SetColorDarkness(0.75f)), Run("show FemaleAvatar"));

            Run("type HairCustomizationPopup/usernameInput Annie");
            Run("type HairCustomizationPopup/heightInput 168");
            Run("click HairCustomizationPopup/DoneButton");
            Assert.Equal("Annie", User.Current.username);
            Assert.Equal(168, User.Current.height);
        }

        [Fact]
        public void HairPopupOfAManHidesTheWomanLocksPaidHairsAndKeepsAHeightThatIsNoWholeNumber()
        {
            SignIn(female: false);
            var popup = Run("click HairCustomization");
            Assert.Contains("MaleAvatar wears:", popup);
            Assert.DoesNotContain("FemaleAvatar", popup);
            var tiles = GameObject.Find("HairCustomizationPopup").GetComponentsInChildren<GenericTile>();
            Assert.Equal(new[] { "male_hair_sidepart", "male_hair_buzzcut", "male_hair_afro" }, tiles.Select(t => t.name));
            // The first child object is active on buzzcut and afro but not on the side part, which
            // the test name treats as the lock on paid hairs.
            Assert.Equal(new[] { false, true, true }, tiles.Select(t => t.GetGameObject(0).activeSelf));

            Run("type HairCustomizationPopup/heightInput 172.5");
            Run("click HairCustomizationPopup/DoneButton");
            // The typed 172.5 is not taken: the height ends at 170.
            Assert.Equal(170, User.Current.height);
        }

        [Fact]
        public void ShoeTileWearsBothShoesHeeledAndRecordsThem()
        {
            SignIn();
            var shoes = Run("click Shoe");
            Assert.Equal(4, shoes.Split('\n').Count(l => l.Contains("Tile(Clone)")));
            Assert.Contains("AddButton(Clone)", shoes);

            // The trailing comma checks that the whole worn id is pump_red and not a longer id
            // that starts with it.
            Assert.Contains("Shoes=female_shoes_pump_red,", Run("click ShoePopulator/Tile#1"));
            Assert.Contains("female_shoes_pump_red_left(Clone)", Run("show LeftShoeRef"));
            Assert.Contains("female_shoes_pump_red_right(Clone)", Run("show RightShoeRef"));
            // The pump spawns left and right models under their reference objects and switches the
            // idle animation to its heeled form.
            Assert.Contains("playing idle, heeled", Run("show FemaleAvatar"));
            // Shoes are recorded as id plus heel flag, true for the pump.
            Assert.Contains("\"Shoes\":\"female_shoes_pump_red+true\"", LastWornItems);
        }

        [Fact]
        public void OwnedShoesComeFirstAndAreNotRecordedAndFlatShoesLowerTheHeel()
        {
            SignIn();
            // An owned sneaker is listed first, so each shop shoe moves down one tile and Tile#2
            // becomes the red pump.
            OnServer(u => u.owned.Add("female_shoes_sneaker_white"));
            Run("click Shoe");
            Run("click ShoePopulator/Tile#2");
            Assert.Contains("heeled", Run("show FemaleAvatar"));

            // Tile 1 is the owned sneaker: worn and flat, but not recorded.
            Assert.Contains("Shoes=female_shoes_sneaker_white", Run("click ShoePopulator/Tile#1"));
            Assert.DoesNotContain("heeled", Run("show FemaleAvatar"));
            // Owned shoes are worn but not recorded, so the file still holds the pump from Tile#2.
            Assert.Contains("\"Shoes\":\"female_shoes_pump_red+true\"", LastWornItems);
            Run("click ShoePopulator/Tile#4");
            // A flat shop shoe is recorded with heel flag false.
            Assert.Contains("\"Shoes\":\"female_shoes_flat_nude+false\"", LastWornItems);
        }

        [Fact]
        public void HandbagTileWearsTheBagWithItsSlotMaterials()
        {
            SignIn();
            OnServer(u => u.owned.Add("female_handbag_satchel_tan"));
            // Two shop bags plus the owned satchel, which is Tile#1.
            Assert.Equal(3, Run("click Handbag").Split('\n').Count(l => l.Contains("Tile(Clone)")));

            Assert.Contains("Handbag=female_handbag_satchel_tan", Run("click HandbagPopulator/Tile#1"));
            Assert.Contains("Handbag=female_handbag_tote_black", Run("click HandbagPopulator/Tile#2"));
            var body = StandInServer.Assets.Hex(StandInServer.Assets.ColorOf("female_handbag_tote_black"));
            var trim = StandInServer.Assets.Hex(StandInServer.Assets.ColorOf("female_handbag_tote_black_trim"));
            // The first material slot carries the body colour, taken for the base id, and the
            // second carries the trim colour, taken for its _trim id.
            Assert.Contains("[materials " + body + " " + body + ", " + trim + " " + trim + "]", Run("show female_handbag_tote_black"));
            // Wearing the tote removes the satchel instance instead of adding a second bag.
            Assert.Null(GameObject.Find("female_handbag_satchel_tan(Clone)"));
        }

        [Fact]
        public void BackdropTileReplacesTheOneShownAtItsMeshHeight()
        {
            SignIn();
            Run("click Environment");
            var beach = Run("click EnvironmentPopulator/Tile#2");
            // The beach loads on a sphere mesh at height 3.3, and the scene's own Backdrop object
            // is gone once a backdrop tile is worn.
            Assert.Contains("environment_beach(Clone) [mesh Sphere Instance at height 3.3]", beach);
            Assert.DoesNotContain("Backdrop", beach);
            // Backdrops are recorded under the UNKNOWN key.
            Assert.Contains("\"UNKNOWN\":\"environment_beach\"", LastWornItems);

            // Tile 1 is the free studio.
            var studio = Run("click EnvironmentPopulator/Tile#1");
            Assert.Contains("environment_studio(Clone) [mesh Cube Instance at height 1.3]", studio);
            Assert.DoesNotContain("environment_beach", studio);
            // Only one ENV-tagged object remains, so switching replaces the old backdrop.
            Assert.Single(GameObject.FindGameObjectsWithTag("ENV"));
        }

        [Fact]
        public void WithoutTheServerItemWindowsAndTilesTellWhatFailed()
        {
            SignIn();
            Run("click HairShop");
            Assert.DoesNotContain("Loading...", Offline("click HairShopPopulator/Tile#3"));
            Run("click Shoe");
            Run("click Handbag");
            // Each failure raises an alert that has to be closed with its ok button before the
            // next click.
            Assert.Contains("\"Cannot load Shoes\"", Offline("click ShoePopulator/Tile#1"));
            Run("click AlertBox/okButton");
            Assert.Contains("\"Cannot load Handbags\"", Offline("click HandbagPopulator/Tile#1"));
            Run("click AlertBox/okButton");
            Assert.Contains("\"There are no environments.\"", Offline("click Environment"));
            Run("click AlertBox/okButton");

            // A backdrop that cannot be fetched says so and lifts the loading screen.
            Run("click Environment");
            Assert.Contains("\"Cannot load environment\"", Offline("click EnvironmentPopulator/Tile#2"));
            Assert.False(Find("ItemLoadingScreen/panel").activeSelf);
        }

        [Fact]
        public void LastHairShoesAndBackdropAreWornAgainAtStart()
        {
            SignIn();
            Run("click HairShop");
            // The afro is clicked again after the red wheel press; the relaunch expects the afro
            // in FF0000, so the wheel colour is kept and recorded.
            Run("click HairShopPopulator/Tile#3");
            Run("call ColorWheelUI.OnPointerDown 50,0");
            Run("click HairShopPopulator/Tile#3");
            Run("click Shoe");
            Run("click ShoePopulator/Tile#2");
            Run("click Environment");
            Run("click EnvironmentPopulator/Tile#3");

            // Relaunch starts the app again with the same local files, so what is worn now comes
            // back from the last-worn record.
            Relaunch();
            var start = Run("show");
            Assert.Contains("Shoes=female_shoes_boot_black,", start);
            Assert.Contains("Hair=female_hair_afro", start);
            Assert.Contains("environment_city(Clone) [mesh Sphere Instance at height 3.3]", start);
            Assert.DoesNotContain("Backdrop", start);
            var avatar = Run("show FemaleAvatar");
            Assert.Contains("heeled", avatar);
            Assert.Contains("Hair colour FF0000", avatar);
        }

        [Fact]
        public void BulkIconDownloaderCachesEveryMissingIconAndEachKindOnItsOwn()
        {
            SignIn();
            var cat = Catalogue.Load();
            // A file already in the cache must be left unchanged, which the content check below
            // confirms.
            var keep = PathUtility.ToStandardImage("female_hair_afro");
            File.WriteAllText(keep, "cached");
            // Waiting 40 seconds lets the bulk download finish before the cache is checked.
            Run("wait 40");

            // Every female cloth, graphic, pattern, environment, handbag, female hair and female
            // shoe needs a standard icon; female cloths also need an editable icon.
            var icons = cat.cloths["female"].Concat(cat.graphics).Concat(cat.patterns).Concat(cat.environment.Keys).Concat(cat.handbags)
                .Concat(cat.hair.Where(x => x.StartsWith("female"))).Concat(cat.shoes.Where(x => x.StartsWith("female")));
            Assert.All(icons, id => Assert.True(File.Exists(PathUtility.ToStandardImage(id)), id));
            Assert.All(cat.cloths["female"], id => Assert.True(File.Exists(PathUtility.ToStandardEditableIcon(id)), id));
            // Male items are skipped for this female user.
            Assert.False(File.Exists(PathUtility.ToStandardImage("male_hair_buzzcut")));
            Assert.Equal("cached", File.ReadAllText(keep));

            // The emptied cache shows that the shoe-only call fetches exactly the female shoes,
            // each file named by its item id.
            foreach (var file in Directory.GetFiles(LocalPaths.StandardIconDir)) File.Delete(file);
            Run("call BulkIconDownloader.DownloadAllShoesIcons");
            Assert.Equal(cat.shoes.Where(x => x.StartsWith("female")).OrderBy(x => x),
                Directory.GetFiles(LocalPaths.StandardIconDir).Select(Path.GetFileNameWithoutExtension).OrderBy(x => x));
        }
    }
}
