/*
 * Static HTTP calls for the capture service: a JPG multipart upload of a texture, and GET requests
 * for body measurements, skin color and head assets. Every request builds its URL from
 * UserCaptureGlossary and sends Config.Token, either as the Authorization header or as the
 * Multipart token argument. Each call creates a fresh client. Results reach the caller only
 * through callbacks, with null or Color.clear standing for failure.
 */
using Welridor.Cog;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Welridor.UserCapture
{
    public static class UserCaptureAPI
    {
        public static void UploadBody(string endpoint, Texture2D tex, Action<bool, string> callback)
        {
            WWWForm form = new WWWForm();
            // The image is re-encoded as JPG and sent under the form field "file" with the file
            // name file.jpg, whatever format the texture came from.
            form.AddBinaryData("file", tex.EncodeToJPG(), "file.jpg");
            var multipartClient = Multipart.New();
            multipartClient.Request(UserCaptureGlossary.UploadBody(endpoint), form, (success, data) =>
            {
                // The success flag is passed through unchanged, alongside the response bytes
                // decoded as UTF-8 text.
                callback.Invoke(success, data.ToUTF8String());
            }, Config.Token);
        }

        public static void DownloadBodySide(Action<string> callback)
        {
            DownloadBody("get-side", callback);
        }

        public static void DownloadBodyFront(Action<string> callback)
        {
            DownloadBody("get-front", callback);
        }

        /// <summary>
        /// The endpoint is appended to the body-measurement download path, so "get-front" requests
        /// Server + "/api/body-measurement/get-front". Success hands back the response as UTF-8
        /// text, and failure hands back null.
        /// </summary>
        private static void DownloadBody(string endpoint, Action<string> callback)
        {
            NetworkClient networkClient = NetworkClient.New();

            //Headers:
            //---------
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // The token is placed in the header exactly as stored in Config, with no scheme prefix
            // added here.
            headers["Authorization"] = Config.Token;

            //Request:
            //---------
            networkClient.Get(UserCaptureGlossary.DownloadBody(endpoint), headers, (success, response) =>
            {
                if (success)
                {
                    callback.Invoke(System.Text.Encoding.UTF8.GetString(response));
                }
                else
                {
                    callback.Invoke(null);
                }
            });
        }

        public static void GetSkinColor(Action<Color> callback)
        {
            NetworkClient networkClient = NetworkClient.New();

            //Headers:
            //---------
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;

            //Request:
            //---------
            networkClient.Get(UserCaptureGlossary.SkinColor, headers, (success, response) =>
            {
                if (success)
                {
                    Color skinColor;
                    // The response text is treated as a hex color without its leading '#': a body
                    // of FFCC99 becomes "#FFCC99" and parses. Unparsable text and failed requests
                    // both yield Color.clear.
                    if (ColorUtility.TryParseHtmlString("#" + response.ToUTF8String(), out skinColor))
                    {
                        callback.Invoke(skinColor);
                    }
                    else
                    {
                        Debug.Log("Could not parse the color string" + response.ToUTF8String());
                        callback.Invoke(Color.clear);
                    }
                }
                else
                {
                    callback.Invoke(Color.clear);
                }
            });
        }

        public static void DownloadHeadOBJ(Action<bool, byte[]> callback)
        {
            DownloadHead("obj", callback);
        }

        public static void DownloadHeadTexture(Action<bool, byte[]> callback)
        {
            DownloadHeadTex(callback);
        }

        /// <summary>
        /// The endpoint names a file under the user-info download path, so DownloadHeadOBJ fetches
        /// .../download/obj. The boolean mirrors the request result, and the bytes are null on
        /// failure.
        /// </summary>
        private static void DownloadHead(string endpoint, Action<bool, byte[]> callback)
        {
            NetworkClient networkClient = NetworkClient.New();

            //Headers:
            //---------
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;

            //Request:
            //---------
            networkClient.Get(UserCaptureGlossary.DownloadHead(endpoint), headers, (success, response) =>
            {
                if (success)
                {
                    callback.Invoke(true, response);
                }
                else
                {
                    callback.Invoke(false, null);
                }
            });
        }

        private static void DownloadHeadTex(Action<bool, byte[]> callback)
        {
            NetworkClient networkClient = NetworkClient.New();

            //Headers:
            //---------
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;

            //Request:
            //---------
            networkClient.Get(UserCaptureGlossary.DownloadHeadTexture, headers, (success, response) =>
            {
                if (success)
                {
                    callback.Invoke(true, response);
                }
                else
                {
                    callback.Invoke(false, null);
                }
            });
        }
    }
}
