using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Welridor.Cog;

namespace Welridor.Currency
{
    /// <summary>
    /// Server calls that spend the user's coins; the server answers "not paid" when they do not
    /// cover the item.
    /// </summary>
    public class CurrencyAPI
    {
        private static string Server
        {
            get
            {
                return Config.isLocal ? Config.LocalServer : "https://app.outfitstudio.example";
            }
        }

        private static Dictionary<string, string> Headers()
        {
            var headerValues = new Dictionary<string, string>();

            headerValues.Add("Authorization", Config.Token);

            return headerValues;
        }

        /// <summary>
        /// Buys the hair style in that colour (hex without '#'); the callback gets the server's text.
        /// </summary>
        public static void AddHairtoWB(string id, string hex, Action<bool, string> callback)
        {
            var form = new WWWForm();

            form.AddField("hairId", id);

            form.AddField("hex", hex);

            NetworkClient.New().Post(Server + "/api/currency/add-hair", form.data, (success, response) =>
            {
                callback(success, response.ToUTF8String());
            }, Headers());
        }

        /// <summary>
        /// Buys the cart entry; the callback gets the coins left on success.
        /// </summary>
        public static void BuyCloth(CartEntry entry, Action<bool, int> callback)
        {
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(entry));

            var headerValues = Headers();

            headerValues.Add("Content-Type", "application/json");

            NetworkClient.New().Post(Server + "/api/currency/buy-cloth", body, (success, response) =>
            {
                if (!success)
                {
                    callback(false, 0);
                    return;
                }

                callback(true, JObject.Parse(response.ToUTF8String()).Value<int>("coins"));
            }, headerValues);
        }

        public static void BuyGif(Action<bool> callback)
        {
            NetworkClient.New().Post(Server + "/api/currency/buy-gif", new byte[0], (success, response) =>
            {
                callback(success);
            }, Headers());
        }
    }
}
