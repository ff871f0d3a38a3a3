using UnityEngine;

public static class UpdatesAndInflationConstants {

    // USE FLAGS
    public static bool USE_ENEMY_FORCE = true;
    public static bool USE_ENEMY_RESISTANCE = true;
    public static bool USE_PLAYER_FORCE = true;
    public static bool USE_PLAYER_RESISTANCE = true;
    public static bool USE_PLAYER_COINS = true;

    // INFLATION
    public static float InflationMultiplyEnemyRewardCoinsPerStage = 0.005f; // Percent 
    public static int InflationMultiplyEnemyRewardCoinsPerStageStart = 1;
    public static float InflationMultiplyEnemyForcePerStage = 2.5f;
    public static int InflationMultiplyEnemyForceStart = 0;

    // ENEMY PLAYER
    public static float EnemyForcePerUpdate = 1f; // Equals to 1% more enemy force for 1% player update  

    // FORCE PLAYER
    public static int UpdateForceStartUpdate = 1;
    public static int UpdateForceStartCoins = 100;
    public static int UpdateForceIncreasePerUpdate = 1;

    // RESISTENCE PLAYER
    public static int UpdateResistanceStartUpdate = 1;
    public static int UpdateResistanceStartCoins = 250;
    public static int UpdateResistanceIncreasePerUpdate = 1;

    // COINS PLAYER
    public static int UpdateCoinsStartUpdate = 100;
    public static int UpdateCoinsStartCoins = 150;
    public static int UpdateCoinsIncreasePerUpdate = 10;

    // SKIN PLAYER
    public static int UpdateSkinStartCoins = 200;

    // UPDATE FORCE
    public static float UpdateForcePlayerForcePerUpdate = 15f; // Equals to 15.00 Newtons for 1% player update for the force ball
    public static float UpdateResistancePlayerPerUpdate = 25f; // Equals to 25.00 Newtons for 1% player update for the resistence ball

    // UPDATE COINS
    // Percent increase of price in coins
    public static float UpdateForceMultiplyCoinsPerUpdate = 0.30f;
    public static float UpdateResistenceMultiplyCoinsPerUpdate = 0.30f;
    public static float UpdateCoinsMultiplyCoinsPerUpdate = 0.35f;

    public static float SkinMultiplyCoinsPerUpdate = 0.15f;

    // Enemy Resistance - Equals to a constant added or subtracted with the next option
    public static int UpdateEnemyResistanceStart = 0;
    /// <summary>
    /// Enemy resistance is clamped to 0..70.
    /// </summary>
    public static int UpdateEnemyResistanceMax = 70;

}
