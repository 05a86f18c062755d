/*
 * Static helpers that send user-profile and GIF requests to the backend and report the outcome
 * through a callback. Most methods create a fresh NetworkClient, add Config.Token as the
 * Authorization header, build a WWWForm, and POST or GET to an APIGlossary endpoint. The reply is
 * reduced to a success flag, plus decoded text where the caller needs it. SaveGifOnBE goes through
 * Multipart instead, passing the whole form rather than a header dictionary. Callbacks fire
 * asynchronously, once the request's coroutine finishes.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using Welridor.Cog;
using UnityEngine;

#endregion

namespace Welridor
{
    public class API
    {
        static Action<bool, byte[]> test;

        /// <summary>
        /// The analytics gender event is raised before the request is sent, and it uses
        /// User.Current.email rather than the emailId argument.
        /// </summary>
        public static void SetGender(bool isFemale, string emailId, Action<bool> callback = null)
        {
            var client = NetworkClient.New();

            WWWForm form = new WWWForm();

            form.AddField("gender", isFemale ? "female" : "male");

            form.AddField("emailId", emailId);

            Dictionary<string, string> headerValues = new Dictionary<string, string>();

            headerValues.Add("Authorization", Config.Token);

            AppsFlyerEvents.Instance.InvokeGenderEvent(isFemale, User.Current.email);

            // The response body is discarded, and a null callback is allowed.
            client.Post(APIGlossary.setGender, headerValues, form.data, (success, response) => { callback?.Invoke(success); });
        }

        /// <summary>
        /// A zero height and a null or empty name are left out of the form, so
        /// SetHeightAndUsername(170) sends only height=170 and a call with all defaults posts an
        /// empty form.
        /// </summary>
        public static void SetHeightAndUsername(int height = 0, string userName = null, Action<bool> callback = null)
        {
            var client = NetworkClient.New();

            var form = new WWWForm();

            if (height != 0)
                form.AddField("height", height);

            if (!userName.IsNullOrEmpty())
                form.AddField("avatarName", userName);

            var headerValues = new Dictionary<string, string>();

            headerValues.Add("Authorization", Config.Token);

            // The response is logged, then the callback gets the success flag.
            client.Post(APIGlossary.setHeightName, headerValues, form.data, (success, response) => { Debug.Log(Encoding.UTF8.GetString(response)); callback?.Invoke(success); });
        }

        /// <summary>
        /// The callback is invoked without a null check, so it must be supplied. It gets the UTF-8
        /// body on success and null on failure.
        /// </summary>
        public static void GetUserInfo(Action<bool, string> callback)
        {
            var client = NetworkClient.New();

            var headerValues = new Dictionary<string, string>();

            headerValues.Add("Authorization", Config.Token);

            client.Get(APIGlossary.isNewUser, headerValues, (success, response) =>
            {
                if (success)
                {
                    callback(true, Encoding.UTF8.GetString(response));

                    Debug.Log(Encoding.UTF8.GetString(response));
                }
                else
                {
                    // A failed request reports false, with null data.
                    callback(false, null);
                }
            });
        }

        /// <summary>
        /// The payload is sent as the form field "token". Only the success flag reaches the caller.
        /// </summary>
        public static void CallForWelcomeEmail(string payload, Action<bool> callback)
        {
            var client = NetworkClient.New();

            var headerValues = new Dictionary<string, string>();

            headerValues.Add("Authorization", Config.Token);

            var form = new WWWForm();

            form.AddField("token", payload);

            client.Post(APIGlossary.callForWelcomeEmail, headerValues, form.data, (success, response) =>
            {
                if (success)
                {
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });
        }

        /// <summary>
        /// The bytes are uploaded as a file named "output.gif" under the field "data". Both
        /// branches decode the reply, so the caller also gets the server's text when the request
        /// fails.
        /// </summary>
        public static void SaveGifOnBE(Byte[] bytes, string email, Action<bool, string> callback)
        {
            var form = new WWWForm();

            form.AddBinaryData("data", bytes, "output.gif");

            form.AddField("email", email);


            var multi = Multipart.New();

            multi.Request(APIGlossary.SaveGif, form, (success, data) =>
            {
                if (success)
                {
                    callback(true, data.ToUTF8String());
                }
                else
                {
                    callback(false, data.ToUTF8String());
                }
            });
        }

        /// <summary>
        /// Only the email field is posted, and the body of the response is ignored.
        /// </summary>
        public static void EmailGif(string email, Action<bool> callback)
        {
            var client = NetworkClient.New();

            var headerValues = new Dictionary<string, string>();

            headerValues.Add("Authorization", Config.Token);

            var form = new WWWForm();


            form.AddField("email", email);

            client.Post(APIGlossary.EmailGif, headerValues, form.data, (success, response) =>
            {
                if (success)
                {
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });
        }
    }
}
