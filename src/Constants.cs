/*
 * Holds game-wide tuning values and string ids as public static fields on a static class, so any
 * code can read them by name without an instance. They are mutable static fields rather than
 * const, so their initializers run once, top to bottom, and any of them can be reassigned at run
 * time. In the shown code, Effects uses the frame time and pause step to drive Time.timeScale, and
 * WelcomeReward uses the WR values to size the offline reward.
 */
using UnityEngine;

/// <summary>
/// Static constants that don't change during the execution of the game.
/// </summary>
public static class Constants {
    public static bool IsAnimalBallsGame = false;

    // Id of saved informations in the handler Settings
    // Game
    public static string SettingsCurrentStage = "currentStage";
    public static string SettingsCurrentSkin = "currentSkin";
    public static string SettingsCurrentTheme = "currentTheme";
    public static string SettingsCurrenCoins = "currentCoins";
    public static string SettingsCurrenGame = "currentGame";
    public static string SettingsCurrentLanguage = "currentLanguage";

    public static string SettingsBuyedSkinsFile = "buyedSkins";

    public static string TagCoins = "Coin";
    public static string TagEnemy = "Enemy";
    public static string TagPlayer = "Player";
    public static string TagExplodeEffect = "ExplodeEffect";

    public static float GameCameraLerpSpeed = 0.2f;
    public static float GameCameraLerpSpeedToNextStage = 0.5f;

    public static int GameFrameRate = 60;
    /// <summary>
    /// This is roughly 1/60 of a second, matching GameFrameRate. Effects sets Time.fixedDeltaTime
    /// to Time.timeScale times this value, so at timeScale 1 physics steps every 0.01666 s and at
    /// 0.5 every 0.00833 s.
    /// </summary>
    public static float GameTimeEachFrame = 0.01666f;


    public static float GameWidthScreen = 1125;
    /// <summary>
    /// Initialized from GameWidthScreen, giving -1125. Static initializers run in textual order, so
    /// GameWidthScreen must stay declared above this line or this field would read 0.
    /// </summary>
    public static float GameStartDrawBackgroundPosition = -GameWidthScreen;
    public static float GameWidthAdvancePuzzle = 250;
    public static float GamePlayerRelativeCameraPosition = 0.25f;

    public static float GamePlayerRelativeAttackPosition = 0.05f;


    public static float GameDeadShowUITime = 2f;

    // Themes
    public static string ThemeDefaultId = ThemeController.THEME_FLAT01;

    // STAGE
    public static float StageSpaceBetween = 22;
    public static float StageAngleBetween = 15f;
    public static int StageMaxShowStagesInScene = 2;

    public static float StageChangeIlluminationTime = 2;

    // BONUS
    public static string BONUS_STAGE_NAME = "Bonus";
    public static int BonusCoinRegularPrice = 10;

    // PLAYER
    public static string PlayerDefaultCharacterId = "panda";
    public static float PlayerMaxVelocity = 10;

    public static float PlayerDefaultZPosition = -0.3375f;

    public static float PlayerDestroyPosition = 20;
    public static float PlayerDestroyEndTime = 2;
    public static float PlayerCompleteEndTime = 1.5f;
    public static float PlayerDestroyReductionDrag = 0.6f;
    public static float PlayerStartCreateTime = 0.2f;

    public static float PlayerSettingScale = 0.45f;
    public static float PlayerSettingMass = 0.5f;
    public static float PlayerSettingLinearDrag = 2f;
    public static float PlayerSettingAngularDrag = 1f;
    public static float PlayerSettingColliderRadius = 0.75f;
    public static float PlayerSettingFriction = 0.4f;
    public static float PlayerSettingBounciness = 0.25f;

    public static float EnemyStartCreateTime = 0.5f;
    public static float EnemyStartShowTime = 0.1f;
    public static float EnemyMinSpaceBetweenPlayer = 1;
    public static float EnemyDestroyPosition = 20;
    public static float EnemyDestroyEndTime = 2;
    public static float EnemyMaxVelocity = 10;
    public static float EnemyImpulseMultiplicy = 0.016f;
    public static float EnemyDestroyReductionDrag = 0.6f;

    // ENEMY AI (1 is the plain pull toward the player)
    public static int AIAttackToCenter = 2;
    public static int AIAttackToCenterAndOut = 3;
    public static int AIChange = 4;


    // BALLPATH
    public static float BallDistanceAngleRelation = 7f;
    public static float BallDistancePixelsRelation = 3f;
    public static float BallSpeedFinalMultiplicy = 0.9f;
    public static float BallSpeedScaleMultiplicy = 1.5f;

    // Input
    public static float InputMultiplyRelation = 15f / 1000;

    // Camera
    public static Vector3 CameraDefaultPosition = new Vector3(-0.3f, -4.9f, -7.4f);

    // Effects
    public static float EffectExplodeEndTime = 1f;
    public static float EffectCoinAddEachFrame = 0.5f;
    /// <summary>
    /// Effects.PauseResumeEffect moves Time.timeScale by this step on each call, clamped to 0..1.
    /// Going from 1 to a full stop takes 15 calls: 14 steps reach 0.02, and the 15th clamps to 0.
    /// </summary>
    public static float EffectPauseAddEachFrame = 0.07f;
    public static float EffectBonusCoinDestroyAnimation = 0.5f;

    // UI
    public static float UIEffectSkinScrollTime = 1f;

    // Welcome Reward
    public static long WRMinTimeReward = 15 * 60; 
    public static long WRRewardPerMinute = 1;
    public static long WRRewardMinReward = 50;
    /// <summary>
    /// Cap of 50 + 1260 = 1310, reached 1260 minutes past the 900-second WRMinTimeReward threshold,
    /// about 21 h 15 min after the last play time. It relies on WRRewardMinReward being initialized
    /// above it.
    /// </summary>
    public static long WRRewardMaxReward = WRRewardMinReward + 21 * 60;
}
