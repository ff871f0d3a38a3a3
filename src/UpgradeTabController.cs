/*
 * Switches between three upgrade tabs (power, resistance and coin) on a panel found by name, so
 * that one tab at a time is raised, highlighted and has its content shown. Each Show method
 * records the tab's number, calls the other two Hide methods, and then raises its own header.
 * ShowCurrentTab reapplies the remembered tab, then hides any tab whose
 * UpdatesAndInflationConstants flag is off, and hides the whole panel when all three flags are
 * off. Awake must run before any other method, since every method uses the objects it caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeTabController : MonoBehaviour
{
    /// <summary>
    /// Tab number read by ShowCurrentTab: 1 is power, 2 is resistance, 3 is coin. It starts on the
    /// power tab.
    /// </summary>
    private int currentTab = 1;

    private GameObject tabPower;
    private GameObject tabResistence;
    private GameObject tabCoin;
    private GameObject tabPowerContent;
    private GameObject tabResistenceContent;
    private GameObject tabCoinContent;

    private GameObject powerUpParent;

	/// <summary>
	/// Looks up children by name under the UIPowerUp object. If that object is inactive or missing,
	/// or any child name is wrong, a NullReferenceException is thrown here.
	/// </summary>
	private void Awake () 
	{
        //Pupulate variables
        powerUpParent = GameObject.Find("UIPowerUp");
        tabPower = powerUpParent.transform.Find("TabPower").gameObject;
        tabResistence = powerUpParent.transform.Find("TabResistence").gameObject;
        tabCoin = powerUpParent.transform.Find("TabCoin").gameObject;
        tabPowerContent = powerUpParent.transform.Find("UpgradePower").gameObject;
        tabResistenceContent = powerUpParent.transform.Find("UpgradeResistence").gameObject;
        tabCoinContent = powerUpParent.transform.Find("UpgradeCoin").gameObject;
    }

    public void ShowCurrentTab ()
    {
        // Any number other than 1 to 3 matches no case, so the tab headers keep their current
        // state.
        switch (currentTab) {
            case 1:
                ShowPowerTab();
                break;

            case 2:
                ShowResistenceTab();
                break;

            case 3:
                ShowCoinTab();
                break;

        }

        //Hide parts of the upgrades, if needed, before drawing the components
        if (!UpdatesAndInflationConstants.USE_PLAYER_FORCE) {
            // This runs after the show step, so a disabled tab ends up hidden even when it is the
            // current one. currentTab still points at it.
            HidePowerTab();
            tabPower.SetActive(false);

        }

        if (!UpdatesAndInflationConstants.USE_PLAYER_RESISTANCE) {
            HideResistenceTab();
            tabResistence.SetActive(false);
        }

        if (!UpdatesAndInflationConstants.USE_PLAYER_COINS) {
            HideCoinTab();
            tabCoin.SetActive(false);
        }

        // With all three features off there is nothing to show, so the whole panel is turned off.
        if (!UpdatesAndInflationConstants.USE_PLAYER_FORCE && !UpdatesAndInflationConstants.USE_PLAYER_RESISTANCE && !UpdatesAndInflationConstants.USE_PLAYER_COINS) {
            powerUpParent.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the other two tabs first, so at most one content panel stays active.
    /// </summary>
    public void ShowPowerTab ()
    {
        currentTab = 1;

        HideResistenceTab();
        HideCoinTab();

        // Only y changes, from the hidden -1005 to -986, which raises the header by 19 units. x is
        // kept.
        tabPower.transform.localPosition = new Vector2(tabPower.transform.localPosition.x, -986f);
        tabPower.transform.GetComponent<Image>().color = new Color32(241, 166, 79, 255);
        tabPower.transform.Find("Icon").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        // The icon drops from y 24 to 12.6 to sit in the raised header. The power icon uses x
        // -6.2, while the other two use -4.1.
        tabPower.transform.Find("Icon").GetComponent<RectTransform>().anchoredPosition = new Vector2(-6.2f, 12.6f);

        tabPowerContent.SetActive(true);
    }

    /// <summary>
    /// Reverses every change made by ShowPowerTab. It does not change currentTab.
    /// </summary>
    private void HidePowerTab ()
    {
        tabPower.transform.localPosition = new Vector2(tabPower.transform.localPosition.x, -1005f);
        tabPower.transform.GetComponent<Image>().color = new Color32(183, 130, 68, 255);
        tabPower.transform.Find("Icon").GetComponent<Image>().color = new Color32(184, 184, 184, 255);
        tabPower.transform.Find("Icon").GetComponent<RectTransform>().anchoredPosition = new Vector2(-6.2f, 24f);

        tabPowerContent.SetActive(false);
    }

    /// <summary>
    /// Same steps as ShowPowerTab, but for the resistance tab, number 2.
    /// </summary>
    public void ShowResistenceTab ()
    {
        currentTab = 2;

        HidePowerTab();
        HideCoinTab();

        tabResistence.transform.localPosition = new Vector2(tabResistence.transform.localPosition.x, -986f);
        tabResistence.transform.GetComponent<Image>().color = new Color32(241, 166, 79, 255);
        tabResistence.transform.Find("Icon").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        tabResistence.transform.Find("Icon").GetComponent<RectTransform>().anchoredPosition = new Vector2(-4.1f, 12.6f);

        tabResistenceContent.SetActive(true);
    }

    private void HideResistenceTab ()
    {
        tabResistence.transform.localPosition = new Vector2(tabResistence.transform.localPosition.x, -1005f);
        tabResistence.transform.GetComponent<Image>().color = new Color32(183, 130, 68, 255);
        tabResistence.transform.Find("Icon").GetComponent<Image>().color = new Color32(184, 184, 184, 255);
        tabResistence.transform.Find("Icon").GetComponent<RectTransform>().anchoredPosition = new Vector2(-4.1f, 24f);

        tabResistenceContent.SetActive(false);
    }

    /// <summary>
    /// Same steps for the coin tab, number 3. It hides the power and resistance tabs first.
    /// </summary>
    public void ShowCoinTab ()
    {
        currentTab = 3;

        HidePowerTab();
        HideResistenceTab();

        tabCoin.transform.localPosition = new Vector2(tabCoin.transform.localPosition.x, -986f);
        tabCoin.transform.GetComponent<Image>().color = new Color32(241, 166, 79, 255);
        tabCoin.transform.Find("Icon").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        tabCoin.transform.Find("Icon").GetComponent<RectTransform>().anchoredPosition = new Vector2(-4.1f, 12.6f);

        tabCoinContent.SetActive(true);
    }

    /// <summary>
    /// Lowers the coin header to -1005, dims it and its icon, and turns off the coin content.
    /// </summary>
    private void HideCoinTab ()
    {
        tabCoin.transform.localPosition = new Vector2(tabCoin.transform.localPosition.x, -1005f);
        tabCoin.transform.GetComponent<Image>().color = new Color32(183, 130, 68, 255);
        tabCoin.transform.Find("Icon").GetComponent<Image>().color = new Color32(184, 184, 184, 255);
        tabCoin.transform.Find("Icon").GetComponent<RectTransform>().anchoredPosition = new Vector2(-4.1f, 24f);

        tabCoinContent.SetActive(false);
    }
}
