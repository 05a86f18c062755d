/*
 * Turns ids and user emails into concrete file paths on top of LocalPaths. Standard icons, bundles
 * and editable icons are named by id, while custom cloth icons and textures are named by generated
 * cloth id. Head and body assets sit in the user's Head folder, and results are stored per
 * generation under cogResults. Several methods only forward to a LocalPaths member, so callers can
 * use this one class for every path.
 */
namespace Welridor
{
    public class PathUtility
    {

        
        #region Standard Image and bundle call
        /// <summary>
        /// Uses the .asset extension; ToStandardBundle uses the same folder with .png, so the two
        /// return different files for one id.
        /// </summary>
        public static string ToAssetBundle(string id) => LocalPaths.StandardAssetBundles.AppendPath($"{id}.asset");

        /// <summary>
        /// A cloth's icon and texture share the name &lt;generatedClothId&gt;.png but sit in the
        /// Icons and Textures folders.
        /// </summary>
        public static string ToCustomClothIcon(string email, string generatedClothId) =>
            LocalPaths.CustomClothIconDir(email).AppendPath($"{generatedClothId}.png");

        public static string ToCustomClothTexture(string email, string generatedClothId) =>
            LocalPaths.CustomClothTextureDir(email).AppendPath($"{generatedClothId}.png");
        
        public static string ToStandardImage(string id) =>
            LocalPaths.StandardIconDir.AppendPath($"{id}.png");
        
        public static string ToStandardBundle(string id) => LocalPaths.StandardAssetBundles.AppendPath($"{id}.png");
        
        public static string ToStandardEditableIcon(string id) => LocalPaths.StandardEditableIconDir.AppendPath($"{id}.png");

        public static string ToTrialRoomJson(string email) => LocalPaths.Cart(email);

        public static string ToWardrobeRoomJson(string email) => LocalPaths.Wardrobe(email);

        public static string ToProfileJson(string email) => LocalPaths.UserProfileJson(email);

        public static string ToSidePhysiqueJson(string email) => LocalPaths.SidePhysiqueJson(email);
        
        public static string ToFrontPhysiqueJson(string email)=> LocalPaths.FrontPhysiqueJson(email);
        
        /// <summary>
        /// Mesh, head, neck and body textures all share the Head folder under fixed file names.
        /// </summary>
        public static string ToHeadMesh(string email) => LocalPaths.HeadDir(email).AppendPath("mesh.obj");

        public static string ToHeadTex(string email) => LocalPaths.HeadDir(email).AppendPath("texture.png");

        public static string ToNeckTexture(string email) => LocalPaths.HeadDir(email).AppendPath("neckTexture.png");
        
        public static string ToBodyTexture(string email) => LocalPaths.HeadDir(email).AppendPath("bodyTexture.png");

        /// <summary>
        /// For genId g1 this gives .../Clothes/cogResults/g1/g1.json, in the same folder as that
        /// generation's images.
        /// </summary>
        public static string ToCogResults(string email, string genId)
        {
            return ToCogFolder(email, genId).AppendPath($"{genId}.json");
        }
        
        public static string ToCogFolder(string email, string genId)
        {
            // One folder per generated id under the user's cogResults directory.
            return LocalPaths.CogResults(email).AppendPath(genId);
        }

        /// <summary>
        /// The imageIndex argument becomes a file name with ".png" appended, so it must already be a
        /// plain name without path characters.
        /// </summary>
        public static string ToCogImages(string email, string genId, string imageIndex)
        {
            return ToCogFolder(email, genId).AppendPath(imageIndex + ".png");
        }
        #endregion standard path call

  
    }
}
