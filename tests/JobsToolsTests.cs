/*
 * Covers the debug buttons, the player arrow, the ad service, touch input, the `Packer` value
 * packing, the pressed look of buttons, the audio settings service and short-lived effects. Most
 * tests load the game through `Host` and drive frames with `StandIn`. Others create a single
 * component on a new `GameObject` to test it on its own. `Named` walks every scene root to count
 * objects by name prefix, which is how the effect clones are found.
 */
using System.Linq;
using TMPro;
using UnityCommon;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.UI;
using Xunit;
using ZentaBex;

/// <summary>Jobs 14 to 21: debug tools, player arrow, ads, input, packer, button look, sound settings, effects.</summary>
public class JobsToolsTests : GameTest
{
    /// <summary>
    /// Paths to the power upgrade price and the home screen stage number, both read several times.
    /// </summary>
    const string PowerPrice = "UIPowerUp/UpgradePower/ButtonUpgrade/TextCoinNeed";
    const string StageNumber = "UIHomeScreen/UITitle/TextCurrentStage/TextStageNumber";

    /// <summary>
    /// Reads the skin counter through the host's reference to the skin screen, so it works while
    /// that screen is hidden.
    /// </summary>
    static string SkinCount(Host host) { return host.UI.UISkinScreen.transform.Find("SkinUnlocked/TextUnlockNumber").GetComponent<TextMeshProUGUI>().text; }

    /// <summary>
    /// Counts every object in the scene, at any depth, whose name starts with `prefix`, summed over
    /// all root objects.
    /// </summary>
    static int Named(string prefix) { return StandIn.RootObjects().Sum(r => Named(r.transform, prefix)); }

    static int Named(Transform t, string prefix)
    {
        int n = t.gameObject.name.StartsWith(prefix) ? 1 : 0;
        for (int i = 0; i < t.childCount; i++) n += Named(t.GetChild(i), prefix);
        return n;
    }

    [Fact]
    public void DebugButtonsAddCoinsResetTheGameAndCycleTheFpsText()
    {
        // The stage is set to 2 so that the reset's effect on the stage shows.
        Settings.Save("currentStage", 2);
        Host host = Host.Load();
        host.Press("GameController.BuyCoins", "900");
        Assert.Equal("900", Text("TextStageScore"));
        // Bought coins are saved at once under `currentCoins`.
        Assert.Equal(900, Settings.LoadFloat("currentCoins", 0));
        host.Press("GameController.BuyUpdateForce");
        Assert.Equal("130", Text(PowerPrice));

        // The reset clears coins to 0, stage index to 0 (shown as "1") and the power price back to
        // 100.
        host.Press("GameController.ResetGame");
        Assert.Equal("0", Text("TextStageScore"));
        Assert.Equal("1", Text(StageNumber));
        Assert.Equal(0, Settings.LoadInt("currentStage", -1));
        Assert.Equal("100", Text(PowerPrice));
        // The ball plays with the start force again, not the bought one.
        Assert.Equal(1, host.Script<UpdatesController>().playerUpdates.force);

        // FPS text and options layer: both, FPS only, none, both again.
        host.Press("UIController.ToggleDebugVisibility");
        // Each press steps through the cycle: first the options layer hides, then the FPS text,
        // then both show again.
        Assert.True(Active("TextFPS") && !Active("UIOptionsLayer"));
        host.Press("UIController.ToggleDebugVisibility");
        Assert.True(!Active("TextFPS") && !Active("UIOptionsLayer"));
        host.Press("UIController.ToggleDebugVisibility");
        Assert.True(Active("TextFPS") && Active("UIOptionsLayer"));
        // After just over a second of frames at 60 per second, the counter shows "60 FPS".
        StandIn.RunSeconds(1.1f);
        Assert.Equal("60 FPS", Host.Find("TextFPS").GetComponent<Text>().text);
        NoErrors();
    }

