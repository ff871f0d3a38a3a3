/*
 * Tracks economy values (upgrade levels, their coin prices, enemy force and enemy resistance) and
 * saves each change through ZentaBex.Settings under a fixed key. Every value except enemy
 * resistance is an InflationRatio, which loads its saved number when constructed and saves again
 * after each NextValue or Reset. Initialize must run first, because it creates the ratios that
 * every getter and Compute method dereferences. A Compute call raises a level by a fixed step and
 * its price by a truncated fraction of itself. Buying force also lowers enemy resistance, and
 * IncreaseEnemyResistance is public so other code can raise it.
 */
using System;
using UnityEngine;

public class InflationUtils {
    /// <summary>
    /// Represents a value that increases linearly with the std rate or a rate given or a random rate between a minimum and a maximum.
    /// </summary>
    public class InflationRatio {
        string settingsParameter;
        float currentRate;
        float startValue;
        float rate;
        bool hasRandomRate;
        float minRandomRate;
        float maxRandomRate;

        /// <summary>
        /// currentRate is loaded for settingsParameter, with startValue passed as the fallback
        /// argument. startValue itself is kept only for Reset.
        /// </summary>
        public InflationRatio(string settingsParameter, float startValue = 1f, float rate = 1.5f, bool hasRandomRate = false, float minRandomRate = 1f, float maxRandomRate = 3f) {
            this.settingsParameter = settingsParameter;
            currentRate = ZentaBex.Settings.LoadFloat(settingsParameter, startValue);
            this.startValue = startValue;
            this.rate = rate;
            this.hasRandomRate = hasRandomRate;
            this.minRandomRate = minRandomRate;
            this.maxRandomRate = maxRandomRate;
        }

        public float Get() {
            return currentRate;
        }

        /// <summary>
        /// The increment is chosen in this order: a random rate wins over any passed value, then a
        /// passed value other than -1, then the fixed rate; the new total is saved at once. Every
        /// ratio built in Initialize keeps the defaults, with hasRandomRate false and rate 1.5, so
        /// it grows by the value passed. An explicit -1 would add 1.5 instead.
        /// </summary>
        public void NextValue(float value = -1) {
            if (hasRandomRate) {
                currentRate += Utils.GetRandom(minRandomRate, maxRandomRate);
            } else if (value != -1) {
                currentRate += value;
            } else {
                currentRate += rate;
            }
            ZentaBex.Settings.Save(settingsParameter, currentRate);
        }

        public void Reset() {
            currentRate = startValue;
            ZentaBex.Settings.Save(settingsParameter, currentRate);
        }
    }

    InflationRatio inflationUpgradeForce;
    InflationRatio inflationUpgradeForceCoins;
    InflationRatio inflationUpgradeResistance;
    InflationRatio inflationUpgradeResistanceCoins;
    InflationRatio inflationUpgradeCoinsPercent;
    InflationRatio inflationUpgradeCoinsNeeded;
    InflationRatio inflationSkinCoinsNeeded;

    InflationRatio inflationEnemyForce;
    /// <summary>
    /// A plain float rather than an InflationRatio, so the methods below save it by hand under
    /// currentInflationEnemyResistance.
    /// </summary>
    float inflationEnemyResistance;

