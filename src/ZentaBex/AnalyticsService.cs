/*
 * Reports gameplay, UI, store and ad events to two sinks: Unity Analytics through AnalyticsEvent,
 * and the Facebook SDK through the private SendToFacebook helpers. Each public event method logs
 * to the Unity console, sends the Unity event first and then forwards the event to Facebook. While
 * the Facebook SDK is not initialized, the Facebook copy is dropped and initialization is started
 * instead. Separately, FinalizeFacebookAutoData adds session totals to Settings keys for the first
 * and second 24-hour windows after the first play. SendAutoDataToFacebook, run once Facebook
 * finishes initializing, sends each day's summary once and records that it was sent.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine;
using System;


namespace ZentaBex
{
    public static class AnalyticsService
    {
        /// <summary>
        /// If the SDK is already up, the app is activated here; otherwise UseFacebook starts
        /// FB.Init, and HandleFacebookActivation activates the app when the init callback runs, so
        /// activation happens on either path.
        /// </summary>
        public static void Initialize()
        {
            if(UseFacebook())
            {
                Facebook.Unity.FB.ActivateApp();
            }
        }



        //General Analtyics
        public static void AppStart()
        {
            Debug.Log("-[ZENTABEX] Analytics: App Start");

            // Goes through CustomEvent, so the event reaches both Unity Analytics and Facebook
            // with an empty parameter set.
            CustomEvent("app_start", new Dictionary<string, object>());
        }

        public static void AppFinish()
        {
            Debug.Log("-[ZENTABEX] Analytics: App Finish");

            CustomEvent("app_finish", new Dictionary<string, object>());
            SendToFacebook("app_finish");
        }

        public static void GameStart()
        {
            Debug.Log("-[ZENTABEX] Analytics: Game Start");

            AnalyticsEvent.GameStart();
            SendToFacebook("game_start");
        }

        public static void GameOver()
        {
            Debug.Log("-[ZENTABEX] Analytics: Game Over");

            AnalyticsEvent.GameOver();
            SendToFacebook("Game Over");
        }
        public static void GameOver(Dictionary<string, object> eventData)
        {
            Debug.Log("-[ZENTABEX] Analytics: Game Over");

            AnalyticsEvent.GameOver("Game Over", eventData);
            // Facebook is given a copy of eventData rather than the caller's dictionary; the copy
            // constructor throws ArgumentNullException for a null eventData, and that call comes
            // after the Unity event.
            SendToFacebook("Game Over", new Dictionary<string,object>(eventData));
        }

        public static void ScreenShow(string screenName)
        {
            Debug.Log("-[ZENTABEX] Analytics: Screen Visit");

            AnalyticsEvent.ScreenVisit(screenName);
            // Unity takes the name as its screen argument, while Facebook gets a fixed event name
            // with the name carried in a screen_name parameter.
            SendToFacebook("screen_show", "screen_name", screenName);
        }

        //General UI
        public static void Sound(bool enabled)
        {
            Debug.Log("-[ZENTABEX] Analytics: Sound enabled: " + enabled);
            
            // The same dictionary goes to both Unity and Facebook, unlike GameOver and
            // CustomEvent, which copy it for Facebook; the flag stays a bool rather than being
            // turned into a string.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("on", enabled);

            AnalyticsEvent.Custom("Sound On", dict);
            SendToFacebook("Sound On", dict);
        }

        public static void Vibration(bool enabled)
        {
            Debug.Log("-[ZENTABEX] Analytics: Vibration enabled: " + enabled);

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("on", enabled);

            AnalyticsEvent.Custom("Vibration On", dict);
            SendToFacebook("Vibration On", dict);
        }

        //Store Analytics
        public static void StoreOpen(StoreType storeType = StoreType.Premium)
        {
            Debug.Log("-[ZENTABEX] Analytics: Store Open");

            AnalyticsEvent.StoreOpened(storeType);
            // Facebook receives the enum member's name, e.g. StoreType.Premium becomes "Premium".
            SendToFacebook("store_open", "store_type", storeType.ToString());
        }

        public static void StoreItemSelected(string itemName, StoreType storeType = StoreType.Premium)
        {
            Debug.Log("-[ZENTABEX] Analytics: Store Item Selected. Item: " + itemName);

            AnalyticsEvent.StoreItemClick(storeType, itemName);

            SendToFacebook("store_item_selected", "store_item", itemName, "store_type", storeType.ToString());
        }

        public static void StoreItemBuyed(string transactionContext, float price, string isoCurrencyCode, string itemName)
        {
            Debug.Log("-[ZENTABEX] Analytics: Store Buy Item. Item Id:" + itemName + ". price: " + price);

            // Unity gets the context, price and item name but no currency; Facebook gets a
            // purchase record with the price and currency, and the item name as a parameter.
            AnalyticsEvent.IAPTransaction(transactionContext, price, itemName);
            SendToFacebookPurchase(price, isoCurrencyCode, itemName);
        }
        public static void StoreItemBuyed(string transactionContext, decimal price, string isoCurrencyCode, string itemName)
        {
            // The decimal is narrowed to float, which holds about seven significant digits, so
            // 0.99m becomes the nearest float to 0.99 rather than exactly 0.99.
            StoreItemBuyed(transactionContext, (float)price, isoCurrencyCode, itemName);
        }

        //General ADs
        public static void AdOffer(bool rewarded)
        {
            Debug.Log("-[ZENTABEX] Analytics: AD Offer. Rewarded: " + rewarded);

            AnalyticsEvent.AdOffer(rewarded);

            // bool.ToString yields "True" or "False", so Facebook receives capitalised strings
            // while Unity receives the bool itself.
            SendToFacebook("ad_offer", "ad_is_rewarded", rewarded.ToString());
        }

        public static void AdStartShow(bool rewarded)
        {
            Debug.Log("-[ZENTABEX] Analytics: AD Start Show. Rewarded: " + rewarded);

            AnalyticsEvent.AdStart(rewarded);

            SendToFacebook("ad_show", "ad_is_rewarded", rewarded.ToString());
        }

        public static void AdFinishShow(bool rewarded)
        {
            Debug.Log("-[ZENTABEX] Analytics: AD Finish Show. Rewarded: " + rewarded);

            AnalyticsEvent.AdComplete(rewarded);

            SendToFacebook("ad_finish", "ad_is_rewarded", rewarded.ToString());
        }

        public static void AdSkiped(bool rewarded)
        {
            Debug.Log("-[ZENTABEX] Analytics: AD Skiped. Rewarded: " + rewarded);

            AnalyticsEvent.AdSkip(rewarded);

            SendToFacebook("ad_skiped", "ad_is_rewarded", rewarded.ToString());
        }

        public static void AdCompleteAdAction(bool rewarded)
        {
            Debug.Log("-[ZENTABEX] Analytics: AD action complete. Rewarded: " + rewarded);

            AnalyticsEvent.PostAdAction(rewarded);

            SendToFacebook("ad_completed_action", "ad_is_rewarded", rewarded.ToString());
        }

        public static void StageComplete(int stage)
        {
            Debug.Log("-[ZENTABEX] Analytics: Stage Complete. Stage: " + stage);

            // Uses the integer overload of LevelComplete; Facebook gets a separate event name with
            // the stage as a decimal string, e.g. 12 becomes "12".
            AnalyticsEvent.LevelComplete(stage);

            SendToFacebook("Stage Clear", "stage", stage.ToString());
        }

        //Generic Level Events
        public static void LevelStart(string levelName)
        {
            Debug.Log("-[ZENTABEX] Analytics: Level Start. Level Name: " + levelName);

            // Each level method pairs a Unity level event with a Facebook event whose level_name
            // parameter carries the same name.
            AnalyticsEvent.LevelStart(levelName);

            SendToFacebook("level_start", "level_name", levelName);
        }

        public static void LevelComplete(string levelName)
        {
            Debug.Log("-[ZENTABEX] Analytics: Level Complete. Level Name: " + levelName);

            AnalyticsEvent.LevelComplete(levelName);

            SendToFacebook("level_complete", "level_name", levelName);
        }

        public static void LevelFail(string levelName)
        {
            Debug.Log("-[ZENTABEX] Analytics: Level Fail. Level Name: " + levelName);

            AnalyticsEvent.LevelFail(levelName);

            SendToFacebook("level_fail", "level_name", levelName);
        }

        public static void LevelQuit(string levelName)
        {
            Debug.Log("-[ZENTABEX] Analytics: Level Quit. Level Name: " + levelName);

            AnalyticsEvent.LevelQuit(levelName);

            SendToFacebook("level_quit", "level_name", levelName);
        }

        public static void LevelSkip(string levelName)
        {
            Debug.Log("-[ZENTABEX] Analytics: Level Skip. Level Name: " + levelName);

            AnalyticsEvent.LevelSkip(levelName);

            SendToFacebook("level_skip", "level_name", levelName);
        }

        public static void LevelUp(string levelName)
        {
            Debug.Log("-[ZENTABEX] Analytics: Level Up. Level Name: " + levelName);

            AnalyticsEvent.LevelUp(levelName);

            SendToFacebook("level_up", "level_name", levelName);
        }

        //CustomEvent
        public static void CustomEvent(string eventName, Dictionary<string, object> customEvent)
        {
            Debug.Log("-[ZENTABEX] Analytics: Send CustomEvent");

            AnalyticsEvent.Custom(eventName, customEvent);
            // Unity receives customEvent as passed in, and Facebook receives a new dictionary
            // holding the same entries.
            SendToFacebook(eventName, new Dictionary<string, object>(customEvent));
        }


        /// <summary>
        /// Returns true only when the SDK is already initialized. Otherwise it calls FB.Init with
        /// HandleFacebookActivation and returns false, so the current event is not sent to Facebook
        /// and is not kept for later. Each call made before initialization completes calls FB.Init
        /// again.
        /// </summary>
        static bool UseFacebook()
        {
            if(!Facebook.Unity.FB.IsInitialized)
            {
                Debug.Log("-[ZENTABEX] Analytics: Facebook Don't initialized. Initializing Facebook Analytics NOW");
                Facebook.Unity.FB.Init(HandleFacebookActivation);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Runs as the FB.Init callback. It activates the app and then checks for pending day
        /// summaries, so those summaries go out as soon as the SDK is ready.
        /// </summary>
        static void HandleFacebookActivation()
        {
            Facebook.Unity.FB.ActivateApp();
            SendAutoDataToFacebook();
        }

        /// <summary>
        /// Sends at most one day's summary per call, checking Day 1 before Day 2. forced makes the
        /// check act as if one day has passed.
        /// </summary>
        public static void SendAutoDataToFacebook(bool forced = false)
        {
            if (!Facebook.Unity.FB.IsInitialized)
            {
                Debug.Log("-[ZENTABEX] Analytics: Facebook Autodata: Facebook don't initialized.");
                return;
            }

            Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook.");

            // When no first play time is stored, the current time is used as the default, which
            // gives zero days and sends nothing. This method only reads the key;
            // FinalizeFacebookAutoData stores it when the first session ends.
            long firstPlayTime = Settings.Load("FacebookAnalyticsFirstPlayTime", DateTime.Now.Ticks);
            DateTime firstPlayDate = new DateTime(firstPlayTime);
            // Truncating to midnight makes totalDays count calendar days. With a first play at
            // 23:00 and a check at 01:00 the next day, 25 hours have passed since that midnight,
            // which gives 1 and sends the Day 1 summary after only two real hours.
            firstPlayDate = new DateTime(firstPlayDate.Year, firstPlayDate.Month, firstPlayDate.Day, 0, 0, 0);

            DateTime currentDate = DateTime.Now;
            int totalDays = (int)(currentDate - firstPlayDate).TotalDays;

            if(forced)
            {
                // A value of 1 meets the Day 1 condition but never the Day 2 one, which needs more
                // than 1, so forcing can only send the Day 1 summary early.
                totalDays = 1;
            }

            bool firstDataSent = Settings.Load("FacebookAnalyticsFirstDataSent", false);
            bool secondDataSent = Settings.Load("FacebookAnalyticsSecondDataSent", false);

            Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Sent First Day Date?: " + firstDataSent);
            Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Sent Second Day Date?: " + secondDataSent);
            Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Days from first play: " + totalDays);

            if (!firstDataSent && totalDays > 0)
            {
                Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Sending First Day Data");

                // The flag is saved before the three events, so a later call will not resend this
                // summary. The SDK was confirmed initialized at the top, so the sends below pass
                // their own UseFacebook check.
                Settings.Save("FacebookAnalyticsFirstDataSent", true);

                int sessionTime = Settings.Load("FacebookAnalyticsFirstDataSessionLength", 0);
                // These defaults are reported when no session was stored in the first window: 0,
                // "Main Screen" and "0-5".
                string lastScreen = Settings.Load("FacebookAnalyticsFirstDataLastScreen", "Main Screen");
                string stageString = Settings.Load("FacebookAnalyticsFirstDataStageString", "0-5");

                Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Session Length: " + sessionTime);
                Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Last Screen: " + lastScreen);
                Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Stage: " + stageString);

                SendToFacebook("Day 1 Session", new Dictionary<string, object>() { { "session", sessionTime } });
                SendToFacebook("Day 1 Play Place", new Dictionary<string, object>() { { "place", lastScreen } });
                SendToFacebook("Day 1 Play Stage", new Dictionary<string, object>() { { "stage", stageString } });
            }
            else if (!secondDataSent && totalDays > 1)
            {
                Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Sending Second Day Data");

                // Reached only when Day 1 was already sent or not yet due. When both summaries are
                // pending with totalDays at 2, one call sends Day 1 and the next call sends Day 2.
                Settings.Save("FacebookAnalyticsSecondDataSent", true);

                int sessionTime = Settings.Load("FacebookAnalyticsSecondDataSessionLength", 0);
                string lastScreen = Settings.Load("FacebookAnalyticsSecondDataLastScreen", "Main Screen");
                string stageString = Settings.Load("FacebookAnalyticsSecondDataStageString", "0-5");

                Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Session Length: " + sessionTime);
                Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Last Screen: " + lastScreen);
                Debug.Log("-[ZENTABEX] Analytics: Check for AutoData to Facebook. Stage: " + stageString);

                SendToFacebook("Day 2 Session", new Dictionary<string, object>() { { "session", sessionTime } });
                SendToFacebook("Day 2 Play Place", new Dictionary<string, object>() { { "place", lastScreen } });
                SendToFacebook("Day 2 Play Stage", new Dictionary<string, object>() { { "stage", stageString } });
            }
        }

        public static void FinalizeFacebookAutoData(float currentSessionTime, string lastScreen, int stage)
        {
            Debug.Log("-[ZENTABEX] Analytics: Save the AutoData for Facebook.");

            long firstPlayTime = Settings.Load("FacebookAnalyticsFirstPlayTime", DateTime.Now.Ticks);
            // The first session to end keeps its time as the first play time for later day counts.
            Settings.Save("FacebookAnalyticsFirstPlayTime", firstPlayTime);
            // The raw ticks are used here without midnight truncation, so the windows below are
            // 24-hour spans, while SendAutoDataToFacebook counts calendar days.
            DateTime firstPlayDate = new DateTime(firstPlayTime);

            DateTime currentDate = DateTime.Now;

            bool firstDataSent = Settings.Load("FacebookAnalyticsFirstDataSent", false);
            bool secondDataSent = Settings.Load("FacebookAnalyticsSecondDataSent", false);

            // The cast truncates toward zero: 30 hours gives 1, and 23 hours gives 0.
            int totalDays = (int)(currentDate - firstPlayDate).TotalDays;

            // "21+" is the fallback, so any stage outside the four ranges, including negatives,
            // lands here: -1 and 21 give "21+", and 7 gives "6-10".
            string stageString = "21+";
            if (stage >= 0 && stage <= 5)
            {
                stageString = "0-5";
            }

            if (stage >= 6 && stage <= 10)
            {
                stageString = "6-10";
            }

            if (stage >= 11 && stage <= 15)
            {
                stageString = "11-15";
            }

            if (stage >= 16 && stage <= 20)
            {
                stageString = "16-20";
            }

            // Adds to the first-day totals only within 24 hours of the first play, and to the Day 2
            // totals from the second 24-hour window on, until the Day 2 summary is sent.
            if (!firstDataSent && totalDays < 1)
            {
                // The session time is divided by 60 and floored before it is added to the stored
                // total: 150 adds 2, and 59 adds nothing.
                int sessionLength = Settings.Load("FacebookAnalyticsFirstDataSessionLength", 0) + Mathf.FloorToInt(currentSessionTime / 60);
                Settings.Save("FacebookAnalyticsFirstDataSessionLength", sessionLength);
                Settings.Save("FacebookAnalyticsFirstDataLastScreen", lastScreen);
                Settings.Save("FacebookAnalyticsFirstDataStageString", stageString);

                Debug.Log("-[ZENTABEX] Analytics: Save the AutoData for Facebook:  First Day. Session : " + sessionLength + ". Last Screen: " + lastScreen + ". Stage: " + stage);
            }
            else if(!secondDataSent && totalDays >= 1)
            {
                // When the Day 1 summary was sent on a calendar-day change but fewer than 24 hours
                // have passed, as in the 23:00 to 01:00 case, a session ending then matches
                // neither branch and nothing is stored.
                int sessionLength = Settings.Load("FacebookAnalyticsSecondDataSessionLength", 0) + Mathf.FloorToInt(currentSessionTime / 60);
                Settings.Save("FacebookAnalyticsSecondDataSessionLength", sessionLength);
                Settings.Save("FacebookAnalyticsSecondDataLastScreen", lastScreen);
                Settings.Save("FacebookAnalyticsSecondDataStageString", stageString);

                Debug.Log("-[ZENTABEX] Analytics: Save the AutoData for Facebook:  Second Day. Session : " + sessionLength + ". Last Screen: " + lastScreen + ". Stage: " + stage);
            }
        }

        /// <summary>
        /// Parameters are added only for non-empty names, so a value given with an empty name is
        /// dropped, and all values are sent as strings. If both names are equal, Dictionary.Add
        /// throws ArgumentException.
        /// </summary>
        static void SendToFacebook(string eventName, string parameterName = "", string parameterValue = "", string parameterName2 = "", string parameterValue2 = "")
        {
            if (!UseFacebook())
            {
                Debug.Log("-[ZENTABEX] Analytics: Dont send Facebook Event: "+ eventName + ". Facebook Starting...");
                
                return;
            }

            var evtParams = new Dictionary<string, object> { };

            if(!string.IsNullOrEmpty(parameterName))
            {
                evtParams.Add(parameterName, parameterValue);
            }

            if (!string.IsNullOrEmpty(parameterName2))
            {
                evtParams.Add(parameterName2, parameterValue2);
            }

            Debug.Log("-[ZENTABEX] Analytics: Send to Facebook the Event: " + eventName);

            Facebook.Unity.FB.LogAppEvent(eventName, parameters: evtParams);
            
        }

        /// <summary>
        /// Passes the dictionary through unchanged and writes no console log, whether the event is
        /// sent or dropped, unlike the string overload.
        /// </summary>
        static void SendToFacebook(string eventName, Dictionary<string, object> parameters)
        {
            if (!UseFacebook())
            {
                return;
            }

            Facebook.Unity.FB.LogAppEvent(eventName, parameters: parameters);

        }
        
        /// <summary>
        /// Uses FB.LogPurchase rather than a plain app event. The item name parameter is left out
        /// when empty, and the currency code is passed through as given.
        /// </summary>
        static void SendToFacebookPurchase(float price, string isoCurrencyCode, string itemName)
        {
            if (!UseFacebook())
            {
                return;
            }

            var evtParams = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(itemName))
            {
                evtParams.Add("store_buyed_item_name", itemName);
            }

            Facebook.Unity.FB.LogPurchase(price, isoCurrencyCode, evtParams);
        }
    }
}