    [Fact]
    public void DeleteAllPrefsGivesAFreshGameOnTheNextStart()
    {
        Settings.Save("currentStage", 2);
        Host host = Host.Load();
        host.Press("GameController.BuyCoins", "900");
        host.Press("GameController.BuyUpdateForce");
        host.Press("GameController.BuyNewSkin");
        Assert.Equal("2/21", SkinCount(host));

        // After deleting all prefs, the saved coin key is gone and reading it returns the default
        // −1. The next start is a fresh game.
        host.Press("GameController.DeleteAllPrefs");
        Assert.Equal(-1, PlayerPrefs.GetFloat("currentCoins", -1));
        host = Host.Load();
        Assert.Equal("1", Text(StageNumber));
        Assert.Equal("0", Text("TextStageScore"));
        Assert.Equal("100", Text(PowerPrice));
        Assert.Equal("1/21", SkinCount(host));
        NoErrors();
    }

    [Fact]
    public void PlayerArrowStandsAboveTheMovingBallAndHidesWhileItIsStopped()
    {
        Host host = Host.Load();
        // The arrow object exists from the start, but its `PlayerArrow` child stays inactive until
        // the ball moves.
        GameObject marker = GameObject.Find("UIPlayerArrow");
        Assert.False(marker.transform.Find("PlayerArrow").gameObject.activeSelf);

        host.Press("GameController.StartPlay");
        host.Drag(100, 50);
        StandIn.RunFrame();
        Assert.True(marker.transform.Find("PlayerArrow").gameObject.activeSelf);
        Vector3 ball = Camera.main.WorldToScreenPoint(GameObject.FindWithTag("Player").transform.position);
        // The arrow sits 150 screen pixels above the ball's screen position.
        Assert.Equal(ball + new Vector3(0, 150, 0), marker.transform.position);
        NoErrors();
    }

    [Fact]
    public void AdsStartWithTheGameIdAndReportShownAdsToAnalyticsAndCaller()
    {
        Host host = Host.Load();
        // The ad service initialises after a short delay, which is why 0.6 s pass before the log
        // is checked.
        StandIn.RunSeconds(0.6f);
        Assert.True(Logged("Monetization.Initialize 1234567"));
        Assert.True(Logged("Advertisement.Initialize 1234567"));
        Assert.True(Logged("Advertisement.Banner.Show banner"));

        UnityAdsService ads = host.Script<UnityAdsService>();
        ShowResult? rewarded = null, plain = null;
        // The rewarded callback is asserted with no frame run in between, so it ran during the
        // call.
        ads.ShowRewarded("rewardedVideo", r => rewarded = r);
        Assert.Equal(ShowResult.Finished, rewarded);
        Assert.True(Logged("AD Start Show. Rewarded: True") && Logged("AD action complete"));
        // The non-rewarded result arrives only after a frame.
        ads.ShowNonRewarded("video", r => plain = r);
        StandIn.RunFrame();
        Assert.Equal(ShowResult.Finished, plain);
        Assert.True(Logged("AD Start Show. Rewarded: False") && Logged("Monetization.Show video"));
        NoErrors();
    }

    [Fact]
    public void AdsWithoutGameIdOrPlacementAreRefusedWithoutCallback()
    {
        // A bare component has no game id, so it never initialises. Both kinds of ad are refused,
        // as is an empty placement, and no callback runs even after 30 frames.
        UnityAdsService ads = new GameObject("Ads").AddComponent<UnityAdsService>();
        StandIn.RunFrame();
        bool called = false;
        ads.ShowRewarded("rewardedVideo", r => called = true);
        ads.ShowNonRewarded("video", r => called = true);
        ads.ShowRewarded("", r => called = true);
        StandIn.RunFrames(30);
        Assert.False(called);
        Assert.True(Logged("Game Id is empty") && Logged("UnityAds not initialized"));
        NoErrors();
    }

