using System;
using System.Collections.Generic;
using UnityEngine;

public class WelcomeReward {

    long lastPlayTime;

    /// <summary>
    /// Needs to be call one time only.
    /// </summary>
    public void Initialize() {
        // With no saved time, the default is now, so a first launch never gets a reward.
        lastPlayTime = ZentaBex.Settings.LoadLong("SettingsLastPlayTime", DateTimeOffset.Now.ToUnixTimeSeconds());
        Debug.Log("-[Ball Action]: Welcome Reward: Last Play Time" + DateTimeOffset.FromUnixTimeSeconds(lastPlayTime).ToString());
    }

    /// <summary>
    /// Set the last play time to the current play time.
    /// </summary>
    public void SetLastPlayTime() {
        SetLastPlayTime(DateTimeOffset.Now.ToUnixTimeSeconds());
    }

    public void SetLastPlayTime(long newTime) {
        lastPlayTime = newTime;
        ZentaBex.Settings.Save("SettingsLastPlayTime", lastPlayTime);
    }

    /// <summary>
    /// Grants the reward, sends an analytics event with whole hours away past the 15-minute
    /// threshold, and stores a new last-play time.
    /// </summary>
    public int GetRewardAndProcess() {
        int reward = GetReward();
        // Read before SetLastPlayTime below moves the last play time to now.
        long actualElapsedTime = DateTimeOffset.Now.ToUnixTimeSeconds() - lastPlayTime - Constants.WRMinTimeReward;
        if (reward > 0) {
            SetLastPlayTime();
        }
        long hours = actualElapsedTime / 3600L;
        // Stores twice the current Unix time, which puts lastPlayTime far in the future. Elapsed
        // time then stays negative, so GetReward returns 0 and IsRewardTime stays false until a
        // SetLastPlayTime call replaces it.
        SetLastPlayTime(DateTimeOffset.Now.ToUnixTimeSeconds() * 2);
        string eventName = "Offline Earnings";
        Dictionary<string, object> information = new Dictionary<string, object>();
        information.Add("hours", Mathf.FloorToInt(hours));
        ZentaBex.AnalyticsService.CustomEvent(eventName, information);
        return reward;
    }

    /// <summary>
    /// Get the current reward
    /// </summary>
    /// <returns>Current reward</returns>
    public int GetReward() {
        long elapsedTime = DateTimeOffset.Now.ToUnixTimeSeconds() - lastPlayTime;
        // With both debug flags on, the elapsed time is forced to 220000 seconds, which is past
        // the cap, so the reward is 1310.
        if (DebugSettings.DebugMode && DebugSettings.RewardAlwaysShow) {
            elapsedTime = DebugSettings.RewardElapsedTime;
        }
        if (elapsedTime > Constants.WRMinTimeReward) {
            // Whole minutes past the 900-second threshold. For 3600 seconds away, (3600 - 900) /
            // 60 = 45, giving a reward of 95, clamped to 50..1310.
            long rewardOut = (elapsedTime - Constants.WRMinTimeReward) / 60;
            return (int)Mathf.Clamp(Constants.WRRewardMinReward + (Constants.WRRewardPerMinute * rewardOut), Constants.WRRewardMinReward, Constants.WRRewardMaxReward);
        }
        return 0;
    }

    /// <summary>
    /// Verify if we show the reward popup
    /// </summary>
    /// <returns>True if we can show, otherwise we cannot.</returns>
    public bool IsRewardTime() {
        if (DebugSettings.DebugMode && DebugSettings.RewardAlwaysShow) {
            return true;
        }
        if (DateTimeOffset.Now.ToUnixTimeSeconds() - lastPlayTime > Constants.WRMinTimeReward) {
            return true;
        }
        return false;
    }
}