    /// <summary>
    /// Must run before any other member. Each ratio reads its saved value under the key string
    /// given here, so the key strings, not the field names, decide which saved number each field
    /// gets.
    /// </summary>
    public void Initialize() {

        inflationEnemyForce = new InflationRatio("currentInflationEnemyForce", UpdatesAndInflationConstants.InflationMultiplyEnemyForceStart);
        inflationUpgradeForce = new InflationRatio("currentInflationUpgradeForce", UpdatesAndInflationConstants.UpdateForceStartUpdate);
        inflationUpgradeForceCoins = new InflationRatio("currentInflationUpgradeForceCoins", UpdatesAndInflationConstants.UpdateForceStartCoins);
        inflationUpgradeResistance = new InflationRatio("currentInflationUpgradeResistance", UpdatesAndInflationConstants.UpdateResistanceStartUpdate);
        inflationUpgradeResistanceCoins = new InflationRatio("currentInflationUpgradeResistanceCoins", UpdatesAndInflationConstants.UpdateResistanceStartCoins);
        inflationUpgradeCoinsPercent = new InflationRatio("currentInflationUpgradeCoins", UpdatesAndInflationConstants.UpdateCoinsStartUpdate);
        inflationUpgradeCoinsNeeded = new InflationRatio("currentInflationUpgradeCoinsPercent", UpdatesAndInflationConstants.UpdateCoinsStartCoins);
        inflationSkinCoinsNeeded = new InflationRatio("currentInflationSkinCoins", UpdatesAndInflationConstants.UpdateSkinStartCoins);
        inflationEnemyResistance = ZentaBex.Settings.LoadFloat("currentInflationEnemyResistance", UpdatesAndInflationConstants.UpdateEnemyResistanceStart);

        Debug.Log("-[Ball Action]: Initialize Inflation: Enemy Force. Value: " + inflationEnemyForce.Get());
        Debug.Log("-[Ball Action]: Initialize Inflation: Enemy Resitance. Value: " + inflationEnemyResistance);
        Debug.Log("-[Ball Action]: Initialize Inflation: Upgrade Force. Value: " + inflationUpgradeForce.Get());
        Debug.Log("-[Ball Action]: Initialize Inflation: Upgrade Force Coins. Value: " + inflationUpgradeForceCoins.Get());
        Debug.Log("-[Ball Action]: Initialize Inflation: Upgrade Resistance. Value: " + inflationUpgradeResistance.Get());
        Debug.Log("-[Ball Action]: Initialize Inflation: Upgrade Resistance Coins. Value: " + inflationUpgradeResistanceCoins.Get());
        Debug.Log("-[Ball Action]: Initialize Inflation: Upgrade Coins. Value: " + inflationUpgradeCoinsPercent.Get());
        Debug.Log("-[Ball Action]: Initialize Inflation: Upgrade Coins Price Coins. Value: " + inflationUpgradeCoinsNeeded.Get());
    }

    /// <summary>
    /// Get the enemy force inflation value.
    /// </summary>
    /// <returns>Enemy force inflation</returns>
    public float GetEnemyInflation() {
        return inflationEnemyForce.Get();
    }

    /// <summary>
    /// Get the player force upgrade inflation value.
    /// </summary>
    /// <returns>Player force upgrade inflation</returns>
    public float GetForceUpdateInflation() {
        return inflationUpgradeForce.Get();
    }

    /// <summary>
    /// Get the player ressistance upgrade inflation value.
    /// </summary>
    /// <returns>Player ressistance upgrade inflation</returns>
    public float GetResistanceUpdateInflation() {
        return inflationUpgradeResistance.Get();
    }

    /// <summary>
    /// Get the coins upgrade inflation value.
    /// </summary>
    /// <returns>Coins upgrade inflation</returns>
    public float GetCoinsUpdateInflation() {
        return inflationUpgradeCoinsPercent.Get();
    }

    public float GetEnemyResistance() {
        return inflationEnemyResistance;
    }

    private void ReduceEnemyResistance() {
        // The drop is 70 / (0.9 + 0.1 × force level), with a floor of 20, and resistance never
        // goes below 0. Force 1 gives 70, force 2 about 63.6, and force 26 or more gives 20.
        // ComputeNextForceUpgrade calls this after raising the level, so the new level is used.
        inflationEnemyResistance = Mathf.Max(0, inflationEnemyResistance - Mathf.Max(UpdatesAndInflationConstants.UpdateEnemyResistanceMax / (0.9f + (GetForceUpgrade() * 0.1f)), 20));
        ZentaBex.Settings.Save("currentInflationEnemyResistance", inflationEnemyResistance);
        Debug.Log("-[Ball Action]: Reduce Enemy Resistance: New Enemy Resistance: " + inflationEnemyResistance + "%");
    }

    public void IncreaseEnemyResistance() {
        // The rise is 8 / (0.95 + 0.05 × force level), capped at 70. Force 1 adds 8 and force 21
        // adds 4, so more force upgrades make each rise smaller.
        inflationEnemyResistance = Mathf.Min(UpdatesAndInflationConstants.UpdateEnemyResistanceMax, inflationEnemyResistance + (8 / (0.95f + (GetForceUpgrade() * 0.05f))));
        ZentaBex.Settings.Save("currentInflationEnemyResistance", inflationEnemyResistance);
        Debug.Log("-[Ball Action]: Increase Enemy Resitance: New Enemy Resistance: " + inflationEnemyResistance + "%");
    }