    [Fact]
    public void InputServiceGivesDragDeltasAndVelocityInWorldUnits()
    {
        Host.Load();
        // A separate `InputService` reads the touches that `StandIn.SetTouches` sets, one sample
        // per frame.
        InputService input = new GameObject("Input").AddComponent<InputService>();
        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        StandIn.SetTouches(centre);
        StandIn.RunFrame();
        Move first = input.GetInput();
        // The first sample of a drag only records where the finger is.
        Assert.True(first.pressed);
        Assert.Equal(0, first.dx);
        Assert.Equal(0, first.vx);

        // 2436 px are 10 world units; one frame is 1/60 s.
        StandIn.SetTouches(centre + new Vector2(243.6f, -121.8f));
        StandIn.RunFrame();
        Move move = input.GetInput();
        // 243.6 px × 10 / 2436 = 1 unit and −121.8 px gives −0.5. Over one frame of 1/60 s, that
        // is 60 and −30 units per second.
        Assert.Equal(1, move.dx, 3);
        Assert.Equal(-0.5f, move.dy, 3);
        Assert.Equal(60, move.vx, 1);
        Assert.Equal(-30, move.vy, 1);

        // With no touches, the sample is not pressed and has zero deltas and velocities.
        StandIn.SetTouches();
        StandIn.RunFrame();
        Move released = input.GetInput();
        Assert.False(released.pressed);
        Assert.Equal(0, released.dx + released.dy + released.vx + released.vy);
        NoErrors();
    }

    [Fact]
    public void PackerPacksValuesAtTwelveEightOrSixBits()
    {
        // Two values use 12 bits each, the first in the low bits. 1 maps to 4095 and 0.5 to 2047,
        // since 0.5 × 4095 = 2047.5 truncates.
        Assert.Equal(4095 << 12, Packer.ToFloat(0, 1));
        Assert.Equal(2047 + (2047 << 12), Packer.ToFloat(0.5f, 0.5f));
        // Three values use 8 bits each and four values 6 bits each. In the four-value case, 0.5
        // gives 31 (31.5 truncated) at shift 6. Each sum here stays below 2^24, so a float holds
        // it exactly.
        Assert.Equal(255 + (255 << 16), Packer.ToFloat(1, 0, 1));
        Assert.Equal(63 + (31 << 6), Packer.ToFloat(1, 0.5f, 0, 0));
        // Out of range values are clamped to 0..1.
        Assert.Equal(63 + (63 << 18), Packer.ToFloat(new Vector4(2, -1, 0, 1)));
        // −3 and 7 clamp to 0 and 1, so they pack like `(0, 1, 0)`.
        Assert.Equal(Packer.ToFloat(0, 1, 0), Packer.ToFloat(-3, 7, 0));
    }

    [Fact]
    public void PressedButtonsShrinkDarkenAndKeepTheirColliderSize()
    {
        Host host = Host.Load();
        ButtonAnimation button = host.Script<ButtonAnimation>();
        // New sprites are assigned so the swaps can be checked by reference.
        button.buttonPressedImage = new Sprite();
        button.buttonReleasedImage = new Sprite();
        host.Press("ButtonAnimation.ButtonPressed");
        Assert.Same(button.buttonPressedImage, button.GetComponent<Image>().sprite);
        Assert.Equal(new Vector3(0.9f, 0.9f, 0.9f), button.transform.localScale);
        Assert.Equal(new Color(0, 0, 0, 0.15f), button.transform.Find("Mask").GetComponent<Image>().color);
        // The button scales to 0.9, but its `Collider` child keeps a world scale of 1, so the
        // pressable area does not shrink.
        Assert.Equal(1f, button.transform.Find("Collider").lossyScale.x, 4);
        host.Press("ButtonAnimation.ButtonReleased");
        Assert.Same(button.buttonReleasedImage, button.GetComponent<Image>().sprite);
        Assert.Equal(Vector3.one, button.transform.localScale);
        Assert.Equal(new Color(1, 1, 1, 0), button.transform.Find("Mask").GetComponent<Image>().color);
        Assert.Equal(Vector3.one, button.transform.Find("Collider").localScale);

        // An upgrade that coins can't pay keeps the dimmed look with a red price when pressed.
        UpgradeButton upgrade = GameObject.Find("UIPowerUp").transform.Find("UpgradePower/ButtonUpgrade").GetComponent<UpgradeButton>();
        // With no coins, pressing keeps scale 1, the 0.4 mask and the red price.
        upgrade.ButtonPressed();
        Assert.Equal(Vector3.one, upgrade.transform.localScale);
        Assert.Equal(new Color(0, 0, 0, 0.4f), upgrade.transform.Find("Mask").GetComponent<Image>().color);
        Assert.Equal((Color)new Color32(233, 80, 80, 255), upgrade.transform.Find("TextCoinNeed").GetComponent<TextMeshProUGUI>().color);
        // With 100 coins the upgrade is affordable. Pressing then shrinks the button and turns the
        // price white, and releasing clears the mask.
        host.Press("GameController.BuyCoins", "100");
        upgrade.ButtonPressed();
        Assert.Equal(new Vector3(0.9f, 0.9f, 0.9f), upgrade.transform.localScale);
        Assert.Equal(new Color(1, 1, 1, 1), upgrade.transform.Find("TextCoinNeed").GetComponent<TextMeshProUGUI>().color);
        upgrade.ButtonReleased();
        Assert.Equal(new Color(1, 1, 1, 0), upgrade.transform.Find("Mask").GetComponent<Image>().color);
        NoErrors();
    }

