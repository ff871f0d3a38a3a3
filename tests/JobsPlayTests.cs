/*
 * Drives the loaded game through presses, drags and timed StandIn runs, then checks screens,
 * texts, saved settings, log lines and physics. PushEnemiesOff works through each enemy with
 * strike and return drags. Saved stage indexes are zero-based: saved index 0 shows "Stage 1" and
 * saved index 3 shows "4". Each test starts from a fresh save folder, so any setting saved before
 * Host.Load shapes the starting state.
 */
using UnityEngine;
using Xunit;
using ZentaBex;

/// <summary>Jobs 1 to 5: launch, play a stage, next stage, fall off and retry, pause.</summary>
public class JobsPlayTests : GameTest
{
    /// <summary>
    /// Unlike Text, this finds the root first and then searches below it with transform.Find.
    /// </summary>
    static string TextBelow(string root, string path) { return GameObject.Find(root).transform.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text; }

    static GameObject Player() { return GameObject.FindWithTag(Constants.TagPlayer); }

    /// <summary>Strikes each enemy still on the stage with a drag, then drags the ball back toward the centre.</summary>
    static void PushEnemiesOff(Host host)
    {
        Vector3 centre = host.Script<StageController>().GetCurrentStagePosition();
        // Makes at most ten passes and stops early once no object tagged as an enemy remains. Each
        // pass ends with one simulated second.
        for (int i = 0; i < 10 && GameObject.FindWithTag(Constants.TagEnemy) != null; i++)
        {
            GameObject enemy = GameObject.FindWithTag(Constants.TagEnemy);
            // Only enemies with a negative z are struck; any others just get the one-second wait.
            if (enemy.transform.position.z < 0)
            {
                Vector3 toEnemy = enemy.transform.position - Player().transform.position;
                // Drops z and scales the unit direction to 350; an enemy offset of (3, 4) from the
                // ball gives a drag of (210, 280).
                Vector3 strike = new Vector3(toEnemy.x, toEnemy.y, 0).normalized * 350;
                host.Drag(strike.x, strike.y, 0.05f);
                StandIn.RunSeconds(0.15f);
                // A ball one unit right of the centre gets a drag of (-120, 0) back toward it.
                Vector3 back = centre - Player().transform.position;
                host.Drag(back.x * 120, back.y * 120, 0.05f);
            }
            StandIn.RunSeconds(1);
        }
    }

    [Fact]
    public void LaunchShowsTheHomeScreen()
    {
        // Vibration is saved as off before loading, so the option list must show the off button
        // and hide the on button.
        Settings.SaveObjectToFile(new HNGameSettings { vibrationEnabled = false }, "GameSettings.hnf");
        Host.Load();
        Assert.Equal("1", Text("UIHomeScreen/UITitle/TextCurrentStage/TextStageNumber"));
        Assert.Equal("Stage", Text("UIHomeScreen/UITitle/TextCurrentStage"));
        Assert.Equal("0", Text("TextStageScore"));
        Assert.Equal("Power", Text("UIPowerUp/UpgradePower/TextPower"));
        // These are the starting upgrade values and coin costs on a fresh save.
        Assert.Equal("1", TextBelow("UIPowerUp", "UpgradePower/TextUnitNewtonNumber"));
        Assert.Equal("100", TextBelow("UIPowerUp", "UpgradePower/ButtonUpgrade/TextCoinNeed"));
        Assert.Equal("250", TextBelow("UIPowerUp", "UpgradeResistence/ButtonUpgrade/TextCoinNeed"));
        Assert.Equal("150", TextBelow("UIPowerUp", "UpgradeCoin/ButtonUpgrade/TextCoinNeed"));
        Assert.Equal("100", TextBelow("UIPowerUp", "UpgradeCoin/TextUnitPercentNumber"));
        Assert.True(Active("UIOptionList/ButtonVibrationSet/ButtonVibrationOff"));
        Assert.False(Active("UIOptionList/ButtonVibrationSet/ButtonVibrationOn"));
        Assert.True(Active("UIOptionList/ButtonSoundSet/ButtonSoundOn"));
        Assert.False(Active("UIPlayScreen"));
        Assert.True(Logged("AnalyticsEvent.Custom app_start"));
        Assert.True(Logged("AnalyticsEvent.GameStart"));
        NoErrors();
    }

    [Fact]
    public void PlayingClearsTheWavesAndCompletesTheStage()
    {
        Host host = Host.Load();
        host.Press("GameController.StartPlay");
        Assert.True(Active("UIPlayScreen"));
        Assert.False(Active("UIHomeScreen"));
        StandIn.RunSeconds(1);
        Assert.NotNull(GameObject.FindWithTag(Constants.TagEnemy));
        PushEnemiesOff(host);
        // CurrentWave counts from zero, so 1 means the first wave was cleared.
        Assert.Equal(1, host.Script<StageController>().CurrentWave);
        StandIn.RunSeconds(1);
        PushEnemiesOff(host);
        // Waits out the completion delay plus a half-second margin before the complete screen is
        // checked.
        StandIn.RunSeconds(Constants.PlayerCompleteEndTime + 0.5f);
        Assert.True(Active("UICompleteScreen"));
        Assert.True(Active("ConffetiEffect"));
        Assert.Equal("Stage 1", Text("UICompleteScreen/TextStageNumber"));
        Assert.Equal("20", Text("TextStageScore"));
        // Completing a stage leaves the saved index at 0; it only advances on ContinueToNextStage.
        Assert.Equal(0, Settings.LoadInt(Constants.SettingsCurrentStage, -1));
        NoErrors();
    }

