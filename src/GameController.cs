/*
 * Runs a stage-based ball game: Start loads the saved coin balance, shares one InflationUtils with
 * the update and character controllers, wires the stage, theme, skin and UI controllers together
 * and draws the first stage on the home screen. Button handlers spend coins on skins and
 * power-ups, switch skin or theme, and move between home, play, pause, dead and complete screens.
 * Update moves pending coins into the spendable balance, cross-fades fog, ambient colors and
 * lights while the camera travels to a new stage, and detects a cleared wave or the character
 * falling out. Boolean flags shared by Update, the handlers and the coroutines decide which of
 * these steps may run. App pause, focus and quit callbacks save coins and the welcome reward's
 * last play time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.NiceVibrations;
using UnityEngine.UI;
using ZentaBex;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// The one InflationUtils instance, given to the character and updates controllers in Start and
    /// returned by GetInflationUtils; it supplies the per-frame coin payout and receives the stage
    /// advances.
    /// </summary>
    InflationUtils inflationUtils = new InflationUtils();
    
    /// <summary>
    /// True while the game is off active play (home, complete or retry state); it keeps DrawLevel
    /// from scheduling enemies, blocks pausing and disables Update's clear and death checks.
    /// StartPlay and NextStage clear it; RetryStage and a finished stage set it.
    /// </summary>
    private bool flagHomeScreen = true; 
    
    [Tooltip("Game Setting Service")]
    public GameSettingService gameSettingService;

    [Tooltip("UI Controller")]
    public UIController uiController;
    
    [Tooltip("Stage Controller")]
    public StageController stageController;

    [Tooltip("Character Controller")]
    public CharacterController characterController;

    [Tooltip("Updates Controller")]
    public UpdatesController updatesController;

    [Tooltip("Theme Controller")]
    public ThemeController themeController;

    [Tooltip("Skin Controller")]
    public SkinController skinController;

    [Tooltip("Options Layer")]
    public GameObject optionsLayer;

    public CameraController cameraController;

    [Tooltip("Upgrade Tab Controller")]
    public UpgradeTabController upgradeTabController;

    /// <summary>
    /// True during a level transition; Update returns before its pause, clear and death checks
    /// while it is set, so NextLevel is not triggered twice.
    /// </summary>
    private bool updatingLevel = false;
    /// <summary>
    /// Spendable balance, the value saved under SettingsCurrenCoins.
    /// </summary>
    private float currentCoins = 0;
    /// <summary>
    /// Coins earned but not yet added to currentCoins; Update drains it a little each frame, and
    /// notification badges and the Stage Clear event count it as already owned.
    /// </summary>
    private float remainSumCoins = 0;
    /// <summary>
    /// Set when the character falls out so the death sequence starts once; the reset and next-level
    /// methods clear it.
    /// </summary>
    private bool flagDestroying;
    private bool flagPaused;
    /// <summary>
    /// True from DrawLevel scheduling enemies until DrawEnemiesAfterTime runs, so the still-empty
    /// enemy list in that gap is not read as a cleared wave.
    /// </summary>
    private bool flagEnemiesCreating;
    /// <summary>
    /// True while ShowCharacterInNewStage waits after the camera reaches a new stage; it blocks
    /// StartPlay and stops Update's arrival block from running again.
    /// </summary>
    private bool flagShowingInNewScene;
    /// <summary>
    /// Makes a gained focus be handled once; OnApplicationPause(false) also routes into
    /// OnApplicationFocus(true), and losing focus, pausing or quitting resets it.
    /// </summary>
    private bool flagAppResumed = false;
    /// <summary>
    /// Set at the end of Start; pause and quit skip saving and analytics before that.
    /// </summary>
    private bool flagInitialized = false;
    private bool isAnimalBallsGame = true;
    /// <summary>
    /// Base coins paid per frame by Update, recomputed from EffectCoinAddEachFrame in Start and on
    /// every ContinueToNextStage.
    /// </summary>
    private float coinWithInflaction = Constants.EffectCoinAddEachFrame;
    private WelcomeReward welcomeReward = new WelcomeReward();

    /// <summary>
    /// Progress of the lighting cross-fade, advanced by Update; it may pass 1, which the Lerp calls
    /// clamp.
    /// </summary>
    float moveToNextStageFogAnimationTime = 0;
    /// <summary>
    /// Set by ContinueToNextStage only when the next stage uses a different fog object; it enables
    /// the cross-fade and the swap of lighting on arrival.
    /// </summary>
    bool startChangeStageIllumination = false;


    #region Events

    /// <summary>
    /// Runs before Start, so the welcome reward is ready when Start's CheckNotifications queries
    /// it.
    /// </summary>
    public void Awake()
    {
        welcomeReward.Initialize();
    }

	// Use this for initialization
	public void Start () {

        // Order matters below: InflationUtils is initialized and handed to the controllers before
        // CalculateUpdates runs and before any price or payout is read.
        isAnimalBallsGame = Constants.IsAnimalBallsGame; 
        // Get current coins
        this.currentCoins = ZentaBex.Settings.LoadFloat(Constants.SettingsCurrenCoins, 0);
        inflationUtils.Initialize();
        characterController.SetInflationUtils(inflationUtils);
        coinWithInflaction = inflationUtils.GetCoinsWithInflation(Constants.EffectCoinAddEachFrame);
        updatesController.SetInflationUtils(inflationUtils);

        // Calculate data
        updatesController.CalculateUpdates();

        // Set Data in controllers
        characterController.InitControllers(updatesController, themeController, skinController);
        // The UI needs the updates controller and the welcome reward to draw prices and the reward
        // screen.
        uiController.SetUpdatesController(updatesController, welcomeReward);
        stageController.InitControllers(themeController);

        // Skins are set up with the theme controller before the skin list and skin counts are
        // drawn.
        skinController.Initialize(themeController);
        skinController.ReDrawSkinList();
        uiController.SetSkinNumber(skinController.buyedSkinCount, skinController.totalSkinCount);
        
        // Prepare Stage
        this.stageController.FirstLoadStage(first:true);
        // The first stage's lighting is applied at once, with no fade.
        RenderSettings.fogColor = stageController.GetStageGlobalLighting().GetFogColor();
        RenderSettings.ambientSkyColor = stageController.GetStageGlobalLighting().GetSkyColor();
        RenderSettings.ambientEquatorColor = stageController.GetStageGlobalLighting().GetEquatorColor();
        RenderSettings.ambientGroundColor = stageController.GetStageGlobalLighting().GetGroundColor();

        // Fog and light objects are chosen for the first stage's theme.
        themeController.ShowThemeFog(stageController.GetStageTheme(stageController.CurrentStage, firstStage: true));
        themeController.ShowThemeLight(stageController.GetStageTheme(stageController.CurrentStage, firstStage: true));
        themeController.ReDrawThemeList();

        Application.targetFrameRate = Constants.GameFrameRate;
        characterController.SetGameController(this);
        characterController.SetGameSettingService(this.gameSettingService);
        // The home screen shows first and flagHomeScreen is still true, so DrawLevel draws the
        // stage and character without scheduling enemies; input stays stopped until StartPlay.
        uiController.ShowHomeScreen();
// Move to start Game
        this.DrawLevel();
        uiController.DrawUpdates(this.currentCoins);
        upgradeTabController.ShowCurrentTab();
        characterController.StopInput();
        this.updatingLevel = false;
        this.flagInitialized = true;
        CheckNotifications();
    }

    /// <summary>
    /// Shows the welcome reward only on the home screen with neither skin screen open, then sets
    /// each badge by comparing currentCoins plus remainSumCoins to a price. With 80 spendable, 30
    /// pending and a price of 100 the badge shows, while the purchase methods compare against
    /// currentCoins alone.
    /// </summary>
    void CheckNotifications()
    {
        if (welcomeReward.IsRewardTime())
        {
            if (uiController.IsHomeScreen() && !uiController.IsBallSkinScreen() && !uiController.IsThemeSkinScreen())
            {
                uiController.ShowWelcomeRewardScreen(welcomeReward.GetReward());
            }
        }


        // The skin badge also needs at least one skin still unbought.
        if (this.currentCoins + this.remainSumCoins >= updatesController.GetNeccessaryCoinsForNewSkin() 
            && skinController.totalSkinCount != skinController.buyedSkinCount)
        {
            uiController.ShowNotificationBallSkin(true);
        } else { uiController.ShowNotificationBallSkin(false); }

        if (this.currentCoins + this.remainSumCoins >= updatesController.GetNeccessaryCoinsForUpdateCoins())
        {
            uiController.ShowNotificationPowerUpCoin(true);
        }
        else { uiController.ShowNotificationPowerUpCoin(false); }

        if (this.currentCoins + this.remainSumCoins >= updatesController.GetNeccessaryCoinsForUpdateResistance())
        {
            uiController.ShowNotificationPowerUpResistance(true);
        } else { uiController.ShowNotificationPowerUpResistance(false); }

        if (this.currentCoins + this.remainSumCoins >= updatesController.GetNeccessaryCoinsForUpdateForce())
        {
            uiController.ShowNotificationPowerUpPower(true);
        } else { uiController.ShowNotificationPowerUpPower(false); }
    }

    #endregion Events

    #region UI Button Actions

    public void AcceptWelcomeReward()
    {   
        // Pays the reward out gradually through Update instead of all at once, on top of any
        // amount still pending.
        this.remainSumCoins +=  welcomeReward.GetRewardAndProcess();
        // Rechecks badges, which already count the reward just queued as owned.
        CheckNotifications();
    }

    /// <summary>
    /// Returns with no change when every skin is bought or currentCoins is below the skin price.
    /// </summary>
    public void BuyNewSkin()
    {
        // Validate state
        if (skinController.buyedSkinCount >= skinController.totalSkinCount) { return; }
        // Validate purchase
        if (updatesController.GetNeccessaryCoinsForNewSkin() > currentCoins) { return; }
        
        // Get Buyed Skin
        string newBuyedSkin= skinController.BuyNewSkin();
        Debug.Log("[Ball Action] Skin Buyed: " + newBuyedSkin);
        // The new skin is applied straight away.
        skinController.SetSkin(newBuyedSkin, false);
        
        // discount coins
        this.currentCoins -= updatesController.GetNeccessaryCoinsForNewSkin();
        // The price is read again for the deduction above before updatesController is told of the
        // purchase.
        updatesController.BuyNewSkin();
        uiController.DrawUpdates(this.currentCoins);

        // Save Data
        uiController.SetSkinNumber(skinController.buyedSkinCount, skinController.totalSkinCount);
        ZentaBex.Settings.Save(Constants.SettingsCurrenCoins, this.currentCoins);
        uiController.DrawCoins((int)this.currentCoins);
        uiController.SkinCheckMax(skinController);
        // Repaint all
        this.stageController.FirstLoadStage(first: true);
        // Redraws the stage reloaded by FirstLoadStage so the new skin shows, then stops input so
        // play waits for StartPlay.
        this.DrawLevel();
        characterController.StopInput();

        // skinId here is the count of bought skins, not the skin's name.
        ZentaBex.AnalyticsService.CustomEvent(
            eventName: "Ball Skin Unlock", 
            customEvent: new Dictionary<string, object>() {
                {"skinId", skinController.buyedSkinCount}
            });
        CheckNotifications();
    }

    /// <summary>
    /// Ignored when the skin is already current; otherwise only the character is redrawn, at the
    /// current stage's scale, and the stage is left alone.
    /// </summary>
    public void ChangeSkin(string newSkin)
    {
        // Validate
        if (newSkin == skinController.GetCurrentSkin()) { return; }
        Debug.Log("[Ball Action] Change Player Skin to: " + newSkin);
        skinController.SetSkin(newSkin, true);
        characterController.DrawCharacter(this.stageController.GetCurrentGameStage(), this.stageController.GetCurrentGameStageRadius());
        characterController.StopInput();

        ZentaBex.AnalyticsService.CustomEvent(
            eventName: "Ball Skin Select", 
            customEvent: new Dictionary<string, object>() {
                {"skinId", newSkin}
            });
    }

    /// <summary>
    /// Rejects an invalid theme or the current one.
    /// </summary>
    public void ChangeTheme(string newTheme)
    {
        // Validate
        if (!themeController.ValidTheme(newTheme) || themeController.GetTheme() == newTheme) { return; }
        // The stage is reloaded and redrawn under the new theme before its lighting is read below.
        themeController.SetNewTheme(newTheme);
        this.stageController.FirstLoadStage(first: true);
        this.DrawLevel();
        characterController.StopInput();

        // Lighting is set at once, with no cross-fade.
        RenderSettings.fogColor = stageController.GetStageGlobalLighting().GetFogColor();
        RenderSettings.ambientSkyColor = stageController.GetStageGlobalLighting().GetSkyColor();
        RenderSettings.ambientEquatorColor = stageController.GetStageGlobalLighting().GetEquatorColor();
        RenderSettings.ambientGroundColor = stageController.GetStageGlobalLighting().GetGroundColor();

        // The new theme's fog image is forced fully opaque, since a stage-change fade in Update
        // may have left a fog image at alpha 0.
        var image = themeController.GetFogForTheme(stageController.GetStageTheme(stageController.CurrentStage, firstStage: true)).GetComponent<Image>();
        image.color = new Color(image.color.r, image.color.g, image.color.b, 1);

        themeController.ShowThemeFog(stageController.GetStageTheme(stageController.CurrentStage, firstStage: true));
        themeController.ShowThemeLight(stageController.GetStageTheme(stageController.CurrentStage, firstStage: true));

        ZentaBex.AnalyticsService.CustomEvent(
            eventName: "Theme Skin Select", 
            customEvent: new Dictionary<string, object>() {
                {"themeid", themeController.GetTheme()}
            });
    }

    /// <summary>
    /// Every power-up purchase follows the same order: feature flag, price check, effect,
    /// deduction, record, recalculated prices, save and redraw.
    /// </summary>
    public void BuyUpdateCoins()
    {
        // Disabled entirely when the coin upgrade flag is off.
        if (!UpdatesAndInflationConstants.USE_PLAYER_COINS) { return; }
        if (updatesController.GetNeccessaryCoinsForUpdateCoins() > currentCoins) { return; }

        characterController.ShowUpdateEffect();
        currentCoins -= updatesController.GetNeccessaryCoinsForUpdateCoins();
        updatesController.BuyCoinUpdate();
        // Recalculates prices after the purchase so the UI and badges show the next level's cost.
        updatesController.CalculateUpdates();

        uiController.DrawUpdates(currentCoins);
        ZentaBex.Settings.Save(Constants.SettingsCurrenCoins, currentCoins);
        uiController.DrawCoins((int)currentCoins);

        ZentaBex.AnalyticsService.CustomEvent(
            eventName: "Power Up Coins", 
            customEvent: new Dictionary<string, object>() {
                {"percent", updatesController.GetUpdateCoinsPercent()}
            });

        CheckNotifications();
    }

    /// <summary>
    /// Same purchase pattern as BuyUpdateCoins, for force.
    /// </summary>
    public void BuyUpdateForce() { 

        if (!UpdatesAndInflationConstants.USE_PLAYER_FORCE) { return; }
        if (updatesController.GetNeccessaryCoinsForUpdateForce() > currentCoins) { return; }

        characterController.ShowUpdateEffect();
        currentCoins -= updatesController.GetNeccessaryCoinsForUpdateForce();
        updatesController.BuyForceUpdate();
        updatesController.CalculateUpdates();

        uiController.DrawUpdates(currentCoins);
        ZentaBex.Settings.Save(Constants.SettingsCurrenCoins, currentCoins);
        uiController.DrawCoins((int)currentCoins);

        ZentaBex.AnalyticsService.CustomEvent(
            eventName: "Power Up", 
            customEvent: new Dictionary<string, object>() {
                {"power", updatesController.GetForceUpdate()}
            });

        // Sends an extra event while force is at most 2 newtons, bucketing the stage index: stage
        // 6 gives "5-6" and stage 12 keeps "11+", as does a negative stage.
        if (updatesController.GetUpdateForceNewtons() <= 2)
        {
            string stageIndex = "11+";
            if (stageController.CurrentStage >= 0 && stageController.CurrentStage <= 4) { stageIndex = "0-4"; }
            if (stageController.CurrentStage >= 5 && stageController.CurrentStage <= 6) { stageIndex = "5-6"; }
            if (stageController.CurrentStage >= 7 && stageController.CurrentStage <= 8) { stageIndex = "7-8"; }
            if (stageController.CurrentStage >= 9 && stageController.CurrentStage <= 10) { stageIndex = "9-10"; }
            ZentaBex.AnalyticsService.CustomEvent(
                eventName: "Power Up First", 
                customEvent: new Dictionary<string, object>() {
                    {"stage", stageIndex}
                });
        }
        CheckNotifications();
    }

    /// <summary>
    /// Same purchase pattern as BuyUpdateCoins, for resistance.
    /// </summary>
    public void BuyUpdateResistance() { 

        if (!UpdatesAndInflationConstants.USE_PLAYER_RESISTANCE) { return; }
        if (updatesController.GetNeccessaryCoinsForUpdateResistance() > currentCoins) { return; }

        characterController.ShowUpdateEffect();
        currentCoins -= updatesController.GetNeccessaryCoinsForUpdateResistance();
        updatesController.BuyResistanceUpdate();
        updatesController.CalculateUpdates();

        uiController.DrawUpdates(currentCoins);
        ZentaBex.Settings.Save(Constants.SettingsCurrenCoins, currentCoins);
        uiController.DrawCoins((int)currentCoins);

        ZentaBex.AnalyticsService.CustomEvent(
            eventName: "Power Up Resistance", 
            customEvent: new Dictionary<string, object>() {
                {"resistance", updatesController.GetResistanceUpdate()}
            });
        CheckNotifications();
     }

    /// <summary>
    /// Adds the amount to the spendable balance at once, bypassing the gradual payout in Update,
    /// and saves it.
    /// </summary>
    public void BuyCoins(float coins)
    {
        // Claim Coins
        currentCoins += coins;
        uiController.DrawUpdates(currentCoins);
        uiController.DrawCoins((int)currentCoins);
        ZentaBex.Settings.Save(Constants.SettingsCurrenCoins, currentCoins);
    }


    public void AllThemes()
    {
        // Sets the theme controller's debugForceAllThemes flag, then redraws the theme list.
        themeController.debugForceAllThemes = true;
        themeController.ReDrawThemeList();
    }

    /// <summary>
    /// Toggles pause, except during a level transition, on the home screen or while the death
    /// sequence runs.
    /// </summary>
    public void PauseResume()
    {
        if (updatingLevel || flagHomeScreen || flagDestroying) { return; }
        // Pause
        flagPaused = !flagPaused;
        uiController.SetPause(flagPaused);
    }

    public void ShowOptionsLayer()
    {
        // Toggles the options layer on each call.
        optionsLayer.SetActive(!optionsLayer.activeSelf);
    }

    /// <summary>
    /// Closes options, passes the theme counts from the two GetThemeList calls to the UI, and opens
    /// the theme screen with input stopped.
    /// </summary>
    public void ShowThemeLayer()
    {
        optionsLayer.SetActive(false);
        uiController.SetThemeNumber(themeController.GetThemeList(true, false).Count,
                                    themeController.GetThemeList().Count);
        uiController.ShowThemeScreen();
        characterController.StopInput();
    }

    public void HideThemeLayer()
    {
        uiController.HideThemeScreen();
        CheckNotifications();
    }

    public void HideSkinLayer()
    {
        uiController.HideSkinScreen();
        CheckNotifications();
    }

    /// <summary>
    /// Opening the skin screen hides its badge; the analytics event fires only while exactly one
    /// skin is owned, bucketing the stage as 0-2, 3-4, 5-6, 7-8 or 9+.
    /// </summary>
    public void ShowSkinsLayer()
    {
        optionsLayer.SetActive(false);
        uiController.DrawUpdates(currentCoins);
        uiController.ShowSkinScreen();
        uiController.ShowNotificationBallSkin(false);
        characterController.StopInput();
        
        if (skinController.buyedSkinCount == 1)
        {
            string stageIndex = "9+";
            if (stageController.CurrentStage >= 0 && stageController.CurrentStage <= 2) { stageIndex = "0-2"; }
            if (stageController.CurrentStage >= 3 && stageController.CurrentStage <= 4) { stageIndex = "3-4"; }
            if (stageController.CurrentStage >= 5 && stageController.CurrentStage <= 6) { stageIndex = "5-6"; }
            if (stageController.CurrentStage >= 7 && stageController.CurrentStage <= 8) { stageIndex = "7-8"; }
            ZentaBex.AnalyticsService.CustomEvent(
                eventName: "Ball Skin Open", 
                customEvent: new Dictionary<string, object>() {
                    {"stage", stageIndex}
                });
        }
    }

    /// <summary>
    /// Returns to play and redraws the level at the current stage position; flagHomeScreen keeps
    /// its value, so enemies are scheduled only when it is false.
    /// </summary>
    public void ShowAdAndContinue()
    {
        uiController.ShowPlayScreen();
        uiController.canShowOptions = true;
        this.ResetLevel();
        updatingLevel = false;
    }

    /// <summary>
    /// Returns to the home screen for the same stage; a paused game first has its enemies removed
    /// and its pause lifted.
    /// </summary>
    public void RetryStage()
    {
        if (flagPaused)
        {
            characterController.DeleteAllEnemies();
            flagPaused = false;
            uiController.SetPause(false);
        }
        uiController.ShowHomeScreen();
        uiController.HideOptions(false);
        uiController.canShowOptions = true;
        // Set before ResetStage so its DrawLevel call does not schedule enemies.
        this.flagHomeScreen = true; 
        stageController.ResetStage();
        this.ResetStage();
        characterController.StopInput();
        updatingLevel = false;
        CheckNotifications();
    }

    /// <summary>
    /// Takes the same path as ContinueToNextStage.
    /// </summary>
    public void ShowAdAndDouble()
    {
        ContinueToNextStage();
    }

    /// <summary>
    /// Inflation is computed for CurrentStage+1, read before NextWave is called, and the per-frame
    /// payout is refreshed from it.
    /// </summary>
    public void ContinueToNextStage()
    {
        inflationUtils.ComputeGoNextStage(stageController.CurrentStage+1);
        coinWithInflaction = inflationUtils.GetCoinsWithInflation(Constants.EffectCoinAddEachFrame);

        // Enemy resistance grows on every advance except onto a bonus stage.
        if (!stageController.IsBonusStage()) { inflationUtils.IncreaseEnemyResistance(); }

        uiController.ShowConffetiEffect(false);
        stageController.NextWave();
        stageController.DrawStage();

        // The camera starts travelling to the next stage; Update's arrival block finishes the
        // switch when the camera arrives.
        cameraController.FollowToNextStage(stageController.GetCurrentStagePosition());
        uiController.ShowPlayScreen();
        characterController.StopInput();

        // Fog objects are compared by name; a match means no cross-fade, and the current lighting,
        // fog and lights stay in use.
        if (stageController.GetNextStageFog().name != stageController.GetStageFog().name)
        {
            // Starts the cross-fade from zero: the next fog is shown at alpha 0 and the next
            // lights at intensity 0, and Update raises both.
            moveToNextStageFogAnimationTime = 0;
            startChangeStageIllumination = true;
            stageController.GetNextStageFog().SetActive(true);
            var image = stageController.GetNextStageFog().GetComponent<Image>();
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);

            stageController.GetNextStageLights().ForEach(p => {
                p.SetActive(true);
                p.GetComponent<Light>().intensity = 0;
            });
        }
    }

    /// <summary>
    /// Leaves the home screen state first, so ResetLevel's DrawLevel call schedules enemies.
    /// </summary>
    public void NextStage()
    {
        flagDestroying = false;
        this.flagHomeScreen = false;
        uiController.canShowOptions = true; 
        this.ResetLevel();
        updatingLevel = false;
    }

    /// <summary>
    /// Zeroes both spendable and pending coins, saves 0, resets inflation and all upgrade data,
    /// recalculates prices and moves the character to the reset stage.
    /// </summary>
    public void ResetGame()
    {
        flagDestroying = false;
        uiController.canShowOptions = true; 
        uiController.ShowConffetiEffect(false);

        this.currentCoins = 0;
        this.remainSumCoins = 0;
        ZentaBex.Settings.Save(Constants.SettingsCurrenCoins, currentCoins);
        uiController.DrawCoins((int)currentCoins);
        inflationUtils.Reset();
        // Clear updates
        updatesController.ResetAllData();
        updatesController.CalculateUpdates();
        uiController.DrawUpdates(this.currentCoins);
        // Clear Stage
        stageController.ResetCurrent();
        characterController.MoveCharacterToPosition(stageController.GetCurrentStagePosition());
        this.DrawLevel();
        updatingLevel = false;
    }

    /// <summary>
    /// Differs from ResetLevel only in moving the character before drawing rather than after.
    /// </summary>
    private void ResetStage()
    {
        flagDestroying = false;
        characterController.MoveCharacterToPosition(stageController.GetCurrentStagePosition());
        this.DrawLevel();
        updatingLevel = false;
    }

    private void ResetLevel()
    {
        flagDestroying = false;
        this.DrawLevel();
        characterController.MoveCharacterToPosition(stageController.GetCurrentStagePosition());
        updatingLevel = false;
    }

    /// <summary>
    /// Called by Update once a wave is cleared, with updatingLevel already set.
    /// </summary>
    public void NextLevel()
    {
        flagDestroying = false;
        // Check if Next is final stage
        if (stageController.IsStageFinishWave())
        {
            // Stage finished: coins are saved, input stops and the complete screen is scheduled
            // after PlayerCompleteEndTime.
            this.updatingLevel = true;
            ZentaBex.Settings.Save(Constants.SettingsCurrenCoins, currentCoins);
            characterController.StopInput();
// Show Complete Screen
            StartCoroutine(ShowCompleteScreenAfterTime(waitTime:Constants.PlayerCompleteEndTime));
// Vibration
            if (gameSettingService.IsVibrationActive())
            {
                MoreMountains.NiceVibrations.MMVibrationManager.Haptic(HapticTypes.Success, false);
            }
            // Setting flagHomeScreen keeps DrawLevel from scheduling enemies and turns off
            // Update's checks; updatingLevel is cleared right after, so this flag is what holds
            // play until the next start.
            flagHomeScreen = true;
// Muestra confetti
            uiController.ShowConffetiEffect(show:true);
            DrawLevel(repaintPlayer:false);
            updatingLevel = false;
            // The map is drawn with all waves done.
            uiController.DrawStagesMap(stageController.GetStageWaveCount(), stageController.GetStageWaveCount());
            return;
        }
        // NEXT LEVEL:
        stageController.NextWave();
        // Mid-stage: the next wave is drawn without repainting the character, and enemies are
        // scheduled since flagHomeScreen is false.
        DrawLevel(repaintPlayer:false);
        updatingLevel = false;
        

    }

    /// <summary>
    /// Starts play only from the home state and not while a new stage is being shown.
    /// </summary>
    public void StartPlay()
    {
        if (flagHomeScreen && !flagShowingInNewScene)
        {
            // Cleared before DrawLevel so enemies get scheduled.
            flagHomeScreen = false;
            // Dibuja Enemigos
            characterController.ResumeInput();
            uiController.ShowPlayScreen();
            uiController.canShowOptions = true;
            this.DrawLevel(repaintPlayer:false);
            
        }
    }

    /// <summary>
    /// With repaintPlayer the character is drawn anew; otherwise only its stage and radius are
    /// updated.
    /// </summary>
    private void DrawLevel(bool repaintPlayer = true)
    {
        // Dibuja Stage (paredes, Campo, Bonus si es que hay)
        stageController.DrawStage();

        // Dibuja Player
        // User game stage to calc the Scale
        if (repaintPlayer) { characterController.DrawCharacter(stageController.GetCurrentGameStage(),
                                                                stageController.GetCurrentGameStageRadius()); }
        else { characterController.SetCharacterNewStage(stageController.GetCurrentGameStage(), 
                                                        stageController.GetCurrentGameStageRadius()); }
        // Dibuja Enemigos despues de un tiempo
        if (!flagHomeScreen)
        {
            // Enemies appear after EnemyStartCreateTime; the flag covers the gap so the empty list
            // is not taken as a cleared wave.
            this.flagEnemiesCreating = true;
            StartCoroutine(DrawEnemiesAfterTime(waitTime: Constants.EnemyStartCreateTime));
        }
        // The UI gets the coin balance truncated to int.
        uiController.DrawUI((int)currentCoins, stageController);
    }

    void Update()
    {
        // Calculate coins adition to device
        if (remainSumCoins > 0)
        {
            // The payout grows with the backlog: with 2 per frame and 50 pending it is 2 + 2 × 0.5
            // = 3, leaving 47; with 1 pending it would be 2.02, capped to the 1 remaining.
            float sumMount = coinWithInflaction+coinWithInflaction*(remainSumCoins/100);
            sumMount = Mathf.Min(sumMount, remainSumCoins);
            remainSumCoins -= sumMount;
            currentCoins += sumMount;
            uiController.DrawCoins((int)currentCoins);
            uiController.UpdatePowerUpButtons(currentCoins);
        }

        // Cross-fades only while the camera is still travelling and a fade was started.
        if (!cameraController.flagArriveToStage && startChangeStageIllumination)
        {
            RenderSettings.fogColor = Color.Lerp(stageController.GetStageGlobalLighting().GetFogColor(), stageController.GetNextStageGlobalLighting().GetFogColor(), moveToNextStageFogAnimationTime);
            RenderSettings.ambientSkyColor = Color.Lerp(stageController.GetStageGlobalLighting().GetSkyColor(), stageController.GetNextStageGlobalLighting().GetSkyColor(), moveToNextStageFogAnimationTime);
            RenderSettings.ambientEquatorColor = Color.Lerp(stageController.GetStageGlobalLighting().GetEquatorColor(), stageController.GetNextStageGlobalLighting().GetEquatorColor(), moveToNextStageFogAnimationTime);
            RenderSettings.ambientGroundColor = Color.Lerp(stageController.GetStageGlobalLighting().GetGroundColor(), stageController.GetNextStageGlobalLighting().GetGroundColor(), moveToNextStageFogAnimationTime);

            var image = stageController.GetStageFog().GetComponent<Image>();
            var nextImage = stageController.GetNextStageFog().GetComponent<Image>();
            
            // The current fog goes from opaque to transparent while the next fog goes the other
            // way.
            image.color = Color.Lerp(new Color(image.color.r, image.color.g, image.color.b, 1), new Color(image.color.r, image.color.g, image.color.b, 0), moveToNextStageFogAnimationTime);
            nextImage.color = Color.Lerp(new Color(nextImage.color.r, nextImage.color.g, nextImage.color.b, 0), new Color(nextImage.color.r, nextImage.color.g, nextImage.color.b, 1), moveToNextStageFogAnimationTime);

            stageController.GetStageLights().ForEach(p => {

                p.GetComponent<Light>().intensity = Mathf.Lerp(stageController.GetStageGlobalLighting().intensity, 0, moveToNextStageFogAnimationTime);
            });

            stageController.GetNextStageLights().ForEach(p => {

                p.GetComponent<Light>().intensity = Mathf.Lerp( 0, stageController.GetNextStageGlobalLighting().intensity, moveToNextStageFogAnimationTime);
            });


            // Progress reaches 1 after StageChangeIlluminationTime seconds; later frames clamp at
            // the final colors.
            moveToNextStageFogAnimationTime += Time.deltaTime/ Constants.StageChangeIlluminationTime;

        }

        // Runs once per arrival at a new stage, because flagShowingInNewScene stays set until
        // ShowCharacterInNewStage clears it.
        if (flagHomeScreen && cameraController.IsArriveToStage() && !flagShowingInNewScene)
        {
            // The next stage's lighting, fog and lights become current, and render settings snap
            // to their final values whatever the fade's progress.
            if (startChangeStageIllumination)
            {
                Debug.Log("[Ball Action] Next Stage: " + stageController.CurrentStage + ".  Next Theme: " + stageController.GetStageTheme(stageController.CurrentStage, firstStage: false));

                stageController.SetCurrentStageGlobalLighting(stageController.GetNextStageGlobalLighting());
                RenderSettings.fogColor = stageController.GetStageGlobalLighting().GetFogColor();
                RenderSettings.ambientSkyColor = stageController.GetStageGlobalLighting().GetSkyColor();
                RenderSettings.ambientEquatorColor = stageController.GetStageGlobalLighting().GetEquatorColor();
                RenderSettings.ambientGroundColor = stageController.GetStageGlobalLighting().GetGroundColor();
                stageController.SetCurrentStageFog(stageController.GetNextStageFog());
                themeController.ShowThemeFog(stageController.GetStageTheme(stageController.CurrentStage, firstStage: false));

                stageController.SetCurrentStageLights(stageController.GetNextStageLights());
                themeController.ShowThemeLight(stageController.GetStageTheme(stageController.CurrentStage, firstStage: false));
            }

            // Clearing the fade flag before the delayed redraw stops Update from fading again.
            startChangeStageIllumination = false;
            flagShowingInNewScene = true;
            uiController.DrawUI((int)currentCoins, stageController);
            uiController.ShowHomeScreen();
            StartCoroutine(ShowCharacterInNewStage(waitTime: Constants.PlayerStartCreateTime));
            CheckNotifications();
        }

        // Everything below is skipped during a level transition.
        if (updatingLevel) { return; }

        if (characterController != null)
        {
            // Effects.PauseResumeEffect receives flagPaused each frame while the character is
            // still in, or while enemies exist and none are being created.
            if (!characterController.IsCharacterOut() || 
                (!characterController.IsNoEnemies() && !flagEnemiesCreating))
            {
                Effects.PauseResumeEffect(flagPaused);
            }
        }

        // Check if player destroyed all enemies
        if (!flagHomeScreen && !flagDestroying && !flagEnemiesCreating)
        {
            // A normal stage is cleared when no enemies are left; a bonus stage when no coins are
            // left.
            if ((!stageController.IsBonusStage() && characterController.IsNoEnemies()) ||
                (stageController.IsBonusStage() && characterController.IsNoCoins()))
            {
                Effects.CancelPause();
                // updatingLevel is set before NextLevel so this frame's death check and later
                // frames skip.
                updatingLevel = true;
                NextLevel();
            }
        }

        // Check if player is out of the terrestial
        if (!flagHomeScreen && characterController != null)
        {
            // The death sequence starts once, guarded by flagDestroying.
            if (!updatingLevel && !flagDestroying)
            {
                if (characterController.IsCharacterOut())
                {
                    // Play Animation
                    Effects.CancelPause();
                    if (gameSettingService.IsVibrationActive())
                    {
                        MoreMountains.NiceVibrations.MMVibrationManager.Haptic(HapticTypes.Failure, false);
                    }
                    // Needs a scene object named SfxPlayerDead with an AudioSource; it is looked
                    // up by name on each death.
                    GameObject.Find("SfxPlayerDead").GetComponent<AudioSource>().PlayOneShot(GameObject.Find("SfxPlayerDead").GetComponent<AudioSource>().clip);
                    // The camera stops after 0.3 s and the dead screen shows after
                    // PlayerDestroyEndTime.
                    flagDestroying = true;
                    StartCoroutine(StopCameraAfterTime(waitTime: 0.3f));
                    StartCoroutine(ShowDeadScreenAfterTime(waitTime: Constants.PlayerDestroyEndTime));
                }
            }
            
        }
    }
    #endregion Events

    #region Coroutines

    /// <summary>
    /// After the delay the level is redrawn, the character is placed on the new stage with input
    /// stopped, and clearing the flag lets StartPlay run.
    /// </summary>
    IEnumerator ShowCharacterInNewStage(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        DrawLevel();
        characterController.MoveCharacterToPosition(stageController.GetCurrentStagePosition());
        characterController.StopInput();
        flagShowingInNewScene = false;
    }

    /// <summary>
    /// Enemies are drawn only if the character is still in; the flag is cleared either way so the
    /// clear check can run again.
    /// </summary>
    IEnumerator DrawEnemiesAfterTime(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Mostrar enemigos
        if (!characterController.IsCharacterOut())
        {
            characterController.DrawEnemies(stageController.GetCurrentStage().enemy,
                                            stageController.GetCurrentWave(),
                                            stageController.GetCurrentGameStage(), 
                                            stageController.GetCurrentGameStageRadius());
        }
        this.flagEnemiesCreating = false;
    }

    IEnumerator ShowDeadScreenAfterTime(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Stage and wave are sent 1-based.
        AnalyticsService.GameOver(new Dictionary<string, object>() {
            {"stage", (stageController.CurrentStage+1)}, {"wave",(stageController.CurrentWave+1)}
        });
        // Enemies are removed and the character hidden before the dead screen shows.
        characterController.DeleteAllEnemies();
        characterController.HideAndStopCharacter();
        uiController.ShowDeadScreen();
        
    }

    IEnumerator ShowCompleteScreenAfterTime(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Coins reported include those still pending.
        ZentaBex.AnalyticsService.CustomEvent(
            eventName: "Stage Clear", 
            customEvent: new Dictionary<string, object>() {
                {"stage", (stageController.CurrentStage + 1)}, 
                {"coins", this.currentCoins+this.remainSumCoins}
            });
        // Clears updatingLevel again, and the complete screen shows the 1-based stage number.
        this.updatingLevel = false;
        uiController.ShowCompleteScreen(stageController.CurrentStage+1);
    }

    IEnumerator StopCameraAfterTime(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        cameraController.Stop();
    }

    #endregion Coroutines

    #region Private Actions

    /// <summary>
    /// Enemy coins count only while the character is still in, and are queued for the gradual
    /// payout.
    /// </summary>
    public void OnEnemyDestroyed(int coins)
    {
        if (!characterController.IsCharacterOut())
        {
            this.remainSumCoins += coins;
        }
    }

    /// <summary>
    /// Bonus coins are queued with no check on the character.
    /// </summary>
    public void OnBonusCoinGet(int coins)
    {
        this.remainSumCoins += coins;
    }

    private void OnApplicationPause(bool pause)
    {
        Debug.Log("[Ball Action]: APP PAUSED: " + pause.ToString());

        // Resuming is handled by the focus logic.
        if (!pause)
        {
            OnApplicationFocus(focus: true);
        } else
        {
            // On pause, nothing is saved before Start has finished.
            flagAppResumed = false;
            if (!flagInitialized) { return; }
            welcomeReward.SetLastPlayTime();
            ZentaBex.Settings.Save(Constants.SettingsCurrenCoins, currentCoins);
            ZentaBex.AnalyticsService.Sound(gameSettingService.IsMusicEnabled());
            ZentaBex.AnalyticsService.Vibration(gameSettingService.IsVibrationActive());

            string screenName = uiController.GetScreenName();
            if (flagPaused)
                screenName = "Pause Screen";
            // The screen name becomes "Pause Screen" while paused.
            ZentaBex.AnalyticsService.FinalizeFacebookAutoData(Time.time, screenName, stageController.CurrentStage+1);
            
            // A game in active play is paused before the app goes to the background.
            if (uiController.IsPlayingScreen() && !flagPaused && !updatingLevel && !flagHomeScreen)   PauseResume();
        }
        
    }

    /// <summary>
    /// Same save and pause steps as OnApplicationPause; the Facebook data is finalized here only in
    /// the editor.
    /// </summary>
    private void OnApplicationQuit()
    {
        Debug.Log("[Ball Action]: APP QUIT");

        flagAppResumed = false;
        if (!flagInitialized) { return; }

        welcomeReward.SetLastPlayTime();
        ZentaBex.Settings.Save(Constants.SettingsCurrenCoins, currentCoins);

        if (Application.isEditor)
        {
            string screenName = uiController.GetScreenName();
            if (flagPaused)
                screenName = "Pause Screen";

            ZentaBex.AnalyticsService.FinalizeFacebookAutoData(Time.time, screenName, stageController.CurrentStage+1);
        }
        
        if (uiController.IsPlayingScreen() && !flagPaused && !updatingLevel && !flagHomeScreen)   PauseResume();
    }

    /// <summary>
    /// Gaining focus is handled once until focus is lost again.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        Debug.Log("[Ball Action]: APP FOCUSED: " + focus.ToString());
        if (focus)
        {
            if (flagAppResumed)
            {
                return;
            }
            flagAppResumed = true;
            if (welcomeReward.IsRewardTime())
            {
                // The reward screen opens only on the home screen with neither skin screen open,
                // the same test as CheckNotifications.
                if (uiController.IsHomeScreen() && !uiController.IsBallSkinScreen() && !uiController.IsThemeSkinScreen())
                {
                    uiController.ShowWelcomeRewardScreen(welcomeReward.GetReward());
                }
            } else
            {
                welcomeReward.SetLastPlayTime(System.DateTimeOffset.Now.ToUnixTimeSeconds() * 2);
            }
        } else
        {
            // Losing focus records the last play time and pauses active play.
            flagAppResumed = false;
            welcomeReward.SetLastPlayTime();
            if (uiController.IsPlayingScreen() && !flagPaused && !updatingLevel && !flagHomeScreen)   PauseResume();
        }
    }

    #endregion Private Actions


    #region Inflation

    /// <summary>
    /// Returns the shared instance, not a copy.
    /// </summary>
    public InflationUtils GetInflationUtils()
    {
        return inflationUtils;
    }

    #endregion Inflation

    #region Debug

    /// <summary>
    /// Deletes every PlayerPrefs key and resets bought skins; the in-memory currentCoins is
    /// untouched and is written back on the next save.
    /// </summary>
    public void DeleteAllPrefs()
    {
        PlayerPrefs.DeleteAll();
        skinController.ResetBuyedSkins();
    }

    /// <summary>
    /// Forces the analytics auto data to be sent now.
    /// </summary>
    public void ForceSendAnalytics()
    {
        ZentaBex.AnalyticsService.SendAutoDataToFacebook(forced: true);
    }

    #endregion Debug
}
