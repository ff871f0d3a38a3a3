// Stand-in for the Facebook SDK (Facebook.Unity): Init marks it initialised and calls back; each
// event writes one log line with its data.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized { get; internal set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            Debug.Log("FB.Init");
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { Debug.Log("FB.ActivateApp"); }

        /// <summary>
        /// valueToSum is ignored here; the Facebook SDK sends it along with the event.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB.LogAppEvent " + logEvent + Format(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB.LogPurchase " + logPurchase + " " + currency + Format(parameters));
        }

        internal static string Format(IDictionary<string, object> data)
        {
            return data == null ? "" : " {" + string.Join(", ", data.Select(p => p.Key + ": " + p.Value)) + "}";
        }
    }
}
