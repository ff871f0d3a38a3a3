/*
 * Drives the game's screen-level UI: it shows one of the home, play, dead or complete screens,
 * keeps the coin, stage and progress labels current, and reflects the vibration, sound and pause
 * toggles. Awake resolves every widget by hierarchy path once and applies the stored vibration and
 * sound settings. SetUpdatesController must then supply the upgrade costs and welcome reward
 * before DrawUpdates or the upgrade-button refreshes run. The power-up tab notifications, the skin
 * and theme panels, the options animation and a three-step debug overlay cycle are handled
 * alongside the screen switching.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {
    public bool canShowOptions = true;
    /// <summary>
    /// Selects which title sprite the home screen shows; Awake overwrites it from
    /// Constants.IsAnimalBallsGame and ChangeGame can change it later.
    /// </summary>
    private bool isAnimalBallsGame = true;
    [Tooltip("VALDENIA Settings")] public ZentaBex.GameSettingService gameSettingService;
    /// <summary>
    /// Fetched once, when the component instance is created, so RepaintText always reads from the
    /// instance that existed at that moment.
    /// </summary>
    private ZentaBex.TranslationService translationService = ZentaBex.TranslationService.Instance;

    public GameObject UIHomeScreen;
    public GameObject UIPlayScreen;
    public GameObject UIDeadScreen;
    public GameObject UICompleteScreen;
    public GameObject UIThemeScreen;
    public GameObject UISkinScreen;
    public GameObject UIWelcomeRewardScreen;

    public GameObject conffetiEffect;
    public GameObject UIStageStats;

    /// <summary>
    /// Plays the open and close states of the home screen's option list; isOptionsVisible records
    /// which of the two was last requested.
    /// </summary>
    private Animator UIOptionListAnimator;

    private Image UIButtonPauseImageOn;
    /// <summary>
    /// Each pause and play button is a pair of an image and a GraphicCast; SetPause enables exactly
    /// one pair at a time so the visible button is the one that takes input.
    /// </summary>
    private GraphicCast UIButtonPauseColliderOn;
    private Image UIButtonPauseImageOff;
    private GameObject UIPauseLayer;
    private GraphicCast UIButtonPauseColliderOff;

    private TextMeshProUGUI UITextCoinsTotal;
    private TextMeshProUGUI UITextStageCurrent;
    private TextMeshProUGUI UITextStageNext;
    private TextMeshProUGUI UITextCompleteStageNumber;
    private TextMeshProUGUI UITextStageNumber;

    private GameObject UIButtonVibrationImageOn;
    private GameObject UIButtonVibrationImageOff;
    private GraphicCast UIButtonVibrationColliderOn;
    private GraphicCast UIButtonVibrationColliderOff;

    private GameObject UIButtonSoundImageOn;
    private GameObject UIButtonSoundImageOff;
    private GraphicCast UIButtonSoundColliderOn;
    private GraphicCast UIButtonSoundColliderOff;

    private GameObject UIPowerUpLayer;

    private GameObject UIPowerUpPowerButton;
    private TextMeshProUGUI UIPowerUpPowerNumber;
    private TextMeshProUGUI UIPowerUpPowerNeedNumber;
    private TextMeshProUGUI UIPowerUpPowerText;
    private TextMeshProUGUI UIPowerUpPowerUpgradeText;
    
    private GameObject UIPowerUpResistenceButton;
    private TextMeshProUGUI UIPowerUpResistenceNumber;
    private TextMeshProUGUI UIPowerUpResistenceNeedNumber;
    private TextMeshProUGUI UIPowerUpResistenceText;
    private TextMeshProUGUI UIPowerUpResistenceUpgradeText;

    private GameObject UIPowerUpCoinButton;
    private TextMeshProUGUI UIPowerUpCoinNumber;
    private TextMeshProUGUI UIPowerUpCoinNeedNumber;
    private TextMeshProUGUI UIPowerUpCoinText;
    private TextMeshProUGUI UIPowerUpCoinUpgradeText;

    private GameObject UISkinBuyButton;
    private TextMeshProUGUI UISkinBuyButtonText;

    private TextMeshProUGUI UISkinSkinNumberText;
    private TextMeshProUGUI UIThemeSkinNumberText;
    private TextMeshProUGUI UIHomeCurrentStageText;
    private TextMeshProUGUI UIHomeTutorialDragText;
    private TextMeshProUGUI UICompleteClearText;
    private TextMeshProUGUI UIPlayPausedText;

    private Image UIImageHomeTitle;

    /// <summary>
    /// The option list's state as last set by ShowHideOptions or HideOptions; the animator is not
    /// queried, so this flag is the only record.
    /// </summary>
    private bool isOptionsVisible = false;

    private RectTransform UIIconStage;
    /// <summary>
    /// Width of the stage bar read once in Awake; DrawStagesMap scales the progress fill against
    /// it, so later resizing of the bar is not picked up.
    /// </summary>
    private float UIStatsBarWidth;


    private GameObject debugTextFps;
    private GameObject debugUiOptionsLayer;
    /// <summary>
    /// Cycles through 1, 2 and 3 in ToggleDebugVisibility; starting at 1 means the first toggle
    /// moves to mode 2.
    /// </summary>
    private int debugMode = 1;

    private UpdatesController updatesController;
    
    private WelcomeReward welcomeReward;


    /// <summary>
    /// Caches every widget reference so the rest of the class never searches by name for these
    /// fields. GameObject.Find only returns active objects, so TextFPS, UIOptionsLayer,
    /// TextStageScore and UIPowerUp must be active when this runs; transform.Find, used for the
    /// rest, also finds inactive children.
    /// </summary>
    void Awake() {
        isAnimalBallsGame = Constants.IsAnimalBallsGame;
        // The title image must be resolved before ChangeGame, which assigns its sprite.
        UIImageHomeTitle = UIHomeScreen.transform.Find("UITitle/Title").GetComponent<Image>();
        ChangeGame(isAnimalBallsGame);
            
        debugTextFps = GameObject.Find("TextFPS");
        debugUiOptionsLayer = GameObject.Find("UIOptionsLayer");
        UITextCoinsTotal = GameObject.Find("TextStageScore").GetComponent<TextMeshProUGUI>();
        UITextCompleteStageNumber = UICompleteScreen.transform.Find("TextStageNumber").GetComponent<TextMeshProUGUI>();
        UITextStageCurrent = UIStageStats.transform.Find("TextCurrentStage").GetComponent<TextMeshProUGUI>();
        UITextStageNext = UIStageStats.transform.Find("TextNextStage").GetComponent<TextMeshProUGUI>();
        UIIconStage = UIStageStats.transform.Find("ProgressBar").GetComponent<RectTransform>();
        // Only the bar's width is kept; DrawStagesMap subtracts 10 from it when sizing the fill.
        UIStatsBarWidth = UIStageStats.transform.Find("StageBar").GetComponent<RectTransform>().sizeDelta.x;

        UIButtonPauseImageOn = UIPlayScreen.transform.Find("UIPause/ButtonPause").GetComponent<Image>();
        UIButtonPauseColliderOn = UIPlayScreen.transform.Find("UIPause/ButtonPause/Collider").GetComponent<GraphicCast>();
        UIButtonPauseImageOff = UIPlayScreen.transform.Find("UIPause/ButtonPlay").GetComponent<Image>();
        UIButtonPauseColliderOff = UIPlayScreen.transform.Find("UIPause/ButtonPlay/Collider").GetComponent<GraphicCast>();
        UIPauseLayer = UIPlayScreen.transform.Find("UIPauseLayer").gameObject;
        UIButtonPauseColliderOn = UIPlayScreen.transform.Find("UIPause/ButtonPause/Collider").GetComponent<GraphicCast>();

        UITextStageNumber = UIHomeScreen.transform.Find("UITitle/TextCurrentStage/TextStageNumber").GetComponent<TextMeshProUGUI>();
        UIOptionListAnimator = UIHomeScreen.transform.Find("UISkinAndOption/UIOptionList").GetComponent<Animator>();
        
        UIButtonVibrationImageOn = UIHomeScreen.transform.Find("UISkinAndOption/UIOptionList/ButtonVibrationSet/ButtonVibrationOn").gameObject;
        UIButtonVibrationImageOff = UIHomeScreen.transform.Find("UISkinAndOption/UIOptionList/ButtonVibrationSet/ButtonVibrationOff").gameObject;
        UIButtonVibrationColliderOn = UIHomeScreen.transform.Find("UISkinAndOption/UIOptionList/ButtonVibrationSet/ButtonVibrationOn/Collider").GetComponent<GraphicCast>();
        UIButtonVibrationColliderOff = UIHomeScreen.transform.Find("UISkinAndOption/UIOptionList/ButtonVibrationSet/ButtonVibrationOff/Collider").GetComponent<GraphicCast>();

        UIButtonSoundImageOn = UIHomeScreen.transform.Find("UISkinAndOption/UIOptionList/ButtonSoundSet/ButtonSoundOn").gameObject;
        UIButtonSoundImageOff = UIHomeScreen.transform.Find("UISkinAndOption/UIOptionList/ButtonSoundSet/ButtonSoundOff").gameObject;
        UIButtonSoundColliderOn = UIHomeScreen.transform.Find("UISkinAndOption/UIOptionList/ButtonSoundSet/ButtonSoundOn/Collider").GetComponent<GraphicCast>();
        UIButtonSoundColliderOff = UIHomeScreen.transform.Find("UISkinAndOption/UIOptionList/ButtonSoundSet/ButtonSoundOff/Collider").GetComponent<GraphicCast>();

        // Runs after the vibration and sound button references above exist, because SetVibration
        // and SetSound toggle them. Both pass false as saveToo, while the toggle methods pass
        // true.
        SetVibration(gameSettingService.IsVibrationActive(), false);
        SetSound(gameSettingService.IsMusicEnabled(), false);

        // Every power-up widget below is found under this object, so the lookup must succeed
        // before the following lines run.
        UIPowerUpLayer = GameObject.Find("UIPowerUp");

        UIPowerUpPowerButton = UIPowerUpLayer.transform.Find("UpgradePower/ButtonUpgrade").gameObject;
        UIPowerUpPowerNumber = UIPowerUpLayer.transform.Find("UpgradePower/TextUnitNewtonNumber").GetComponent<TextMeshProUGUI>();
        UIPowerUpPowerNeedNumber = UIPowerUpLayer.transform.Find("UpgradePower/ButtonUpgrade/TextCoinNeed").GetComponent<TextMeshProUGUI>();
        UIPowerUpPowerText = UIPowerUpLayer.transform.Find("UpgradePower/TextPower").GetComponent<TextMeshProUGUI>();
        UIPowerUpPowerUpgradeText = UIPowerUpLayer.transform.Find("UpgradePower/TextUpgrade").GetComponent<TextMeshProUGUI>();
        
        UIPowerUpResistenceButton = UIPowerUpLayer.transform.Find("UpgradeResistence/ButtonUpgrade").gameObject;
        UIPowerUpResistenceNumber = UIPowerUpLayer.transform.Find("UpgradeResistence/TextUnitNewtonNumber").GetComponent<TextMeshProUGUI>();
        UIPowerUpResistenceNeedNumber = UIPowerUpLayer.transform.Find("UpgradeResistence/ButtonUpgrade/TextCoinNeed").GetComponent<TextMeshProUGUI>();
        UIPowerUpResistenceText = UIPowerUpLayer.transform.Find("UpgradeResistence/TextResistence").GetComponent<TextMeshProUGUI>();
        UIPowerUpResistenceUpgradeText = UIPowerUpLayer.transform.Find("UpgradeResistence/TextUpgrade").GetComponent<TextMeshProUGUI>();

        UIPowerUpCoinButton = UIPowerUpLayer.transform.Find("UpgradeCoin/ButtonUpgrade").gameObject;
        UIPowerUpCoinNumber = UIPowerUpLayer.transform.Find("UpgradeCoin/TextUnitPercentNumber").GetComponent<TextMeshProUGUI>();
        UIPowerUpCoinNeedNumber = UIPowerUpLayer.transform.Find("UpgradeCoin/ButtonUpgrade/TextCoinNeed").GetComponent<TextMeshProUGUI>();
        UIPowerUpCoinText = UIPowerUpLayer.transform.Find("UpgradeCoin/TextCoin").GetComponent<TextMeshProUGUI>();
        UIPowerUpCoinUpgradeText = UIPowerUpLayer.transform.Find("UpgradeCoin/TextUpgrade").GetComponent<TextMeshProUGUI>();

        UISkinBuyButton = UISkinScreen.transform.Find("ButtonUnlock").gameObject;
        UISkinBuyButtonText = UISkinScreen.transform.Find("ButtonUnlock/TextCoinNeed").GetComponent<TextMeshProUGUI>();

        UISkinSkinNumberText = UISkinScreen.transform.Find("SkinUnlocked/TextUnlockNumber").GetComponent<TextMeshProUGUI>();
        UIHomeCurrentStageText = UIHomeScreen.transform.Find("UITitle/TextCurrentStage").GetComponent<TextMeshProUGUI>();
        UIHomeTutorialDragText = UIHomeScreen.transform.Find("UITitle/Tutorial/Root/TextDrag").GetComponent<TextMeshProUGUI>();
        UICompleteClearText = UICompleteScreen.transform.Find("TextClear").GetComponent<TextMeshProUGUI>();
        UIPlayPausedText = UIPlayScreen.transform.Find("UIPauseLayer/TextPaused").GetComponent<TextMeshProUGUI>();
        UIThemeSkinNumberText = UIThemeScreen.transform.Find("SkinUnlocked/TextUnlockNumber").GetComponent<TextMeshProUGUI>();


        canShowOptions = true;
    }

    /// <summary>
    /// Writes the translated strings into every fixed label; call it again whenever the translation
    /// source changes. The welcome reward and skin screen labels are found by path on each call
    /// rather than cached, and the same UpgradeText key fills all three upgrade buttons.
    /// </summary>
    public void RepaintText() {
        UIPowerUpPowerText.text = translationService.GetText("UpgradeForce");
        UIPowerUpPowerUpgradeText.text = translationService.GetText("UpgradeText");
        UIPowerUpResistenceText.text = translationService.GetText("UpgradeResistance");
        UIPowerUpResistenceUpgradeText.text = translationService.GetText("UpgradeText");
        UIPowerUpCoinText.text = translationService.GetText("UpgradeCoin");
        UIPowerUpCoinUpgradeText.text = translationService.GetText("UpgradeText");
        UIHomeCurrentStageText.text = translationService.GetText("HomeCurrentStage");
        UIHomeTutorialDragText.text = translationService.GetText("HomeTutorialDrag");
        UICompleteClearText.text = translationService.GetText("CompleteClear");
        UIPlayPausedText.text = translationService.GetText("PlayPaused");

        UIWelcomeRewardScreen.transform.Find("TextTitle").GetComponent<TextMeshProUGUI>().text = translationService.GetText("WelcomeRewardTitle");
        UIWelcomeRewardScreen.transform.Find("PanelInside/TextYouEarned").GetComponent<TextMeshProUGUI>().text = translationService.GetText("WelcomeRewardMessage");
        UIWelcomeRewardScreen.transform.Find("ButtonCollect/TextCollect").GetComponent<TextMeshProUGUI>().text = translationService.GetText("WelcomeRewardOk");

        UISkinScreen.transform.Find("TextBallSkins").GetComponent<TextMeshProUGUI>().text = translationService.GetText("BallSkinsTitle");
        UISkinScreen.transform.Find("TextUnlockNext").GetComponent<TextMeshProUGUI>().text = translationService.GetText("BallSkinsUnlock");
        UIThemeScreen.transform.Find("TextStageSkins").GetComponent<TextMeshProUGUI>().text = translationService.GetText("ThemeSkinsTitle");
    }

    public void SetThemeNumber(int unlocked, int total) {
        // Shown as unlocked over total, e.g. 3 and 10 give "3/10".
        UIThemeSkinNumberText.text = unlocked + "/" + total;

    }

    public void SetSkinNumber(int unlocked, int total) {
        UISkinSkinNumberText.text = unlocked + "/" + total;
    }

    /// <summary>
    /// Must run before DrawUpdates, UpdatePowerUpButtons or UpdateBuySkinButton, all of which read
    /// from updatesController. Until it runs, welcomeReward is null and ShowHomeScreen skips the
    /// reward check.
    /// </summary>
    public void SetUpdatesController(UpdatesController updatesController, WelcomeReward welcomeReward) {
        this.updatesController = updatesController;
        this.welcomeReward = welcomeReward;
    }

    /// <summary>
    /// The button is marked insufficient only when the skin price is strictly greater than the
    /// coins held, so a price of 100 with 100 coins leaves it purchasable.
    /// </summary>
    public void UpdateBuySkinButton(float currentCoins) {
        UISkinBuyButton.GetComponent<UpgradeButton>().SetInsufficientCoins(updatesController.GetNeccessaryCoinsForNewSkin() > currentCoins);
    }

    /// <summary>
    /// Applies the same strictly-greater comparison to each of the three upgrade costs separately,
    /// so one button can be affordable while the others are not.
    /// </summary>
    public void UpdatePowerUpButtons(float currentCoins) {
        UpdatePowerUpForceButton(updatesController.GetNeccessaryCoinsForUpdateForce() > currentCoins);
        UpdatePowerUpResistenceButton(updatesController.GetNeccessaryCoinsForUpdateResistance() > currentCoins);
        UpdatePowerUpCoinButton(updatesController.GetNeccessaryCoinsForUpdateCoins() > currentCoins);
    }

    public void UpdatePowerUpForceButton(bool insufficientCoins) {
        UIPowerUpPowerButton.GetComponent<UpgradeButton>().SetInsufficientCoins(insufficientCoins);
    }

    public void UpdatePowerUpResistenceButton(bool insufficientCoins) {
        UIPowerUpResistenceButton.GetComponent<UpgradeButton>().SetInsufficientCoins(insufficientCoins);
    }

    public void UpdatePowerUpCoinButton(bool insufficientCoins) {
        UIPowerUpCoinButton.GetComponent<UpgradeButton>().SetInsufficientCoins(insufficientCoins);
    }

    /// <summary>
    /// Swaps the home title sprite loaded from Resources by path; if the asset is missing
    /// Resources.Load returns null and the title image is left without a sprite.
    /// </summary>
    public void ChangeGame(bool isAnimalBallsGame) {
        this.isAnimalBallsGame = isAnimalBallsGame;
        if (isAnimalBallsGame) {
            UIImageHomeTitle.sprite = Resources.Load<Sprite>("Textures/UI/TitleTestReleaseAnimalBalls");
        } else {
            UIImageHomeTitle.sprite = Resources.Load<Sprite>("Textures/UI/TitleTestReleaseBallAction");
        }
    }

    /// <summary>
    /// Steps 1 → 2 → 3 → 1: mode 1 shows the FPS text and the options layer, mode 2 only the FPS
    /// text, mode 3 neither.
    /// </summary>
    public void ToggleDebugVisibility() {
        debugMode++;
        if (debugMode > 3) debugMode = 1;

        if (debugMode == 1) {
            debugTextFps.SetActive(true);
            debugUiOptionsLayer.SetActive(true);
        }
        if (debugMode == 2) {
            debugTextFps.SetActive(true);
            debugUiOptionsLayer.SetActive(false);
        }
        if (debugMode == 3) {
            debugTextFps.SetActive(false);
            debugUiOptionsLayer.SetActive(false);
        }

        // The FPS display is reset only when it ends up visible, i.e. on entering modes 1 or 2.
        if (debugTextFps.activeInHierarchy) debugTextFps.transform.GetComponent<UnityCommon.FpsDisplay>().Reset();
    }

    public void ShowConffetiEffect(bool show = true) {
        conffetiEffect.SetActive(show);
    }

    /// <summary>
    /// Checks are ordered home, dead, complete, play, and the first active screen wins. If none of
    /// them is active, or only the skin or theme panel is, it still reports "Main Screen".
    /// </summary>
    public string GetScreenName() {

        if (UIHomeScreen.activeInHierarchy) return "Main Screen";

        if (UIDeadScreen.activeInHierarchy) return "Dead Screen";

        if (UICompleteScreen.activeInHierarchy) return "Complete Screen";

        if (UIPlayScreen.activeInHierarchy) return "Play Screen";

        return "Main Screen";
    }

    /// <summary>
    /// Fills in the reward amount before activating the panel, so the panel never appears with the
    /// previous value.
    /// </summary>
    public void ShowWelcomeRewardScreen(int earned) {
        UIWelcomeRewardScreen.transform.Find("PanelInside/TextRewardedCoin").gameObject.GetComponent<TextMeshProUGUI>().text = Utils.GetTextWithDecimal(earned, 2);
        UIWelcomeRewardScreen.SetActive(true);
    }


    public void HideWelcomeRewardScreen() {
        UIWelcomeRewardScreen.SetActive(false);
    }

    public bool IsPlayingScreen() {
        return UIPlayScreen.activeInHierarchy;
    }
    public bool IsHomeScreen() {
        return UIHomeScreen.activeInHierarchy;
    }

    public bool IsBallSkinScreen() {
        return UISkinScreen.activeInHierarchy;
    }

    public bool IsThemeSkinScreen() {
        return UIThemeScreen.activeInHierarchy;
    }

    /// <summary>
    /// Each Show*Screen method sets all four main screens, the power-up layer and the stage stats
    /// explicitly, so the result does not depend on which screen was showing before. The theme and
    /// skin panels are closed as well.
    /// </summary>
    public void ShowDeadScreen() {
        UIHomeScreen.SetActive(false);
        UIPowerUpLayer.SetActive(false);
        UIDeadScreen.SetActive(true);
        UICompleteScreen.SetActive(false);
        UIPlayScreen.SetActive(false);
        UIStageStats.SetActive(true);

        HideThemeScreen();
        HideSkinScreen();

    }

    /// <summary>
    /// Besides switching screens, it labels the completed stage with the value passed in, e.g. 7
    /// gives "Stage 7".
    /// </summary>
    public void ShowCompleteScreen(int currentStage) {
        UIHomeScreen.SetActive(false);
        UIPowerUpLayer.SetActive(false);
        UIDeadScreen.SetActive(false);
        UICompleteScreen.SetActive(true);
        UIPlayScreen.SetActive(false);
        UIStageStats.SetActive(true);

        HideThemeScreen();
        HideSkinScreen();

        UITextCompleteStageNumber.text = "Stage " + currentStage.ToString();
    }

    public void ShowPlayScreen() {
        UIHomeScreen.SetActive(false);
        UIPowerUpLayer.SetActive(false);
        UIDeadScreen.SetActive(false);
        UICompleteScreen.SetActive(false);
        UIPlayScreen.SetActive(true);
        UIStageStats.SetActive(true);

        HideThemeScreen();
        HideSkinScreen();
    }

    /// <summary>
    /// The home screen is the only one that shows the power-up layer and hides the stage stats.
    /// </summary>
    public void ShowHomeScreen() {
        UIHomeScreen.SetActive(true);
        UIPowerUpLayer.SetActive(true);
        UIDeadScreen.SetActive(false);
        UICompleteScreen.SetActive(false);
        UIPlayScreen.SetActive(false);
        UIStageStats.SetActive(false);

        HideThemeScreen();
        HideSkinScreen();

        // The welcome reward panel opens only after the screen switch and only when a
        // WelcomeReward has been supplied and reports that a reward is due.
        if (welcomeReward != null && welcomeReward.IsRewardTime()) {
            ShowWelcomeRewardScreen(welcomeReward.GetReward());
        }
    }

    public void ShowNotificationBallSkin(bool show) {
        UIHomeScreen.transform.Find("UISkinAndOption/ButtonSkin/Notification").gameObject.SetActive(show);
    }


    /// <summary>
    /// The tab badge is shown only when there is something to show and the coin upgrade panel is
    /// not active in the hierarchy. An active panel suppresses it, and so does show being false. If
    /// the whole power-up layer is hidden, the panel counts as inactive and the badge can be
    /// switched on.
    /// </summary>
    public void ShowNotificationPowerUpCoin(bool show) {
        if (show && !UIPowerUpLayer.transform.Find("UpgradeCoin").gameObject.activeInHierarchy)
            UIPowerUpLayer.transform.Find("TabCoin/Notification").gameObject.SetActive(true);
        else
            UIPowerUpLayer.transform.Find("TabCoin/Notification").gameObject.SetActive(false);
    }

    /// <summary>
    /// Same rule as the coin tab, applied to the resistance panel and its tab badge.
    /// </summary>
    public void ShowNotificationPowerUpResistance(bool show) {
        if (show && !UIPowerUpLayer.transform.Find("UpgradeResistence").gameObject.activeInHierarchy)
            UIPowerUpLayer.transform.Find("TabResistence/Notification").gameObject.SetActive(true);
        else
            UIPowerUpLayer.transform.Find("TabResistence/Notification").gameObject.SetActive(false);
    }

    /// <summary>
    /// Same rule as the coin tab, applied to the power panel and its tab badge.
    /// </summary>
    public void ShowNotificationPowerUpPower(bool show) {
        if (show && !UIPowerUpLayer.transform.Find("UpgradePower").gameObject.activeInHierarchy)
            UIPowerUpLayer.transform.Find("TabPower/Notification").gameObject.SetActive(true);
        else
            UIPowerUpLayer.transform.Find("TabPower/Notification").gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes the current upgrade values and every price, then refreshes the affordability of all
    /// upgrade buttons and the skin button for currentCoins. It rewrites the skin price text and
    /// flag, so running it after SkinCheckMax replaces the "-" set there.
    /// </summary>
    public void DrawUpdates(float currentCoins) {
        UIPowerUpPowerNumber.text = updatesController.GetUpdateForceNewtons().ToString();
        UIPowerUpPowerNeedNumber.text = Utils.GetTextWithDecimal(updatesController.GetNeccessaryCoinsForUpdateForce(), 2);

        UIPowerUpResistenceNumber.text = updatesController.GetUpdateResistenceNewtons().ToString();
        UIPowerUpResistenceNeedNumber.text = Utils.GetTextWithDecimal(updatesController.GetNeccessaryCoinsForUpdateResistance(), 2);

        UIPowerUpCoinNumber.text = updatesController.GetUpdateCoinsPercent().ToString();
        UIPowerUpCoinNeedNumber.text = Utils.GetTextWithDecimal(updatesController.GetNeccessaryCoinsForUpdateCoins(), 2);

        UISkinBuyButtonText.text = Utils.GetTextWithDecimal(updatesController.GetNeccessaryCoinsForNewSkin(), 2);
        UpdatePowerUpButtons(currentCoins);
        UpdateBuySkinButton(currentCoins);
    }

    public void DrawCoins(int currentCoins) {
        UITextCoinsTotal.text = Utils.GetTextWithDecimal(currentCoins, 2);
    }

    /// <summary>
    /// Sizes the progress fill as a share of the stage bar width minus 10. When the last wave is
    /// reached, the full width is used directly without going through Utils.Percent.
    /// </summary>
    public void DrawStagesMap(int currentWave, int stageWaveCount) {
        if (currentWave == stageWaveCount) {
            UIIconStage.sizeDelta = new Vector2(UIStatsBarWidth - 10, UIIconStage.sizeDelta.y);
        } else {
            // The result is treated as a value out of 100: with a bar width of 210, wave 2 of 4
            // gives 50, so the fill is 50 × 200 / 100 = 100 wide. Only the width changes; the fill
            // keeps its current height.
            float percent = Utils.Percent(currentWave, stageWaveCount);
            UIIconStage.sizeDelta = new Vector2(percent * (UIStatsBarWidth - 10) / 100, UIIconStage.sizeDelta.y);
        }
    }

    /// <summary>
    /// Displays CurrentStage + 1 as the current stage and CurrentStage + 2 as the next, so a
    /// CurrentStage of 4 shows 5 and 6. The home title's stage number uses the same + 1.
    /// </summary>
    public void DrawUI(int currentCoins, StageController stageController) {
        UITextStageNumber.text = (stageController.CurrentStage + 1).ToString();
        DrawCoins(currentCoins);
        UITextStageCurrent.text = (stageController.CurrentStage + 1).ToString();
        UITextStageNext.text = (stageController.CurrentStage + 2).ToString();
        DrawStagesMap(stageController.CurrentWave, stageController.GetStageWaveCount());
    }

    /// <summary>
    /// Reads the stored setting rather than the button state, inverts it, and saves the new value
    /// through SetVibration.
    /// </summary>
    public void ToggleVibrationSetting() {
        SetVibration(!gameSettingService.IsVibrationActive(), true);
    }

    /// <summary>
    /// One toggle drives both music and effects, using the music flag as the current state.
    /// </summary>
    public void ToggleSoundSetting() {
        SetSound(!gameSettingService.IsMusicEnabled(), true);
    }

    /// <summary>
    /// Called with no argument, it resumes. The pause layer follows the flag, and only one of the
    /// pause and play buttons has its image and GraphicCast enabled at a time.
    /// </summary>
    public void SetPause(bool pause = false) {
        Debug.Log("Pause: " + pause.ToString());
        UIPauseLayer.SetActive(pause);

        if (pause) {
            UIButtonPauseImageOn.enabled = false;
            UIButtonPauseColliderOn.enabled = false;
            UIButtonPauseImageOff.enabled = true;
            UIButtonPauseColliderOff.enabled = true;
        }
        else {
            UIButtonPauseImageOn.enabled = true;
            UIButtonPauseColliderOn.enabled = true;
            UIButtonPauseImageOff.enabled = false;
            UIButtonPauseColliderOff.enabled = false;
        }
    }

    /// <summary>
    /// Shows the on or off button with its GraphicCast and hides the other, then hands the value
    /// and saveToo to the settings service.
    /// </summary>
    private void SetVibration(bool enable, bool saveToo) { 
        Debug.Log("Vibrate: " + enable.ToString());
        if (enable) {
            UIButtonVibrationImageOn.SetActive(true);
            UIButtonVibrationColliderOn.enabled = true;
            UIButtonVibrationImageOff.SetActive(false);
            UIButtonVibrationColliderOff.enabled = false;
        } else {
            UIButtonVibrationImageOn.SetActive(false);
            UIButtonVibrationColliderOn.enabled = false;
            UIButtonVibrationImageOff.SetActive(true);
            UIButtonVibrationColliderOff.enabled = true;
        }
        gameSettingService.SetVibration(enable, saveToo);
    }

    /// <summary>
    /// Passes the same value to both the music and the effects settings, so they cannot be set
    /// apart from here.
    /// </summary>
    private void SetSound(bool enable, bool saveToo) {
        Debug.Log("Sound: " + enable.ToString());
        if (enable) {
            UIButtonSoundImageOn.SetActive(true);
            UIButtonSoundImageOff.SetActive(false);
            UIButtonSoundColliderOn.enabled = true;
            UIButtonSoundColliderOff.enabled = false;
        } else {
            UIButtonSoundImageOn.SetActive(false);
            UIButtonSoundImageOff.SetActive(true);
            UIButtonSoundColliderOn.enabled = false;
            UIButtonSoundColliderOff.enabled = true;
        }
        gameSettingService.EnableMusic(enable, saveToo);
        gameSettingService.EnableSfx(enable, saveToo);
    }

    /// <summary>
    /// Ignored entirely while canShowOptions is false; otherwise it flips the recorded state and
    /// plays the matching animation.
    /// </summary>
    public void ShowHideOptions() {
        if (!canShowOptions) return;
        isOptionsVisible = !isOptionsVisible;

        if (isOptionsVisible)
            UIOptionListAnimator.Play("OpenOptionList");
        else
            UIOptionListAnimator.Play("CloseOptionList");

    }

    /// <summary>
    /// Without force it does nothing when the list is already recorded as closed. With force it
    /// plays the close animation even then, which brings the animator back in line with the flag.
    /// </summary>
    public void HideOptions(bool force = false) {

        if (!force && !isOptionsVisible) return;
        isOptionsVisible = false;
        UIOptionListAnimator.Play("CloseOptionList");

    }

    /// <summary>
    /// The theme list is redrawn through the ThemeController on this same GameObject before the
    /// panel becomes visible.
    /// </summary>
    public void ShowThemeScreen() {
        transform.GetComponent<ThemeController>().ReDrawThemeList();
        UIThemeScreen.SetActive(true);
    }

    public void HideThemeScreen() {
        UIThemeScreen.SetActive(false);
    }

    public void HideSkinScreen() {
        UISkinScreen.SetActive(false);
    }

    /// <summary>
    /// Checks for the all-skins-bought case first and then redraws the list. Both use the
    /// SkinController that must sit on this same GameObject.
    /// </summary>
    public void ShowSkinScreen() {
        SkinController skinController = transform.GetComponent<SkinController>();
        SkinCheckMax(skinController);
        skinController.ReDrawSkinList();
        UISkinScreen.SetActive(true);
    }

    /// <summary>
    /// Once the bought count reaches or passes the total, the buy button is disabled as if coins
    /// were short and its price is replaced by "-". Below that count nothing changes here, so the
    /// button keeps whatever state DrawUpdates last gave it.
    /// </summary>
    public void SkinCheckMax(SkinController skinController) {
        if (skinController.buyedSkinCount >= skinController.totalSkinCount) {
            UISkinBuyButton.GetComponent<UpgradeButton>().SetInsufficientCoins(true);
            UISkinBuyButtonText.text = "-";
        }
    }
}
