/*
 * Checks the game's pricing, offline reward and text lookup rules through their public calls. The
 * inflation tests rely on values persisting between instances: a second Initialize reads back what
 * the first one changed, and Reset clears the saved values as well as the live ones. The reward
 * tests put a last-play time in Settings before Initialize, since the reward is derived from the
 * gap to now.
 */
using System;
using UnityEngine;
using Xunit;
using ZentaBex;

public class InflationRulesTests : GameTest
{
    [Fact]
    public void PricesGrowByTheirPercentAndResetBringsStartValues()
    {
        InflationUtils inflation = new InflationUtils();
        inflation.Initialize();
        inflation.ComputeNextForceUpgrade();
        inflation.ComputeNextResistanceUpgrade();
        inflation.ComputeNextCoinUpgrade();
        inflation.ComputeNextSkinBuy();
        // Each price is its start value (100, 250, 150, 200, as read back after Reset) raised
        // once: 100 to 130 and 250 to 325 are both +30%, 150 goes to 202 and 200 to 230.
        Assert.Equal(130, inflation.GetForceUpgradePrice());
        Assert.Equal(325, inflation.GetResistanceUpgradePrice());
        Assert.Equal(202, inflation.GetCoinsUpgradePrice());
        Assert.Equal(230, inflation.GetNewSkinPrice());
        Assert.Equal(2, inflation.GetForceUpgrade());
        // Coin inflation stands at 110 after one coin upgrade, and 250 coins scale by it to 275,
        // that is 250 × 110 / 100.
        Assert.Equal(110, inflation.GetCoinsUpdateInflation());
        Assert.Equal(275, inflation.GetCoinsWithInflation(250));

        // A second start reads the saved values back.
        InflationUtils restarted = new InflationUtils();
        restarted.Initialize();
        Assert.Equal(130, restarted.GetForceUpgradePrice());

        // Stage progress is changed before Reset so that the later enemy inflation check of 0
        // shows Reset clears it too.
        restarted.ComputeGoNextStage(1);
        restarted.Reset();
        Assert.Equal(100, restarted.GetForceUpgradePrice());
        Assert.Equal(250, restarted.GetResistanceUpgradePrice());
        Assert.Equal(150, restarted.GetCoinsUpgradePrice());
        Assert.Equal(200, restarted.GetNewSkinPrice());
        Assert.Equal(1, restarted.GetForceUpgrade());
        Assert.Equal(0, restarted.GetEnemyInflation());
        // A fresh instance after Reset must read the start prices, so Reset also overwrites what
        // was saved.
        InflationUtils afterReset = new InflationUtils();
        afterReset.Initialize();
        Assert.Equal(100, afterReset.GetForceUpgradePrice());
    }

    [Fact]
    public void EnemyResistanceRisesAndFallsWithinZeroAndSeventy()
    {
        InflationUtils inflation = new InflationUtils();
        inflation.Initialize();
        inflation.IncreaseEnemyResistance();
        // One step raises resistance by 8; twenty more would reach 168 if added up, so 70 is a cap
        // rather than a sum.
        Assert.Equal(8, inflation.GetEnemyResistance(), 3);
        for (int i = 0; i < 20; i++) inflation.IncreaseEnemyResistance();
        Assert.Equal(70, inflation.GetEnemyResistance());
        // Force 2 cuts 70 / 1.1 = 63.6 and leaves 6.4; the next cut floors at 0.
        inflation.ComputeNextForceUpgrade();
        Assert.Equal(70 - 70 / 1.1f, inflation.GetEnemyResistance(), 3);
        inflation.ComputeNextForceUpgrade();
        Assert.Equal(0, inflation.GetEnemyResistance());
        // Even half a coin pays out as 1.
        Assert.Equal(1, inflation.GetCoinsWithInflation(0.5f));
    }
}

public class WelcomeRewardRulesTests : GameTest
{
    /// <summary>
    /// Backdates the saved last-play time by the given seconds and builds a reward from it; the
    /// save has to come before Initialize, which the reward's timing depends on.
    /// </summary>
    static WelcomeReward AwayFor(long seconds)
    {
        Settings.Save("SettingsLastPlayTime", DateTimeOffset.Now.ToUnixTimeSeconds() - seconds);
        WelcomeReward reward = new WelcomeReward();
        reward.Initialize();
        return reward;
    }

    [Fact]
    public void RewardStartsAfterFifteenMinutesAndIsCapped()
    {
        // Fourteen minutes is below the fifteen-minute start, so no reward is due and the amount
        // is 0.
        Assert.False(AwayFor(14 * 60).IsRewardTime());
        Assert.Equal(0, AwayFor(14 * 60).GetReward());
        Assert.True(AwayFor(3600).IsRewardTime());
        Assert.Equal(95, AwayFor(3600).GetReward());
        // Three days pays 1310, far below 72 times the one-hour 95, so the amount is capped.
        Assert.Equal(1310, AwayFor(3 * 24 * 3600).GetReward());
    }

    [Fact]
    public void ProcessingPaysOnceAndReportsHoursAway()
    {
        // 3 h 15 min 30 s pays 230 and is logged as 3 whole hours; after paying, the same object
        // reports no reward due and an amount of 0.
        WelcomeReward reward = AwayFor(3 * 3600 + 15 * 60 + 30);
        Assert.Equal(230, reward.GetRewardAndProcess());
        Assert.Contains(StandIn.Log, l => l.Contains("Offline Earnings {hours: 3}"));
        Assert.False(reward.IsRewardTime());
        Assert.Equal(0, reward.GetReward());
    }
}

public class TranslationRulesTests : GameTest
{
    [Fact]
    public void TextsFollowTheLocaleAndFallBackToEnglish()
    {
        TranslationService service = TranslationService.Instance;
        TranslationService.SetLocale("es");
        Assert.Equal("es", TranslationService.GetLocale());
        Assert.Equal("Mejorar", service.GetText("UpgradeText"));
        // The second argument fills the stage number into the text.
        Assert.Equal("Supera la fase 7", service.GetText("ThemeFlat03Unlock", 7));
        TranslationService.SetLocale("fr");
        // With the locale set to French, the English text comes back, and an unknown key is
        // returned as itself.
        Assert.Equal("Upgrade", service.GetText("UpgradeText"));
        Assert.Equal("Clear stage 3", service.GetText("ThemeFlat02Unlock", 3));
        Assert.Equal("NoSuchText", service.GetText("NoSuchText"));
    }
}
