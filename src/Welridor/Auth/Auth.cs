/*
 * Talks to Cognito user pools over their JSON protocol. Each public method builds a request body
 * with AuthConfig.AppClientID and passes it to Call, which posts it and parses the reply. Call
 * reports success only when the transfer succeeded and the reply parsed as a JSON object. Each
 * method then reduces that object to what its caller needs: a token, a user id, an error message
 * or just a flag. Only the singleton is held, so calls are independent of each other.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Welridor.Cog;

namespace Welridor.Auth
{
    /// <summary>
    /// Client of the Cognito user pool (its JSON protocol) with AuthConfig's app client and region.
    /// Instance is made on first use, so calls work with or without Init.
    /// </summary>
    public class Auth
    {
        private static Auth m_Instance;

        public static Auth Instance
        {
            get
            {
                if (m_Instance == null) m_Instance = new Auth();
                return m_Instance;
            }
        }

        private string Endpoint
        {
            get
            {
                // Locally, requests go to the local server's /cognito/ path; otherwise they go to
                // the regional service endpoint built from
                // AuthConfig.CognitoIdentityRegion.SystemName.
                return Config.isLocal ? Config.LocalServer + "/cognito/" : "https://cognito-idp." + AuthConfig.CognitoIdentityRegion.SystemName + ".amazonaws.com/";
            }
        }

        public static void Init(Action callback)
        {
            // Forces the singleton into existence; the callback then runs at once, on the caller's
            // thread.
            _ = Instance;
            callback?.Invoke();
        }

        /// <summary>
        /// Hands the IdToken on success, the service's error message on failure.
        /// </summary>
        public void SignIn(string email, string password, Action<bool, string> callback)
        {
            var body = new JObject
            {
                ["AuthFlow"] = "USER_PASSWORD_AUTH",
                ["ClientId"] = AuthConfig.AppClientID,
                ["AuthParameters"] = new JObject { ["USERNAME"] = email, ["PASSWORD"] = password }
            };

            Call("InitiateAuth", body, (success, response) =>
            {
                // On success the token is null when the reply has no AuthenticationResult; on
                // failure the message is null when no JSON came back.
                if (success)
                    callback(true, (string)response["AuthenticationResult"]?["IdToken"]);
                else
                    callback(false, (string)response?["message"]);
            });
        }

        /// <summary>
        /// Hands the new user's id on success, the service's error message on failure.
        /// </summary>
        public void SignUp(string email, string password, Action<bool, string> callback)
        {
            // The e-mail serves both as the username and as the email attribute.
            var body = new JObject
            {
                ["ClientId"] = AuthConfig.AppClientID,
                ["Username"] = email,
                ["Password"] = password,
                ["UserAttributes"] = new JArray(new JObject { ["Name"] = "email", ["Value"] = email })
            };

            Call("SignUp", body, (success, response) =>
            {
                // UserSub is the identifier the pool assigns to the new account.
                callback(success, success ? (string)response["UserSub"] : (string)response?["message"]);
            });
        }

        public void ForgotPassword(string email, Action<bool> callback)
        {
            var body = new JObject
            {
                ["ClientId"] = AuthConfig.AppClientID,
                ["Username"] = email
            };

            // Only the outcome is passed on; the reply body is dropped.
            Call("ForgotPassword", body, (success, response) => callback(success));
        }

        public void ConfirmForgotPassword(string email, string code, string password, Action<bool> callback)
        {
            var body = new JObject
            {
                ["ClientId"] = AuthConfig.AppClientID,
                ["Username"] = email,
                ["ConfirmationCode"] = code,
                ["Password"] = password
            };

            Call("ConfirmForgotPassword", body, (success, response) => callback(success));
        }

        /// <summary>
        /// Posts one operation; the reply is parsed as JSON (null when it holds none).
        /// </summary>
        private void Call(string operation, JObject body, Action<bool, JObject> callback)
        {
            var headers = new Dictionary<string, string>();

            // Every operation is posted to the same endpoint with the same body format, so this
            // header is what names the operation.
            headers.Add("X-Amz-Target", "AWSCognitoIdentityProviderService." + operation);

            headers.Add("Content-Type", "application/x-amz-json-1.1");

            var client = NetworkClient.New();

            client.Post(Endpoint, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)), (success, response) =>
            {
                JObject reply = null;

                try
                {
                    // A null response is read as empty bytes, so a missing body ends in the catch
                    // rather than reaching GetString.
                    reply = JObject.Parse(Encoding.UTF8.GetString(response ?? new byte[0]));
                }
                catch (JsonReaderException)
                {
                    Debug.LogWarning(operation + ": no JSON in the reply");
                }

                if (!success && reply != null)
                    Debug.Log(operation + ": " + (string)reply["__type"] + " " + (string)reply["message"]);

                // A failed transfer that still carries a parsed error body yields false, and the
                // reply is passed along so callers can read its message.
                callback(success && reply != null, reply);
            }, headers);
        }
    }
}
