// Stand-in for Unity Analytics (UnityEngine.Analytics): each event writes one log line naming the
// call and its data.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum StoreType { Soft, Premium }

    /// <summary>
    /// Every method here returns void and only logs. In Unity, each one returns an AnalyticsResult
    /// and sends the event to the analytics service.
    /// </summary>
    public static class AnalyticsEvent
    {
        static void Send(string call, object data = null, IDictionary<string, object> eventData = null)
        {
            Debug.Log("AnalyticsEvent." + call + (data == null ? "" : " " + data) + Facebook.Unity.FB.Format(eventData));
        }

        public static void GameStart() { Send("GameStart"); }
        public static void GameOver(object name = null, IDictionary<string, object> eventData = null) { Send("GameOver", name, eventData); }
        public static void ScreenVisit(string screenName) { Send("ScreenVisit", screenName); }
        public static void Custom(string customEventName, IDictionary<string, object> eventData = null) { Send("Custom", customEventName, eventData); }
        public static void StoreOpened(StoreType storeType) { Send("StoreOpened", storeType); }
        public static void StoreItemClick(StoreType storeType, string itemId) { Send("StoreItemClick", storeType + " " + itemId); }
        public static void IAPTransaction(string transactionContext, float price, string itemId) { Send("IAPTransaction", transactionContext + " " + price + " " + itemId); }
        public static void AdOffer(bool rewarded) { Send("AdOffer", rewarded); }
        public static void AdStart(bool rewarded) { Send("AdStart", rewarded); }
        public static void AdComplete(bool rewarded) { Send("AdComplete", rewarded); }
        public static void AdSkip(bool rewarded) { Send("AdSkip", rewarded); }
        public static void PostAdAction(bool rewarded) { Send("PostAdAction", rewarded); }
        public static void LevelStart(string levelName) { Send("LevelStart", levelName); }
        public static void LevelComplete(int levelIndex) { Send("LevelComplete", levelIndex); }
        public static void LevelComplete(string levelName) { Send("LevelComplete", levelName); }
        public static void LevelFail(string levelName) { Send("LevelFail", levelName); }
        public static void LevelQuit(string levelName) { Send("LevelQuit", levelName); }
        public static void LevelSkip(string levelName) { Send("LevelSkip", levelName); }
        public static void LevelUp(string levelName) { Send("LevelUp", levelName); }
    }
}
