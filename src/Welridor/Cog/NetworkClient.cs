/*
 * Runs a single WWW request in a coroutine on its own GameObject and reports the result as
 * (success, bytes). New creates the object and keeps it across scene loads. The caller owns it and
 * must destroy it when done. Only the most recently started coroutine is tracked, and Dispose
 * stops that one. Success means the request's error string is null or empty.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

#endregion

namespace Welridor.Cog
{
    public class NetworkClient : MonoBehaviour, IDisposable
    {
        private Coroutine coroutine;

        /// <summary>
        /// Unity components are created through AddComponent, so instances come from New.
        /// </summary>
        private NetworkClient()
        {
        }

        public static NetworkClient New()
        {
            var go = new GameObject("NetworkClient");

            DontDestroyOnLoad(go);

            return go.AddComponent<NetworkClient>();
        }

        public void Dispose()
        {
            // Stops only the last started request. Earlier coroutines on this client keep running.
            if (coroutine != null) StopCoroutine(coroutine);
        }

        public void Post(string url, byte[] data, Action<bool, byte[]> response, Dictionary<string, string> headers)
        {
            coroutine = StartCoroutine(PostCo(url, data, response, headers));
        }

        /// <summary>
        /// This overload reorders the arguments to match the other Post signature.
        /// </summary>
        public void Post(string url, Dictionary<string, string> headers, byte[] data, Action<bool, byte[]> response) => Post(url, data, response, headers);

        private IEnumerator PostCo(string url, byte[] data, Action<bool, byte[]> response, Dictionary<string, string> headers)
        {
            var request = new WWW(url, data, headers);

            yield return request;

            // On an error the response body bytes are still passed, so callers can read the
            // server's message.
            if (!string.IsNullOrEmpty(request.error))
                response(false, request.bytes);
            else
                response(true, request.bytes);
        }

        public void Get(string url, Dictionary<string, string> headers, Dictionary<string, object> fields, Action<bool, byte[]> response)
        {
            // Each pair is appended as written, using its ToString form. For example, {a:1,b:2}
            // produces url?a=1&b=2.
            if (fields != null)
            {
                url += "?";
                var first = true;
                foreach (var field in fields)
                {
                    if (!first) url += "&";
                    url += field.Key + "=" + field.Value;
                    first = false;
                }
            }

            // The Get overloads share GetCo and differ only in how the URL is built.
            coroutine = StartCoroutine(GetCo(url, headers, response));
        }

        public void Get(string url, Dictionary<string, string> headers, Action<bool, byte[]> response)
        {
            coroutine = StartCoroutine(GetCo(url, headers, response));
        }

        private IEnumerator GetCo(string url, Dictionary<string, string> headers, Action<bool, byte[]> response)
        {
            var request = new WWW(url, null, headers);

            yield return request;

            // On an error, GET returns request.text re-encoded as UTF-8 rather than the raw bytes.
            if (!string.IsNullOrEmpty(request.error))
                response(false, Encoding.UTF8.GetBytes(request.text));
            else
                response(true, request.bytes);
        }
    }
}
