/*
 * Builds the URLs of the cloth server endpoints as plain strings. Each one is a fixed path
 * appended to the Server base, which is read again every time a URL is built. Some paths put a
 * cloth or generation id in through string.Format. One path puts in a flag taken from the current
 * user.
 */
using UnityEngine;
using Welridor;
using Welridor.Clothes;
using Newtonsoft.Json;

namespace Welridor.Clothes
{
	class ClothAPIGlossary 
	{
		/// <summary>
		/// This is re-evaluated on every read, so a change to Config.isLocal affects the next URL
		/// that is built.
		/// </summary>
		static string Server
		{
			get{
				if (Config.isLocal)
					return Config.LocalServer;
				else
					return "https://app-server.example";
			}
		}

		public static string CreateUrl{
			get{
				return Server + "/api/clothes/create";
			}
		}

		public static string GetClothId(string genId)
		{
			return Server + string.Format ("/api/clothes/{0}/defaultClothId",genId);
		}

		public  static string ClothAssetUrl(string clothId){
			return Server + string.Format ("/api/clothes/download/{0}/asset",clothId);
		}

		public static string ClothTextureUrl(string clothId){
			return Server + string.Format ("/api/clothes/download/{0}/texture",clothId);
		}

		public static string ClothIconUrl(string clothId){
			return Server + string.Format ("/api/clothes/{0}/icon",clothId);
		}

		public static string DetectClothesInImage{

			get{ 
				// Female users get 0 and all others get 1. User.Current is read at call time.
				return Server + string.Format ("/api/clothes/process-image/{0}", User.Current.isFemale ? 0 : 1);
			}
		}

		public static string CreateFromImage{
			get{ 
				return Server + "/api/clothes/process-upload-next";
			}
		}

		public static string DownloadCloset{
			get{ 
				return Server + "/api/clothes/download/closet";
			}
		}

		public static string GoogleVisionResults(string genClothId){
			return Server + string.Format("/api/clothes/{0}/google-vision-api/links", genClothId);
		}

		public static string UploadSegmentImageForProcess(){
			return Server + "/api/clothes/process-upload-segment";
		}

	}

}
