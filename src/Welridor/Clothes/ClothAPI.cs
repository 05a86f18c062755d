/*
 * Static calls to the cloth service, each sending a request to an address from ClothAPIGlossary
 * and handing the reply to a caller's callback. JSON requests go through a fresh NetworkClient
 * carrying Config.Token as the Authorization header, while image uploads go as multipart forms
 * through Multipart. Depending on the method, callers get the raw success flag and bytes, the
 * decoded text, or a deserialized result, with null standing for failure in the text and typed
 * variants. Apart from uploadGoogleVisionResults, which only logs its reply, results arrive only
 * through callbacks, never as return values.
 */
using Welridor.Cog;
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Welridor.Clothes
{
    public static class ClothAPI
    {
        /// <summary>
        /// Posts the serialized parameters and deserializes the reply; a failed response hands null.
        /// </summary>
        public static void Create(ClothCreationParams @params, Action<ClothCreationResult> callback)
        {
            NetworkClient client = NetworkClient.New();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;
            headers["Content-Type"] = "application/json";
            Debug.Log(JsonConvert.SerializeObject(@params));
            // The body is the same JSON text logged above, encoded as UTF-8.
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(@params));
            client.Post(ClothAPIGlossary.CreateUrl, headers, body, (success, data) =>
            {
                string json = Encoding.UTF8.GetString(data);
                // Only a successful reply is deserialized; JsonConvert would throw here if that
                // reply is not valid JSON for ClothCreationResult.
                ClothCreationResult result = success ? JsonConvert.DeserializeObject<ClothCreationResult>(json) : null;
                callback(result);
            });
        }

        /// <summary>
        /// Hands the reply body as plain unparsed text, or null when the request fails. The body is
        /// decoded and logged before success is checked.
        /// </summary>
        public static void GetClothIdFromGenId(string genId, Action<string> callback)
        {
            NetworkClient client = NetworkClient.New();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;
            headers["Content-Type"] = "application/json";
            Debug.Log(ClothAPIGlossary.GetClothId(genId));
            client.Get(ClothAPIGlossary.GetClothId(genId), headers, (success, data) =>
            {
                string text = Encoding.UTF8.GetString(data);
                Debug.Log(text);
                if (!success)
                {
                    callback(null);
                    return;
                }
                callback(text);
            });
        }

        /// <summary>
        /// Passes the status and raw asset bytes straight through; reading them is left to the
        /// caller.
        /// </summary>
        public static void DownloadClothAsset(string clothId, Action<bool, byte[]> callback)
        {
            NetworkClient client = NetworkClient.New();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;
            headers["Content-Type"] = "application/json";
            client.Get(ClothAPIGlossary.ClothAssetUrl(clothId), headers, (status, data) =>
            {
                callback(status, data);
            });
        }

        /// <summary>
        /// Same pass-through as DownloadClothAsset, against the texture address.
        /// </summary>
        public static void DownloadClothTexture(string clothId, Action<bool, byte[]> callback)
        {
            NetworkClient client = NetworkClient.New();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;
            headers["Content-Type"] = "application/json";
            client.Get(ClothAPIGlossary.ClothTextureUrl(clothId), headers, (status, data) =>
            {
                callback(status, data);
            });
        }

        /// <summary>
        /// isDefault goes as a query parameter through the Get overload that takes a query
        /// dictionary.
        /// </summary>
        public static void DownloadIcon(string clothId, bool isDefault, Action<bool, byte[]> callback)
        {
            NetworkClient client = NetworkClient.New();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;
            headers["Content-Type"] = "application/json";
            Dictionary<string, object> query = new Dictionary<string, object>();
            query.Add("isDefault", isDefault);
            client.Get(ClothAPIGlossary.ClothIconUrl(clothId), headers, query, (status, data) =>
            {
                callback(status, data);
            });
        }

        /// <summary>
        /// No id is sent; the request carries only the Authorization token, and the raw bytes reach
        /// the callback untouched.
        /// </summary>
        public static void DownloadUserCloset(Action<bool, byte[]> callback)
        {
            NetworkClient client = NetworkClient.New();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;
            headers["Content-Type"] = "application/json";
            client.Get(ClothAPIGlossary.DownloadCloset, headers, (status, data) =>
            {
                callback(status, data);
            });
        }

        /// <summary>
        /// Sends the image as a form file named file.jpg and parses the reply as a
        /// ClothDetectionResult. Both a failed request and a parse exception, which is caught and
        /// logged, give the callback null.
        /// </summary>
        public static void UploadImageForProcess(bool isFemale, byte[] bytes, Action<ClothDetectionResult> callback)
        {
            WWWForm form = new WWWForm();
            form.AddBinaryData("file", bytes, "file.jpg");
            Multipart multipart = Multipart.New();
            multipart.Request(ClothAPIGlossary.DetectClothesInImage, form, (success, data) =>
            {
                if (success)
                {
                    try
                    {
                        Debug.Log(Extensions.ToUTF8String(data));
                        ClothDetectionResult result = JsonConvert.DeserializeObject<ClothDetectionResult>(Extensions.ToUTF8String(data));
                        callback(result);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                        callback(null);
                    }
                }
                else
                {
                    callback(null);
                }
            });
        }

        /// <summary>
        /// The form carries the image and the creation parameters as a JSON text field; the
        /// callback gets the reply text, or null on failure.
        /// </summary>
        public static void UploadSelectedTexture(ClothCreationParams param, byte[] bytes, Action<string> callback)
        {
            WWWForm form = new WWWForm();
            form.AddBinaryData("file", bytes, "file.jpg");
            form.AddField("clothCreationParams", JsonConvert.SerializeObject(param));
            Debug.Log(JsonConvert.SerializeObject(param));
            Multipart multipart = Multipart.New();
            multipart.Request(ClothAPIGlossary.CreateFromImage, form, (success, data) =>
            {
                if (success)
                {
                    callback(Extensions.ToUTF8String(data));
                }
                else
                {
                    callback(null);
                }
            });
        }

        /// <summary>
        /// Posts the URL list as a JSON array. There is no callback, and the reply is only logged.
        /// </summary>
        public static void uploadGoogleVisionResults(string genClothId, List<string> urls)
        {
            NetworkClient client = NetworkClient.New();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;
            headers["Content-Type"] = "application/json";
            string json = JsonConvert.SerializeObject(urls);
            Debug.Log(json);
            client.Post(ClothAPIGlossary.GoogleVisionResults(genClothId), headers, Encoding.UTF8.GetBytes(json), (status, data) =>
            {
                Debug.Log("Google vision results uploaded" + Encoding.UTF8.GetString(data));
            });
        }

        /// <summary>
        /// Only the Authorization header is set for this request.
        /// </summary>
        public static void DownloadGoogleVisionResults(string genClothId, Action<string> callback)
        {
            NetworkClient client = NetworkClient.New();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = Config.Token;
            // A failed request hands null instead of the response text.
            client.Get(ClothAPIGlossary.GoogleVisionResults(genClothId), headers, (success, data) =>
            {
                callback(success ? Encoding.UTF8.GetString(data) : null);
                // The body is decoded a second time for logging after the callback has run.
                Debug.Log(Encoding.UTF8.GetString(data));
            });
        }

        /// <summary>
        /// Same form as UploadSelectedTexture, except the file gets no explicit name, colorCode
        /// goes as the fileName field and the address comes from a method call.
        /// </summary>
        public static void UploadSelectedSegmentedTexture(ClothCreationParams @params, string colorCode, byte[] bytes, Action<string> callback)
        {
            WWWForm form = new WWWForm();
            form.AddBinaryData("file", bytes);
            form.AddField("clothCreationParams", JsonConvert.SerializeObject(@params));
            form.AddField("fileName", colorCode);
            Debug.Log(JsonConvert.SerializeObject(@params));
            Multipart multipart = Multipart.New();
            multipart.Request(ClothAPIGlossary.UploadSegmentImageForProcess(), form, (success, data) =>
            {
                if (success)
                {
                    callback(Extensions.ToUTF8String(data));
                }
                else
                {
                    callback(null);
                }
            });
        }
    }
}
