/*
 * Builds every on-device file path from Application.persistentDataPath by chaining AppendPath.
 * Shared standard assets sit under StandardAssets, per-user data under CustomAssets/<email>, and a
 * few app-wide files sit at the root. The members only compose strings, so the same email always
 * yields the same path. PathUtility builds its file names on top of these.
 */
using System.IO;
using UnityEngine;

#region Path Class

namespace Welridor
{
    public static class LocalPaths
    {

        /// <summary>
        /// The per-app writable directory that every other path here hangs off.
        /// </summary>
        public static string Root => Application.persistentDataPath;

        public static string StandardAssetsDir => Root.AppendPath("StandardAssets");

        public static string StandardIconDir => StandardAssetsDir.AppendPath("IconDir");

        public static string StandardAssetBundles => StandardAssetsDir.AppendPath("AssetBundles");

        public static string StandardEditableIconDir => StandardAssetsDir.AppendPath("EditableIcon");

        public static string CustomRoot => Root.AppendPath("CustomAssets");

        /// <summary>
        /// Per-user files sit under CustomAssets/&lt;email&gt;, keyed by the user's email.
        /// </summary>
        public static string CustomUserRoot(string email) => CustomRoot.AppendPath(email); 

        /// <summary>
        /// Clothes holds the Icons and Textures folders and the cogResults folder used by
        /// PathUtility.
        /// </summary>
        public static string CustomClothDir(string email) => CustomUserRoot(email).AppendPath("Clothes");

        public static string CustomClothIconDir(string email) => CustomClothDir(email).AppendPath("Icons");

        public static string CustomClothTextureDir(string email) => CustomClothDir(email).AppendPath("Textures");

        public static string HeadDir(string email) => CustomUserRoot(email).AppendPath("Head");

        public static string UserProfileJson(string email) => CustomUserRoot(email).AppendPath("profile.json");

        /// <summary>
        /// RememberJson and Settings sit at the root rather than under an email, so all users on
        /// the device share them.
        /// </summary>
        public static string RememberJson => Root.AppendPath("remember.json");

        public static string SidePhysiqueJson(string email) => CustomUserRoot(email).AppendPath("side.json");

        public static string FrontPhysiqueJson(string email) => CustomUserRoot(email).AppendPath("front.json");
        
        /// <summary>
        /// The cart file is named trialRooom.json; PathUtility.ToTrialRoomJson returns this same
        /// path.
        /// </summary>
        public static string Cart(string email) => CustomUserRoot(email).AppendPath("trialRooom.json");
        
        public static string LastWornClothes(string email) => CustomUserRoot(email).AppendPath("lastWorn.json");
        
        public static string LastWornItems(string email) => CustomUserRoot(email).AppendPath("lastWornItem.json");
        
        public static string Wardrobe(string email) => CustomUserRoot(email).AppendPath("wardrobe.json");
        public static string Hairs(string email) => CustomUserRoot(email).AppendPath("hairs.json");
        
        public static string Settings => Root.AppendPath("Settings.json");

        public static string CogResults(string email) => CustomClothDir(email).AppendPath("cogResults");
        
        /// <summary>
        /// Gives Root/CustomAssets/&lt;email&gt;/GifLyf; GifSceneManager writes gif.zip beside
        /// 0.gif here and creates the folder before capturing.
        /// </summary>
        public static string GifFolderpath(string email) => CustomUserRoot(email).AppendPath("GifLyf");
        public static string GifPath(string email) => GifFolderpath(email).AppendPath("0.gif");
        
    }
    
}
#endregion Path class