    [Fact]
    public void NextStagePansTheCameraAndUnlocksItsTheme()
    {
        // Starts on saved index 2, so continuing should reach index 3, shown as "4".
        Settings.Save(Constants.SettingsCurrentStage, 2);
        Host host = Host.Load();
        Vector3 camera = GameObject.Find("MainCamera").transform.position;
        // The last wave is the one the complete screen leaves.
        host.Script<StageController>().NextWave();
        host.Press("GameController.ContinueToNextStage");
        Assert.Equal("Flat02", Settings.LoadString(Constants.SettingsCurrentTheme, ""));
        // These force and resistance values are stored once the next stage begins; the resistance
        // is compared to three decimal places.
        Assert.Equal(2.5f, Settings.LoadFloat("currentInflationEnemyForce", 0));
        Assert.Equal(8f, Settings.LoadFloat("currentInflationEnemyResistance", 0), 3);
        // Four seconds gives the camera time to pan away from the position recorded before
        // continuing.
        StandIn.RunSeconds(4);
        Assert.NotEqual(camera, GameObject.Find("MainCamera").transform.position);
        Assert.True(Active("UIHomeScreen"));
        Assert.Equal("4", Text("UIHomeScreen/UITitle/TextCurrentStage/TextStageNumber"));
        Assert.Equal(3, Settings.LoadInt(Constants.SettingsCurrentStage, -1));
        Assert.True(Active("Fog/FakeFogFlat02"));
        Assert.False(Active("Fog/FakeFogFlat01"));
        // Converts the theme's fog colour string to a Color so it can be compared with the render
        // settings.
        ColorUtility.TryParseHtmlString(host.Script<ThemeController>().GetThemeData("Flat02").lighting.fogColor, out Color fog);
        Assert.Equal(fog, RenderSettings.fogColor);
        NoErrors();
    }

    [Fact]
    public void FallingOffShowsTheDeadScreenThenRetryOrContinue()
    {
        Host host = Host.Load();
        host.Press("GameController.StartPlay");
        // A strong sideways drag right after starting pushes the ball off the stage.
        host.Drag(800, 0);
        StandIn.RunSeconds(0.5f);
        Assert.True(Logged("Haptic Failure"));
        Assert.True(Logged("PlayOneShot SfxPlayerDead"));
        // Half a second in, the death effects have played, but the dead screen waits for
        // PlayerDestroyEndTime.
        Assert.False(Active("UIDeadScreen"));
        StandIn.RunSeconds(Constants.PlayerDestroyEndTime);
        Assert.True(Active("UIDeadScreen"));
        Assert.True(Logged("AnalyticsEvent.GameOver Game Over {stage: 1, wave: 1}"));
        Assert.Null(GameObject.FindWithTag(Constants.TagEnemy));

        // Retrying must reset the wave to zero and bring the player back in.
        host.Press("GameController.RetryStage");
        Assert.True(Active("UIHomeScreen"));
        Assert.Equal(0, host.Script<StageController>().CurrentWave);
        Assert.False(Player().GetComponent<PlayerController>().IsOut());

        host.Press("GameController.StartPlay");
        host.Drag(800, 0);
        StandIn.RunSeconds(Constants.PlayerDestroyEndTime + 0.5f);
        // The second death uses the continue path, which resumes play with enemies rather than
        // going back home.
        host.Press("GameController.ShowAdAndContinue");
        StandIn.RunSeconds(1);
        Assert.True(Active("UIPlayScreen"));
        Assert.NotNull(GameObject.FindWithTag(Constants.TagEnemy));
        NoErrors();
    }

    [Fact]
    public void RetryFromThePauseLayerDropsEnemiesStillToAppear()
    {
        Settings.Save(Constants.SettingsCurrentStage, 7);
        Host host = Host.Load();
        host.Press("GameController.StartPlay");
        // Runs up to sixty frames until an enemy first appears, so the retry lands while the stage
        // is still spawning.
        for (int i = 0; i < 60 && GameObject.FindWithTag(Constants.TagEnemy) == null; i++) StandIn.RunFrame();
        host.Press("GameController.PauseResume");
        host.Press("GameController.RetryStage");
        StandIn.RunSeconds(1);
        Assert.True(Active("UIHomeScreen"));
        // After a further second, no enemy may have appeared from the interrupted spawn.
        Assert.Null(GameObject.FindWithTag(Constants.TagEnemy));
        NoErrors();
    }

    [Fact]
    public void PauseStopsTimeWhilePlayingOnly()
    {
        Host host = Host.Load();
        // Pausing before play has started must not open the pause layer.
        host.Press("GameController.PauseResume");
        Assert.False(Active("UIPlayScreen/UIPauseLayer"));
        host.Press("GameController.StartPlay");
        host.Press("GameController.PauseResume");
        Assert.True(Active("UIPlayScreen/UIPauseLayer"));
        Assert.False(Host.Find("UIPause/ButtonPause").GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.True(Host.Find("UIPause/ButtonPlay").GetComponent<UnityEngine.UI.Image>().enabled);
        // After twenty frames, the time scale must be zero.
        StandIn.RunFrames(20);
        Assert.Equal(0, Time.timeScale);
        Vector3 ball = Player().transform.position;
        // A velocity set while paused must not move the ball over ten frames.
        Player().GetComponent<Rigidbody2D>().velocity = new Vector2(3, 0);
        StandIn.RunFrames(10);
        Assert.Equal(ball, Player().transform.position);

        host.Press("GameController.PauseResume");
        Assert.False(Active("UIPlayScreen/UIPauseLayer"));
        StandIn.RunFrames(20);
        Assert.Equal(1, Time.timeScale);

        // The named "pause" command must open the same layer as the button press.
        host.Execute("pause");
        Assert.True(Active("UIPlayScreen/UIPauseLayer"));
        NoErrors();
    }
}
