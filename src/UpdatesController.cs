/*
 * A MonoBehaviour that fronts an injected InflationUtils: Buy methods advance an upgrade or price,
 * and getters read current values back. SetInflationUtils must be called first, because every
 * other method dereferences that instance.
 */
using UnityEngine;

public class UpdatesController : MonoBehaviour {
    public PlayerUpdates playerUpdates = new PlayerUpdates();

    InflationUtils inflationUtils;

    public void SetInflationUtils(InflationUtils inflationUtils) {
        this.inflationUtils = inflationUtils;
    }

    /// <summary>
    /// Copies the three levels into playerUpdates as a snapshot, which does not follow later
    /// purchases or resets until this is called again.
    /// </summary>
    public void CalculateUpdates() {
        playerUpdates.force = inflationUtils.GetForceUpgrade();
        playerUpdates.resistence = inflationUtils.GetResistanceUpgrade();
        // GetCoinsUpgrade returns the coin-upgrade price ratio in InflationUtils, so this field
        // gets the same number as GetNeccessaryCoinsForUpdateCoins.
        playerUpdates.coins = inflationUtils.GetCoinsUpgrade();
    }

    public float GetForceUpdate() {
        return inflationUtils.GetForceUpgrade();
    }

    public float GetCoinUpdate() {
        return inflationUtils.GetCoinsUpgrade();
    }

    public float GetResistanceUpdate() {
        return inflationUtils.GetResistanceUpgrade();
    }

    public void BuyForceUpdate() {
        inflationUtils.ComputeNextForceUpgrade();
    }

    public void BuyCoinUpdate() {
        inflationUtils.ComputeNextCoinUpgrade();
    }

    public void BuyResistanceUpdate() {
        inflationUtils.ComputeNextResistanceUpgrade();
    }

    public void BuyNewSkin() {
        inflationUtils.ComputeNextSkinBuy();
    }

    #region Info for Components
    /// <summary>
    /// Returns the stored force level with no scaling applied, the same value as GetForceUpdate.
    /// </summary>
    public float GetUpdateForceNewtons() {
        return inflationUtils.GetForceUpdateInflation();
    }

    public float GetNeccessaryCoinsForUpdateForce() {
        return inflationUtils.GetForceUpgradePrice();
    }

    public float GetUpdateResistenceNewtons() {
        return inflationUtils.GetResistanceUpdateInflation();
    }

    public float GetNeccessaryCoinsForUpdateResistance() {
        return inflationUtils.GetResistanceUpgradePrice();
    }

    public float GetUpdateCoinsPercent() {
        return inflationUtils.GetCoinsUpdateInflation();
    }

    public float GetNeccessaryCoinsForUpdateCoins() {
        return inflationUtils.GetCoinsUpgradePrice();
    }

    public float GetNeccessaryCoinsForNewSkin() {
        return inflationUtils.GetNewSkinPrice();
    }
    #endregion

    /// <summary>
    /// Reset all data
    /// </summary>
    public void ResetAllData() {
        inflationUtils.Reset();
    }

}
