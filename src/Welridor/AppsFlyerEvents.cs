/*
 * Sends analytics events through a lazily created shared instance. Each method builds a
 * string-to-string dictionary and hands it, with a fixed event name, to AppsFlyer.sendEvent. No
 * state is kept between calls, so the methods may be called in any order. Every value, numbers
 * included, is sent as text.
 */
using System.Collections.Generic;
using AppsFlyerSDK;

namespace Welridor
{
    /// <summary>
    /// Sends the app's analytics events, each with its arguments as the event values.
    /// </summary>
    public class AppsFlyerEvents
    {
        /// <summary>
        /// Created by the first read of Instance and kept in a static field from then on.
        /// </summary>
        private static AppsFlyerEvents m_Instance;

        public static AppsFlyerEvents Instance
        {
            get
            {
                if (m_Instance == null) m_Instance = new AppsFlyerEvents();
                return m_Instance;
            }
        }

        public void InvokeGenderEvent(bool isFemale, string email)
        {
            // The bool is sent as the text "female" when true and "male" when false.
            AppsFlyer.sendEvent("gender", new Dictionary<string, string>
            {
                { "gender", isFemale ? "female" : "male" },
                { "email", email }
            });
        }

        /// <summary>
        /// The second value is whatever identifies the user to the caller (name or e-mail).
        /// </summary>
        public void InvokeClothCreateEvent(string clothId, string user)
        {
            AppsFlyer.sendEvent("cloth_create", new Dictionary<string, string>
            {
                { "clothId", clothId },
                { "user", user }
            });
        }

        public void InvokeClothEvent(string clothId, string darkness, string graphic, string pattern)
        {
            AppsFlyer.sendEvent("cloth", new Dictionary<string, string>
            {
                { "clothId", clothId },
                { "darkness", darkness },
                { "graphic", graphic },
                { "pattern", pattern }
            });
        }

        public void InvokeBuyItem(string item, int price)
        {
            // The price goes out as its decimal text, so 250 becomes "250".
            AppsFlyer.sendEvent("buy_item", new Dictionary<string, string>
            {
                { "item", item },
                { "price", price.ToString() }
            });
        }
    }
}
