/*
 * Holds the shared setup and helpers of ClothesTests, used by both parts of the class, and the
 * tests of the catalogue, the creation lobbies and the gallery photo. Picture writes a plain
 * coloured PNG for the Devices camera or gallery to hand out, and Design walks a catalogue tile
 * through the three lobbies and returns the cart entry it made. Buy credits coins and completes a
 * purchase from the cart. Count, Worn and Pixel read the screen text and the avatar's worn
 * material, and Dispose clears the device pictures after every test so none reaches the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Welridor.Avatar;
using Welridor.Clothes;
using Xunit;
using Object = UnityEngine.Object;

namespace Welridor.Tests
{
    /// <summary>
    /// The clothes jobs: catalogue, creating (through the lobbies or from a photo), cart, wardrobe,
    /// fitting room and shopping results, each from the main scene as a person uses it.
    /// </summary>
    public partial class ClothesTests : AppTest, IDisposable
    {
        public ClothesTests(ServerFixture server) : base(server)
        {
        }

        public void Dispose()
        {
            Devices.CameraImage = Devices.GalleryImage = null;
        }

        /// <summary>
        /// Counts non-overlapping literal occurrences; Escape keeps brackets and parentheses in the
        /// part from acting as regex syntax.
        /// </summary>
        static int Count(string screen, string part) => Regex.Matches(screen, Regex.Escape(part)).Count;

        /// <summary>
        /// Reads the material of the first game object of the cloth worn in that slot.
        /// </summary>
        static Material Worn(AvatarClothType type) => AvatarManager.Dresser.Worn[type].gameObjects[0].GetComponentInChildren<Renderer>().material;

        /// <summary>
        /// The pixel at 0,0 of the main texture; the cast assumes that texture is a Texture2D.
        /// </summary>
        static Color Pixel(Material material) => ((Texture2D)material.mainTexture).GetPixel(0, 0);

        /// <summary>A one-colour picture of that size, saved as a PNG file.</summary>
        static string Picture(string name, Color color, int width, int height)
        {
            // Every pixel gets the colour, so 40 by 30 fills 1200 pixels; the file is written to
            // persistentDataPath and its path is returned.
            var tex = new Texture2D(width, height);
            tex.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
            var path = Path.Combine(Application.persistentDataPath, name);
            File.WriteAllBytes(path, tex.EncodeToPNG());
            return path;
        }

        /// <summary>Designs the n-th catalogue cloth of the prefix through the lobbies, choosing nothing.</summary>
        static CartEntry Design(string prefix, int n = 1)
        {
            // Choosing nothing in any lobby keeps the cloth's defaults; the returned entry is the
            // cart's last, so the final Next must have appended it.
            Run("call ClothPopulator.PopulateFromPartialClothId " + prefix);
            Run("click Tile#" + n);
            Run("click Create");
            Run("click VariationsLobby/Next");
            Run("click GraphicsLobby/Next");
            Run("click PatternsLobby/Next");
            return Closet.Cart.Last();
        }

        /// <summary>Buys the first cart entry with the coins credited for it.</summary>
        string Buy(int coins)
        {
            // Only the first cart tile is opened, so callers rely on it being the entry to buy.
            ServerState.Credit(Email, coins);
            Run("click Cart");
            Run("click CartPopulator/Tile");
            var screen = Run("click DoneButton");
            // okButton dismisses the alert; the returned text is the screen after Done, which
            // still holds the alert.
            Run("click okButton");
            return screen;
        }


        [Fact]
        public void TheCatalogueListsTheClothsOfThePrefixAndATileOpensTheCreator()
        {
            SignIn();
            var list = Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            // female_tops has four catalogue cloths, each with a tile and an icon.
            Assert.Equal(4, Count(list, "Tile(Clone) [button]"));
            Assert.Equal(4, Count(list, "Icon [image]"));

            var screen = Run("click Tile#2");
            Assert.Equal("female_tops_top_shirt", Object.FindObjectOfType<ClothCreatorScreen>().Id);
            Assert.DoesNotContain("ClothPopulator", screen);
            // The mode popup lists Upload, Create and None in that order; carriage returns are
            // removed so the layout compares the same.
            Assert.Contains("AddClothModePopUp\n    Upload [button]\n    Create [button]\n    None [button]", screen.Replace("\r", ""));
        }

        [Fact]
        public void AnIconArrivingAfterTheCatalogueClosedIsDropped()
        {
            SignIn();
            // Icons not cached yet are downloaded, so they come after the tiles.
            foreach (var file in Directory.GetFiles(LocalPaths.StandardIconDir)) File.Delete(file);
            var populator = Object.FindObjectOfType<ClothPopulator>(true);
            Image image = null;
            Sprite sprite = null;
            // Waits for the first tile, keeps its current sprite and closes the catalogue before
            // the download can finish.
            IEnumerator CloseOnFirstTiles()
            {
                while (populator.parent.childCount == 0) yield return null;
                image = populator.parent.GetChild(0).GetComponent<GenericTile>().GetImage(0);
                sprite = image.sprite;
                populator.CloseWindow();
            }
            populator.PopulateFromPartialClothId("female_tops");
            // The coroutine only runs on the AudioManager's component; it has nothing to do with
            // audio.
            Object.FindObjectOfType<AudioManager>().StartCoroutine(CloseOnFirstTiles());
            Host.RunUntilIdle();
            // The unchanged sprite shows the late icon was not applied.
            Assert.Same(sprite, image.sprite);
        }

        [Fact]
        public void TheCatalogueFollowsTheGenderAndReportsAFailedLookup()
        {
            // A male user sees three male tops and none of the female ones.
            SignIn(female: false);
            Assert.Equal(3, Count(Run("call ClothPopulator.PopulateFromPartialClothId male_tops"), "Tile(Clone)"));
            Run("call ClothPopulator.CloseWindow");
            Assert.Equal(0, Count(Run("call ClothPopulator.PopulateFromPartialClothId female_tops"), "Tile(Clone)"));
            Run("call ClothPopulator.CloseWindow");

            // With this token the lookup fails, so the catalogue shows a message and no tiles.
            Config.Token = "COGNIT expired";
            var screen = Run("call ClothPopulator.PopulateFromPartialClothId male_tops");
            Assert.Contains("\"Could not load clothes!\"", screen);
            Assert.Equal(0, Count(screen, "Tile(Clone)"));
        }

        [Fact]
        public void DesigningThroughTheLobbiesDressesTheAvatarAndFillsTheCart()
        {
            SignIn();
            Run("click Cart");
            Run("call ClothPopulator.PopulateFromPartialClothId female_bottoms");
            // The catalogue tile opens only the mode choice; variation tiles appear after Create.
            var lobby = Run("click Tile#1");
            Assert.Equal(0, Count(lobby, "Tile(Clone)"));
            lobby = Run("click Create");
            Assert.Equal(4, Count(lobby, "Tile(Clone)"));
            Assert.Contains("lengthParent", lobby);
            Run("click VariationsLobby/lengthParent/Tile#2");
            Assert.Equal(4, Count(Run("click VariationsLobby/Next"), "Tile(Clone)"));
            Run("click GraphicsLobby/Tile#1");
            Assert.Equal(4, Count(Run("click GraphicsLobby/Next"), "Tile(Clone)"));
            // The touch and pointer-down pick a colour on the wheel, and the darkness slider is
            // then set to half.
            Run("touch 50,0");
            Run("call ColorWheelUI.OnPointerDown");
            Run("touch");
            Run("set darknessSlider 0.5");
            var screen = Run("click PatternsLobby/Next");

            var entry = Assert.Single(Closet.Cart);
            Assert.Equal(3, entry.trialsLeft);
            Assert.True(entry.isUsingGraphic);
            Assert.False(entry.isUsingPattern);
            // The server keeps the creation request under the generated id, so the chosen colour,
            // graphic, length and default fabric can be read back.
            var request = ServerState.Current.cloths[entry.genId].request;
            Assert.Equal("female_bottoms_jeans_skinny", (string)request["clothId"]);
            Assert.Equal("FF0000", (string)request["rgbValue"]);
            Assert.Equal("graphic_star", (string)request["graphicsName"]);
            Assert.Equal("3", (string)request["variations"]["length"]);
            Assert.Equal("denim", (string)request["materialName"]);

            Assert.Contains("Bottoms=female_bottoms_jeans_skinny (" + entry.genId + ")", screen);
            Assert.DoesNotContain("PatternsLobby", screen);
            Assert.True(File.Exists(PathUtility.ToCustomClothTexture(Email, entry.genId)));
            Assert.True(File.Exists(PathUtility.ToCustomClothIcon(Email, entry.genId)));
            var px = Pixel(Worn(AvatarClothType.Bottoms));
            // The picked red at half darkness gives a red channel of about 0.5 and near-zero green
            // and blue.
            Assert.InRange(px.r, 0.45f, 0.55f);
            Assert.True(px.g < 0.05f && px.b < 0.05f);
            Assert.Equal(new Vector2(20, 20), Worn(AvatarClothType.Bottoms).GetTextureScale("_DetailAlbedoMap"));
            Assert.Equal(1, Count(Run("show CartPopulator"), "Icon [image]"));
        }

        [Fact]
        public void EachKindOfClothOffersItsOwnVariations()
        {
            SignIn();
            // Each string gives the tile counts for sleeves, neck and length; a row the lobby
            // lacks counts as 0, so tops have no length row and outer wear no neck row.
            foreach (var (prefix, counts) in new[] { ("female_tops", "4 10 0"), ("female_outer", "4 0 4"), ("female_onepiece", "4 10 4") })
            {
                Run("call ClothPopulator.PopulateFromPartialClothId " + prefix);
                Run("click Tile#1");
                var lobby = Run("click Create");
                Assert.Equal(counts, string.Join(" ", new[] { "sleevesParent", "neckParent", "lengthParent" }
                    .Select(p => lobby.Contains(p) ? Count(Run("show VariationsLobby/" + p), "Tile(Clone)") : 0)));
                // Leaving the creator and confirming keeps the cart empty.
                Run("call ClothCreateManager.ONClothCreateExit");
                Run("click yesButton");
            }
            Assert.Empty(Closet.Cart);
        }

        [Fact]
        public void ACreationWithoutBytesOrWithoutAResultLeavesTheAvatarAsItWas()
        {
            SignIn();
            // The private static OnCreate delegate is read by reflection and called directly with
            // chosen arguments.
            var raise = (Action<ClothCreationResult, ClothCreationParams>)typeof(ClothCreatorScreen)
                .GetField("OnCreate", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            // A call with no result and no parameters adds nothing.
            raise(null, null);
            Host.RunUntilIdle();
            Assert.Empty(Closet.Cart);

            // A result whose generated cloth cannot be downloaded shows the message, keeps the
            // default top and writes no texture.
            raise(new ClothCreationResult { clothId = "female_tops_top_tank", generatedClothId = "gen_lost" },
                new ClothCreationParams { materialName = "cotton", graphicsName = "", patternName = "black" });
            var screen = Run("show");
            Assert.Contains("\"Created cloth could not be downloaded.\"", screen);
            Assert.Contains("Tops=default", screen);
            Assert.False(File.Exists(PathUtility.ToCustomClothTexture(Email, "gen_lost")));
        }

        [Fact]
        public void APhotoFromTheGalleryIsMadeIntoTheCloth()
        {
            SignIn();
            Devices.GalleryImage = Picture("shirt.png", Color.blue, 40, 30);
            Run("call ClothPopulator.PopulateFromPartialClothId female_tops");
            Run("click Tile#1");
            Run("click Upload");
            // The gallery photo is offered for review with a Confirm button before any cloth is
            // made.
            Assert.Contains("Confirm [button]", Run("click Gallery"));
            var screen = Run("click Confirm");

            var entry = Assert.Single(Closet.Cart);
            Assert.Contains("Tops=female_tops_top_tank (" + entry.genId + ")", screen);
            Assert.DoesNotContain("ImageReviewPopup", screen);
            Assert.DoesNotContain("ClothCreatorScreen", screen);
            Assert.False(entry.isUsingGraphic || entry.isUsingPattern);
            var px = Pixel(Worn(AvatarClothType.Tops));
            // The worn texture shows the blue of the gallery picture.
            Assert.True(px.b > 0.9f && px.r < 0.1f && px.g < 0.1f);
        }
    }
}
