/*
 * Builds a Vision images:annotate request with one WEB_DETECTION feature from a Texture2D. The
 * feature asks for up to 10 results with geo results included, and the image is encoded as PNG and
 * then base64. The request is posted through a new NetworkClient. The reply is parsed into
 * WebDetectionResult and handed to the callback, and then the client's GameObject is destroyed.
 * Config.isLocal routes the call to a local server using the same path.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

namespace Welridor.Cog
{
    public class CogApi
    {
        /// <summary>
        /// The key is appended after "key=", so both URLs must end with that query prefix.
        /// </summary>
        private static string k_Url => Config.isLocal ? Config.LocalServer + "/v1/images:annotate?key=" : "https://vision.googleapis.com/v1/images:annotate?key=";

        private const string k_ApiKey = "YOUR_API_KEY";

        public static void SendImage(Texture2D img, Action<WebDetectionResult> callback)
        {
            NetworkClient client = NetworkClient.New();

            var headerValues = new Dictionary<string, string>();

            headerValues["Content-Type"] = "application/json; charset=UTF-8";

            // These ExpandoObjects serialize to
            // {"requests":[{"features":[...],"image":{"content":...},"imageContext":{"webDetectionParams":{...}}}]}.
            dynamic feature = new System.Dynamic.ExpandoObject();

            feature.type = "WEB_DETECTION";

            feature.maxResults = 10;

            dynamic image = new System.Dynamic.ExpandoObject();

            image.content = Convert.ToBase64String(img.EncodeToPNG());


            dynamic webDetectionParams = new System.Dynamic.ExpandoObject();

            webDetectionParams.includeGeoResults = true;


            dynamic imageContext = new System.Dynamic.ExpandoObject();

            imageContext.webDetectionParams = webDetectionParams;

            dynamic request = new System.Dynamic.ExpandoObject();

            request.features = new List<System.Dynamic.ExpandoObject> { feature };

            request.image = image;

            request.imageContext = imageContext;

            dynamic body = new System.Dynamic.ExpandoObject();

            body.requests = new List<System.Dynamic.ExpandoObject> { request };

            string json = JsonConvert.SerializeObject(body, Formatting.Indented);

            Debug.Log(json);

            // The callback runs whether or not the request succeeded; a failed request hands null.
            client.Post(k_Url + k_ApiKey, System.Text.Encoding.UTF8.GetBytes(json), (bool success, byte[] response) =>
            {
                // The response bytes are decoded on both success and failure.
                Debug.Log(System.Text.Encoding.UTF8.GetString(response));

                WebDetectionResult result = success ? JsonConvert.DeserializeObject<WebDetectionResult>(System.Text.Encoding.UTF8.GetString(response)) : null;

                callback(result);

                // New marks the object DontDestroyOnLoad, so without this each call would leave a
                // persistent GameObject behind.
                UnityEngine.Object.Destroy(client.gameObject);
            }, headerValues);
        }
    }
}
