/*
 * Saves downloaded avatar and clothing assets to local files whose paths PathUtility builds from
 * an email, an id, or an email plus generated-cloth id. Every writer returns without writing when
 * its payload is null, except WriteCogImages, which logs instead. Otherwise each writer replaces
 * any file already at the path. The cog writers create their folder first, because the file calls
 * do not create missing directories.
 */
using System.IO;
using UnityEngine;

namespace Welridor{
	public class AssetWriter {
		
		public static void WriteHeadMesh(string email, string data){
			if (data == null){
				return;
			}
			
			string path = PathUtility.ToHeadMesh(email);
			
			if (File.Exists(path)) {
				File.Delete(path);
			}
			
			// File.OpenWrite does not truncate an existing file, so the delete above stops a
			// shorter payload from leaving old bytes at the end. BinaryWriter.Write(string) puts a
			// length prefix before the UTF-8 text, so a reader needs BinaryReader.ReadString, not
			// a plain text read.
			BinaryWriter binWriter = new BinaryWriter(File.OpenWrite(path));
			
			binWriter.Write(data);
			binWriter.Flush();
			binWriter.Close();
		}
		
		public static void WriteNecktexture(string email, byte[] bytes){
			if (bytes == null){
				return;
			}
			
			string path = PathUtility.ToNeckTexture(email);
			File.WriteAllBytes(path, bytes);
		}
		
		public static void WriteBodyOverlay(string email, byte[] bytes){
			if(bytes == null){
				return;
			}
			
			string path = PathUtility.ToBodyTexture(email);
			File.WriteAllBytes(path, bytes);
		}
		
		public static void WriteHeadTex(string email, byte[] bytes){
			if (bytes == null){
				return;	
			}
			
			string path = PathUtility.ToHeadTex(email);
			File.WriteAllBytes(path, bytes);
		}
		
		public static void WriteBundle(string id, byte[] bytes){
			if (bytes == null){
				return;	
			}
			
			string path = PathUtility.ToAssetBundle(id);
			File.WriteAllBytes(path, bytes);
		}
		
		public static void WriteCustomTexture(string email, string gid, byte[] bytes){
			if(bytes == null){
				return;
			}
			string path = PathUtility.ToCustomClothTexture(email, gid);
			
			File.WriteAllBytes(path, bytes);
		}
		
		public static void WriteCustomIcon(string email, string gid, byte[] bytes){
			if(bytes == null){
				return;
			}
			
			string path = PathUtility.ToCustomClothIcon(email, gid);
			File.WriteAllBytes(path, bytes);
		}
		
		public static void WriteStandardImage(string id, byte[] bytes){
			if (bytes == null){
				return;	
			}
			
			string path = PathUtility.ToStandardImage(id);
			File.WriteAllBytes(path, bytes);
		}

        public static void WriteEditableIcon(string id, byte[] bytes) {
            if (bytes == null) {
                return;
            }

            string path = PathUtility.ToStandardEditableIcon(id);
            File.WriteAllBytes(path, bytes);
        }
		
		/// <summary>
		/// Without a genClothId the results go into the "temp" cog folder for that email.
		/// </summary>
		public static void WriteCogResults(string email, string jsonString, string genClothId = "temp"){
			if (jsonString == null){
				return;	
			}
			
			if (!Directory.Exists(PathUtility.ToCogFolder(email, genClothId))){
				Directory.CreateDirectory(PathUtility.ToCogFolder(email, genClothId));
			}
			
			string path = PathUtility.ToCogResults(email, genClothId);
			File.WriteAllText(path, jsonString);
		}
		
		/// <summary>
		/// Here a null payload is logged, while the other writers ignore it silently.
		/// </summary>
		public static void WriteCogImages(string email, string imageIndex, string genId, byte[] bytes){
			if (bytes != null){
				if (!Directory.Exists(PathUtility.ToCogFolder(email, genId))){
					Directory.CreateDirectory(PathUtility.ToCogFolder(email, genId));
				}
				
				File.WriteAllBytes(PathUtility.ToCogImages(email, genId, imageIndex), bytes);
			}
			else{
				Debug.Log("Null Image From Server");	
			}
		}
		
		public static void WriteFrontJson(string email, string json){
			if (json == null){
				return;	
			}
			
			string path = PathUtility.ToFrontPhysiqueJson(email);
			
			File.WriteAllText(path, json);
		}
		
		public static void WriteSideJson(string email, string json){
			if (json == null){
				return;	
			}
			
			string path = PathUtility.ToSidePhysiqueJson(email);
			
			File.WriteAllText(path, json);
		}
		
	}
}