    public int GetCoinsWithInflation(float currentCoins) {
        // Scales by the coins percent and truncates toward zero: 37 coins at 110 gives 40.7,
        // returned as 40. Any result of 0 or less, including for 0 or negative input, becomes 1.
        int coins = (int)(currentCoins * inflationUpgradeCoinsPercent.Get() / 100f);
        if (coins <= 0) {
            return 1;
        }
        return coins;
    }

    public float GetForceUpgrade() {
        return inflationUpgradeForce.Get();
    }

    public float GetResistanceUpgrade() {
        return inflationUpgradeResistance.Get();
    }

    /// <summary>
    /// Reads inflationUpgradeCoinsNeeded, the same ratio that GetCoinsUpgradePrice returns.
    /// </summary>
    public float GetCoinsUpgrade() {
        return inflationUpgradeCoinsNeeded.Get();
    }

    public float GetCoinsUpgradePrice() {
        return inflationUpgradeCoinsNeeded.Get();
    }

    public float GetForceUpgradePrice() {
        return inflationUpgradeForceCoins.Get();
    }

    public float GetResistanceUpgradePrice() {
        return inflationUpgradeResistanceCoins.Get();
    }
    public float GetNewSkinPrice() {
        return inflationSkinCoinsNeeded.Get();
    }

    public void ComputeGoNextStage(int stage) {
        if (UpdatesAndInflationConstants.USE_ENEMY_FORCE) {
            // With the shown constants, enemy force starts at 0 and gains 2.5 per stage, reaching
            // 10 after four stages.
            inflationEnemyForce.NextValue(UpdatesAndInflationConstants.InflationMultiplyEnemyForcePerStage);
        }
    }

    public void ComputeNextForceUpgrade() {
        if (UpdatesAndInflationConstants.USE_PLAYER_FORCE) {
            inflationUpgradeForce.NextValue(UpdatesAndInflationConstants.UpdateForceIncreasePerUpdate);
            // The price grows by 30% of itself, truncated to an int before adding: 100, then 130,
            // then 169. The price is read before its own NextValue runs, so the step uses the old
            // price.
            inflationUpgradeForceCoins.NextValue((int)(inflationUpgradeForceCoins.Get() * UpdatesAndInflationConstants.UpdateForceMultiplyCoinsPerUpdate));
            ReduceEnemyResistance();
        }
    }

    public void ComputeNextResistanceUpgrade() {
        if (UpdatesAndInflationConstants.USE_PLAYER_RESISTANCE) {
            inflationUpgradeResistance.NextValue(UpdatesAndInflationConstants.UpdateResistanceIncreasePerUpdate);
            inflationUpgradeResistanceCoins.NextValue((int)(inflationUpgradeResistanceCoins.Get() * UpdatesAndInflationConstants.UpdateResistenceMultiplyCoinsPerUpdate));
        }
    }

    public void ComputeNextCoinUpgrade() {
        if (UpdatesAndInflationConstants.USE_PLAYER_COINS) {
            inflationUpgradeCoinsPercent.NextValue(UpdatesAndInflationConstants.UpdateCoinsIncreasePerUpdate);
            // Same pattern at 35%: 150 becomes 202, since 52.5 truncates to 52.
            inflationUpgradeCoinsNeeded.NextValue((int)(inflationUpgradeCoinsNeeded.Get() * UpdatesAndInflationConstants.UpdateCoinsMultiplyCoinsPerUpdate));
        }
    }

    public void ComputeNextSkinBuy() {
        // The skin price grows 15% per purchase, with truncation: 200, 230, 264.
        inflationSkinCoinsNeeded.NextValue((int)(inflationSkinCoinsNeeded.Get() * UpdatesAndInflationConstants.SkinMultiplyCoinsPerUpdate));
    }

    /// <summary>
    /// Reset all data.
    /// </summary>
    public void Reset() {
        // Each ratio goes back to its start value and saves it.
        inflationEnemyForce.Reset();
        // Enemy resistance is not a ratio, so it is reset and saved here by hand, to 0 with the
        // shown constants.
        inflationEnemyResistance = UpdatesAndInflationConstants.UpdateEnemyResistanceStart;
        ZentaBex.Settings.Save("currentInflationEnemyResistance", inflationEnemyResistance);
        inflationUpgradeForce.Reset();
        inflationUpgradeForceCoins.Reset();
        inflationUpgradeResistance.Reset();
        inflationUpgradeResistanceCoins.Reset();
        inflationUpgradeCoinsPercent.Reset();
        inflationUpgradeCoinsNeeded.Reset();
        inflationSkinCoinsNeeded.Reset();
    }

}
