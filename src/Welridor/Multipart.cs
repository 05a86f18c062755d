using System;
using System.Collections;
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Posts a WWWForm as multipart data with the form's own headers. Like NetworkClient, each
    /// client lives on its own GameObject kept across scene loads.
    /// </summary>
    public class Multipart : MonoBehaviour
    {
        public static Multipart New()
        {
            var go = new GameObject("Multipart");

            DontDestroyOnLoad(go);

            return go.AddComponent<Multipart>();
        }

        /// <summary>
        /// The callback gets the response bytes on failure too, which may hold the server's error.
        /// form.headers is a fresh copy on each read, so an Authorization value is handed here.
        /// </summary>
        public void Request(string url, WWWForm form, Action<bool, byte[]> response, string authorization = null)
        {
            StartCoroutine(RequestCo(url, form, response, authorization));
        }

        private IEnumerator RequestCo(string url, WWWForm form, Action<bool, byte[]> response, string authorization)
        {
            var headers = form.headers;
            if (authorization != null) headers["Authorization"] = authorization;
            var request = new WWW(url, form.data, headers);

            yield return request;

            response(string.IsNullOrEmpty(request.error), request.bytes);
        }
    }
}
