/*
 * Drives a loaded game through its `Host` and checks the results on screen, in the `StandIn` log
 * and in saved settings. It covers the welcome reward, the settings buttons, language choice,
 * bonus-stage coins, and saving and reloading on pause and quit. It also covers the Day 1 and Day
 * 2 analytics summaries. Each test seeds saved values before calling `Host.Load`, because the game
 * reads them at start. Most tests end with `NoErrors`.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using ZentaBex;

/// <summary>Jobs 9-13: welcome reward, settings, language, bonus stage, lifecycle and saving.</summary>
public class JobsSessionTests : GameTest
{
    /// <summary>
    /// Unix time in seconds, which is the unit of `SettingsLastPlayTime`. The Facebook first-play
    /// time is kept in `DateTime` ticks instead.
    /// </summary>
    static long Now { get { return DateTimeOffset.Now.ToUnixTimeSeconds(); } }

    /// <summary>
    /// `Transform.Find` also reaches inactive children, so this can read texts on screens that are
    /// currently hidden, such as the welcome reward screen after it is dismissed.
    /// </summary>
    static string Hidden(GameObject screen, string path) { return screen.transform.Find(path).GetComponent<TextMeshProUGUI>().text; }

    /// <summary>
    /// Parses with the invariant culture so the coin count reads the same while a test has switched
    /// `CurrentUICulture` to Spanish.
    /// </summary>
    static float Coins() { return float.Parse(Text("TextStageScore"), CultureInfo.InvariantCulture); }

    [Fact]
    public void WelcomeRewardAfterTwoHoursAwayIsPaidInOverFrames()
    {
        // A last play time two hours back is what makes the welcome reward screen appear on this
        // start.
        Settings.Save("SettingsLastPlayTime", Now - 2 * 3600);
        Host host = Host.Load();
        Assert.True(Active("UIWelcomeRewardScreen"));
        // The screen offers 155 coins. Together with the 100 from the destroyed enemy, the counter
        // should end at 255.
        Assert.Equal("155", Text("UIWelcomeRewardScreen/PanelInside/TextRewardedCoin"));

        // Coins of an enemy just pushed off are still pending when the reward is accepted.
        host.Script<CharacterController>().MessageEnemyDestroyed(100);
        // Right after acceptance the counter is only between 1 and 150. This shows the reward and
        // the pending enemy coins are counted up over frames, not added at once.
        host.Press("GameController.AcceptWelcomeReward");
        Assert.True(Logged("Offline Earnings {hours: 1}"));
        Assert.InRange(Coins(), 1, 150);
        StandIn.RunSeconds(3);
        // The float counter may land a hair under 255 and show 254.
        Assert.InRange(Coins(), 254, 255);
        NoErrors();
    }

    [Fact]
    public void SettingsButtonsSwapSaveAndMuteOrRestoreTheMixers()
    {
        Host host = Host.Load();
        // Both settings start enabled, so one press of each turns music, effects and vibration
        // off.
        host.Press("UIController.ToggleSoundSetting");
        host.Press("UIController.ToggleVibrationSetting");
        Assert.False(Active("ButtonSoundSet/ButtonSoundOn"));
        Assert.True(Active("ButtonSoundSet/ButtonSoundOff"));
        Assert.True(Active("ButtonVibrationSet/ButtonVibrationOff"));
        Assert.True(Logged("AudioMixer.SetFloat musicVol -80") && Logged("AudioMixer.SetFloat sfxVol -80"));
        // The flags are checked in the saved file as well as in the UI, so the toggle writes
        // `GameSettings.hnf` at once.
        HNGameSettings saved = (HNGameSettings)Settings.LoadObjectFromFile("GameSettings.hnf");
        Assert.False(saved.musicEnabled || saved.sfxEnabled || saved.vibrationEnabled);

        // The log is cleared so the following checks see only what the second sound toggle logs.
        StandIn.Log.Clear();
        host.Press("UIController.ToggleSoundSetting");
        Assert.True(Active("ButtonSoundSet/ButtonSoundOn"));
        Assert.True(Logged("AudioMixer.SetFloat musicVol 0") && Logged("AudioMixer.SetFloat sfxVol 0"));
        Assert.True(((HNGameSettings)Settings.LoadObjectFromFile("GameSettings.hnf")).musicEnabled);

        // With the option list closed, hiding it plays no animation. Only after `ShowHideOptions`
        // opens it does `HideOptions` play the closing clip.
        host.Press("UIController.HideOptions");
        Assert.False(Logged("Animator.Play"));
        host.Press("UIController.ShowHideOptions");
        Assert.True(Logged("Animator.Play UIOptionList OpenOptionList"));
        host.Press("UIController.HideOptions");
        Assert.True(Logged("Animator.Play UIOptionList CloseOptionList"));
        // `ShowOptionsLayer` works as a toggle here: the first press leaves the layer inactive and
        // the second makes it active.
        host.Press("GameController.ShowOptionsLayer");
        Assert.False(Active("UIOptionsLayer"));
        host.Press("GameController.ShowOptionsLayer");
        Assert.True(Active("UIOptionsLayer"));
        NoErrors();
    }

    [Fact]
    public void LanguageIsTheSystemsOnFirstRunThenTheSavedOne()
    {
        CultureInfo machine = CultureInfo.CurrentUICulture;
        try
        {
            // On a first run with no saved language, the Spanish system culture decides the
            // language. The code "es" is saved and the texts come out in Spanish.
            CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
            Host host = Host.Load();
            Assert.Equal("es", Settings.LoadString("currentLanguage", ""));
            Assert.Equal("Mejorar", Text("UpgradePower/TextUpgrade"));
            Assert.Equal("Fase", Text("UITitle/TextCurrentStage"));

            // The system culture and the translation locale are both switched to English. After a
            // reload the UI still shows Spanish, so the saved language wins over both.
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            TranslationService.SetLocale("en");
            host = Host.Load();
            Assert.Equal("Fase", Text("UITitle/TextCurrentStage"));
            // The hidden title must hold a translated text and not the raw key, so screens that
            // are not shown are translated too.
            Assert.Equal(TranslationService.Instance.GetText("WelcomeRewardTitle"), Hidden(host.UI.UIWelcomeRewardScreen, "TextTitle"));
            Assert.NotEqual("WelcomeRewardTitle", Hidden(host.UI.UIWelcomeRewardScreen, "TextTitle"));
            NoErrors();
        }
        finally { CultureInfo.CurrentUICulture = machine; }
    }

    [Fact]
    public void BonusStageCoinsPayOnceAndClearTheStage()
    {
        // Saved stage index 4 is a bonus stage: starting play puts four coin objects on screen.
        Settings.Save(Constants.SettingsCurrentStage, 4);
        Host host = Host.Load();
        host.Press("GameController.StartPlay");
        Assert.Equal(4, host.Screen().Split('\n').Count(l => l.StartsWith("Coin")));

        // One drag collects one coin. The +10 floating text appears within half a second, but the
        // counter reaches 10 only after it has counted up.
        host.Drag(100, 0);
        StandIn.RunSeconds(0.5f);
        Assert.Contains("TextGoldNumber: +10", host.Screen());
        StandIn.RunSeconds(2);
        Assert.Equal(10, Coins());
        Assert.Equal(3, host.Screen().Split('\n').Count(l => l.StartsWith("Coin")));

        // Three more drags collect the other coins, so the total is 4 × 10 = 40.
        foreach ((float dx, float dy) in new[] { (-100f, 100f), (-100f, -100f), (100f, -100f) })
        {
            host.Drag(dx, dy);
            StandIn.RunSeconds(2);
        }
        Assert.Equal(40, Coins());
        StandIn.RunSeconds(2);
        // The complete screen appears only after the last coin is paid. Continuing then stores
        // stage index 5.
        Assert.Equal("Stage 5", Text("UICompleteScreen/TextStageNumber"));

        // Leaving a bonus stage does not raise enemy resistance.
        host.Press("GameController.ContinueToNextStage");
        Assert.Equal(0, host.Game.GetInflationUtils().GetEnemyResistance());
        Assert.Equal(5, Settings.LoadInt(Constants.SettingsCurrentStage, 0));
        NoErrors();
    }

    [Fact]
    public void ACoinTouchedTwiceStillPaysOnce()
    {
        Settings.Save(Constants.SettingsCurrentStage, 4);
        Host host = Host.Load();
        host.Press("GameController.StartPlay");
        GameObject coin = GameObject.FindWithTag(Constants.TagCoins);
        Collider2D ball = GameObject.FindWithTag(Constants.TagPlayer).GetComponent<CircleCollider2D>();
        // The same ball enters the coin's trigger twice in one frame and once more in the next
        // frame. The test expects only the first entry to pay 10.
        coin.SendMessage("OnTriggerEnter2D", ball);
        coin.SendMessage("OnTriggerEnter2D", ball);
        StandIn.RunFrame();
        coin.SendMessage("OnTriggerEnter2D", ball);
        StandIn.RunSeconds(2);
        Assert.Equal(10, Coins());
        NoErrors();
    }

    [Fact]
    public void ProgressAndSettingsAreSavedAndComeBackOnTheNextStart()
    {
        Settings.Save(Constants.SettingsCurrentStage, 2);
        Settings.Save("SettingsLastPlayTime", Now - 2 * 3600);
        Host host = Host.Load();
        // Expected balance: 1000 − 100 for the force upgrade − 200 for the skin + 155 welcome
        // reward = 855. The counter may stop one coin under.
        host.Press("GameController.BuyCoins", "1000");
        host.Press("GameController.BuyUpdateForce");
        host.Press("GameController.ShowSkinsLayer");
        host.Press("GameController.BuyNewSkin");
        host.Press("GameController.HideSkinLayer");
        host.Press("GameController.ShowThemeLayer");
        host.Press("GameController.AllThemes");
        // Clicks the second theme in the list. After the restart this shows up as the Flat02 stage
        // prefab.
        host.Click("StageSkinScrollView/Viewport/Content", 1);
        host.Press("GameController.HideThemeLayer");
        host.Press("UIController.ToggleSoundSetting");
        host.Press("GameController.AcceptWelcomeReward");
        StandIn.RunSeconds(2);
        Assert.InRange(Coins(), 854, 855);

        // Pausing must save the coins and a fresh last play time. The check on the coins rounds to
        // whole coins.
        host.Execute("pause");
        Assert.Equal(855, Settings.LoadFloat(Constants.SettingsCurrenCoins, 0), 0);
        Assert.InRange(Settings.LoadLong("SettingsLastPlayTime", 0), Now - 5, Now);
        int gameOvers = StandIn.Log.Count(l => l.Contains("AnalyticsEvent.GameOver"));
        // Resuming must not send another `GameOver` analytics event.
        host.Execute("resume");
        Assert.Equal(gameOvers, StandIn.Log.Count(l => l.Contains("AnalyticsEvent.GameOver")));
        host.Execute("focus off");
        host.Execute("focus on");
        host.Press("GameController.ForceSendAnalytics");
        Assert.True(Logged("FB.LogAppEvent Day 1 Session"));
        host.Execute("quit");
        NoErrors();

        // On the restart the saved stage index 2 shows as "3". The force level, skin count, theme
        // and sound switch all come back from storage.
        host = Host.Load();
        Assert.InRange(Coins(), 854, 855);
        Assert.Equal("3", Text("UITitle/TextCurrentStage/TextStageNumber"));
        Assert.Equal("2", Text("UpgradePower/TextUnitNewtonNumber"));
        Assert.StartsWith("2/", Hidden(host.UI.UISkinScreen, "SkinUnlocked/TextUnlockNumber"));
        Assert.NotNull(Host.Find("Stage/StageFlat02Circle(Clone)"));
        Assert.True(Active("ButtonSoundSet/ButtonSoundOff"));
        // No welcome reward on this start, because pausing just stored a last play time of only
        // seconds ago.
        Assert.False(Active("UIWelcomeRewardScreen"));
        NoErrors();
    }

    [Fact]
    public void FacebookDayOneAndDayTwoSummariesCarryTheirDaysSessions()
    {
        // One day in ticks, so `day / 24` is one hour.
        long day = TimeSpan.TicksPerDay;
        Host host = Host.Load();
        StandIn.RunSeconds(61);
        host.Execute("pause");
        long firstPlay = Settings.LoadLong("FacebookAnalyticsFirstPlayTime", 0);
        // The first play time is stored in ticks and must lie within the last hour.
        Assert.InRange(firstPlay, DateTime.Now.Ticks - day / 24, DateTime.Now.Ticks);

        // Next day: the Day 1 summary goes out; the session played that day is kept for Day 2.
        Settings.Save("FacebookAnalyticsFirstPlayTime", DateTime.Now.Ticks - day - day / 24);
        // With the first play dated 25 hours back, this start falls on the next day and sends the
        // Day 1 summary.
        host = Host.Load();
        Assert.True(Logged("FB.LogAppEvent Day 1 Session {session: 1}"));
        Assert.True(Logged("FB.LogAppEvent Day 1 Play Place {place: Main Screen}"));
        host.Press("GameController.StartPlay");
        host.Execute("pause");

        // The day after: the Day 2 summary reports the second day's session.
        Settings.Save("FacebookAnalyticsFirstPlayTime", DateTime.Now.Ticks - 2 * day - day / 24);
        // Dated 49 hours back, the start counts as the day after and reports the Day 2 session.
        Host.Load();
        Assert.True(Logged("FB.LogAppEvent Day 2 Play Place {place: Play Screen}"));
        Assert.True(Logged("FB.LogAppEvent Day 2 Play Stage {stage: 0-5}"));
        // The Day 1 summary must not appear again once the Day 2 summary is sent.
        Assert.False(Logged("Day 1 Session"));
        NoErrors();
    }
}
