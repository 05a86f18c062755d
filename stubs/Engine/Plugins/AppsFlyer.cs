// Stand-in for the AppsFlyer analytics SDK: each event is printed and recorded instead of sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppsFlyerSDK
{
    public static class AppsFlyer
    {
        public static readonly List<(string name, Dictionary<string, string> values)> Sent = new List<(string, Dictionary<string, string>)>();

        public static void sendEvent(string eventName, Dictionary<string, string> eventValues)
        {
            Sent.Add((eventName, eventValues));
            var values = eventValues == null ? "" : string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value));
            Console.WriteLine("AppsFlyer event: " + eventName + " {" + values + "}");
        }
    }
}