    [Fact]
    public void SoundSettingsSetMixersInDecibelsAndAreSavedWhenAsked()
    {
        Host host = Host.Load();
        GameSettingService settings = host.Script<GameSettingService>();
        // Volume, last points and record points are set through the service.
        host.Press("GameSettingService.SetMusicVolume", "0.5");
        host.Press("GameSettingService.SetSfxVolume", "0.25");
        host.Press("GameSettingService.SetPointsLast", "40");
        host.Press("GameSettingService.SetPointsRecord", "90");
        // The mixer takes 20 × log10 of the volume: 0.5 gives −6.02 dB and 0.25 gives −12.04 dB.
        Assert.True(Logged("AudioMixer.SetFloat musicVol -6.02"));
        Assert.True(Logged("AudioMixer.SetFloat sfxVol -12.04"));
        Assert.Equal(0.5f, settings.GetMusicVolume());
        Assert.Equal(40, settings.GetPointsLast());
        // Silence is the muted level, not minus infinity.
        host.Press("GameSettingService.SetMusicVolume", "0");
        host.Press("GameSettingService.SetSfxVolume", "0");
        // A volume of 0 is sent as −80 dB instead of the logarithm's minus infinity.
        Assert.True(Logged("AudioMixer.SetFloat musicVol -80") && Logged("AudioMixer.SetFloat sfxVol -80"));

        // Not saved unless asked: a second start has the defaults.
        settings = Host.Load().Script<GameSettingService>();
        Assert.Equal(1f, settings.GetMusicVolume());
        settings.SetMusicVolume(0.5f, true);
        settings.SetPointsRecord(90);
        // Only after `SaveSettings` does the next start read back the set volume and record.
        settings.SaveSettings();
        settings = Host.Load().Script<GameSettingService>();
        Assert.Equal(0.5f, settings.GetMusicVolume());
        Assert.Equal(90, settings.GetPointsRecord());
        NoErrors();
    }

    [Fact]
    public void ContactSparksAndCoinBurstsAreRemovedWhenTheirParticlesStop()
    {
        Host host = Host.Load();
        host.Press("GameController.StartPlay");
        StandIn.RunSeconds(1.5f);
        // After 1.5 s of play, the ball-to-enemy vector is turned into a quick drag, scaled by
        // 1500 and lasting 0.05 s.
        Vector3 toEnemy = GameObject.FindWithTag("Enemy").transform.position - GameObject.FindWithTag("Player").transform.position;
        host.Drag(toEnemy.x * 1500, toEnemy.y * 1500, 0.05f);
        // Runs up to 180 frames, three seconds at 60 per second, and stops as soon as a gold
        // effect exists.
        for (int i = 0; i < 180 && Named("EffectGoldM") == 0; i++) StandIn.RunFrame();
        Assert.Equal(1, Named("EffectGoldM"));
        Assert.Equal(1, Named("EffectContactExplode"));
        // About a second later, the spark and the coin burst have both been removed from the
        // scene.
        StandIn.RunSeconds(1.1f);
        Assert.Equal(0, Named("EffectGoldM"));
        Assert.Equal(0, Named("EffectContactExplode"));
        NoErrors();
    }
}
