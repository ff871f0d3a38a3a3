/*
 * Exercises the upgrade panel, the ball-skin shop and the theme list through a loaded `Host`.
 * Coins are granted with `BuyCoins`, and the tests then check balances, prices, levels, the dimmed
 * look of unaffordable buttons and notification badges. The skin tests read back the saved
 * `buyedSkins` list. The theme tests check how the current stage drives unlocks and percentages,
 * and what clicking a theme changes in the scene. The small helpers read grid children in sibling
 * order, so the arrays compare position by position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZentaBex;

public class JobsShopTests : GameTest
{
    /// <summary>
    /// Paths to the two scrolling grids whose children are the skin icons and the theme cards.
    /// </summary>
    const string SkinGrid = "UISkinScreen/BallSkinScrollView/Viewport/Content";
    const string ThemeGrid = "UIThemeScreen/StageSkinScrollView/Viewport/Content";

    /// <summary>
    /// An unaffordable button shows a mask at alpha 0.4 and a price text whose green channel is 80.
    /// `Color32` turns the float channel into a byte for that comparison, and the alpha is compared
    /// exactly as a float.
    /// </summary>
    static bool Dimmed(Transform button)
    {
        return button.Find("Mask").GetComponent<Image>().color.a == 0.4f
            && ((Color32)button.Find("TextCoinNeed").GetComponent<TMPro.TextMeshProUGUI>().color).g == 80;
    }

    /// <summary>
    /// Finds the upgrade button by its panel name under `UIPowerUp` on the host canvas.
    /// </summary>
    static bool Dimmed(Host host, string upgrade) { return Dimmed(host.Canvas.transform.Find("UIPowerUp/" + upgrade + "/ButtonUpgrade")); }

    /// <summary>
    /// Returns the children of the object at `path` in sibling order, which is the order they
    /// appear in the grid.
    /// </summary>
    static Transform[] Children(string path)
    {
        Transform parent = Host.Find(path).transform;
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).ToArray();
    }

    static string[] Names(string path) { return Children(path).Select(t => t.gameObject.name).ToArray(); }

    static string[] Texts(string path, string child)
    {
        return Children(path).Select(t => t.Find(child).GetComponent<TMPro.TextMeshProUGUI>().text).ToArray();
    }

    [Fact]
    public void UpgradesChargeRaiseLevelAndPriceAndDimWhatCannotBeBought()
    {
        // A seeded enemy resistance of 70 gives the force upgrade a value to lower.
        Settings.Save("currentInflationEnemyResistance", 70f);
        Host host = Host.Load();
        // With no coins the power upgrade is dimmed. After 400 coins it is not.
        Assert.True(Dimmed(host, "UpgradePower"));
        host.Press("GameController.BuyCoins", "400");
        Assert.False(Dimmed(host, "UpgradePower"));

        // The force upgrade costs 100 (400 → 300), raises the level to 2 and sets the next price
        // to 130.
        host.Press("GameController.BuyUpdateForce");
        Assert.Equal("300", Text("TextStageScore"));
        Assert.Equal("2", Text("UpgradePower/TextUnitNewtonNumber"));
        Assert.Equal("130", Text("UpgradePower/ButtonUpgrade/TextCoinNeed"));
        // Resistance becomes 70 − 70 / 1.1 ≈ 70 − 63.636 = 6.364, checked to three decimals.
        Assert.Equal(70 - 70 / 1.1f, host.Game.GetInflationUtils().GetEnemyResistance(), 3);
        Transform ball = GameObject.FindWithTag(Constants.TagPlayer).transform;
        Transform effect = Host.Find("EffectLayer/EffectUpgrade").transform;
        // The upgrade effect is placed at the ball's x and y with a fixed z of −0.5625, and its
        // particles are playing.
        Assert.Equal(new Vector3(ball.position.x, ball.position.y, -0.5625f), effect.position);
        Assert.False(effect.GetComponent<ParticleSystem>().isStopped);
        // Badges: the open power panel hides its own; 300 coins afford resistance (250) and coins (150).
        Assert.False(Active("TabPower/Notification"));
        Assert.True(Active("TabResistence/Notification"));
        Assert.True(Active("TabCoin/Notification"));

        // Switching tabs hides the power panel.
        host.Press("UpgradeTabController.ShowResistenceTab");
        Assert.False(Active("UIPowerUp/UpgradePower"));
        // The resistance upgrade costs 250 (300 → 50), reaches level 2 and sets the next price to
        // 325.
        host.Press("GameController.BuyUpdateResistance");
        Assert.Equal("50", Text("TextStageScore"));
        Assert.Equal("2", Text("UpgradeResistence/TextUnitNewtonNumber"));
        Assert.Equal("325", Text("UpgradeResistence/ButtonUpgrade/TextCoinNeed"));
        // At 50 coins every upgrade is dimmed and no tab shows a badge.
        Assert.True(Dimmed(host, "UpgradePower") && Dimmed(host, "UpgradeResistence") && Dimmed(host, "UpgradeCoin"));
        Assert.False(Active("TabPower/Notification") || Active("TabCoin/Notification"));

        host.Press("UpgradeTabController.ShowCoinTab");
        // At 50 coins the coin upgrade is refused and the balance is unchanged.
        host.Press("GameController.BuyUpdateCoins");
        Assert.Equal("50", Text("TextStageScore"));
        host.Press("GameController.BuyCoins", "150");
        Assert.False(Dimmed(host, "UpgradeCoin"));
        // 200 − 150 = 50. The percentage rises to 110 and the next price is 202.
        host.Press("GameController.BuyUpdateCoins");
        Assert.Equal("50", Text("TextStageScore"));
        Assert.Equal("110", Text("UpgradeCoin/TextUnitPercentNumber"));
        Assert.Equal("202", Text("UpgradeCoin/ButtonUpgrade/TextCoinNeed"));
        host.Press("UpgradeTabController.ShowPowerTab");
        Assert.True(Active("UIPowerUp/UpgradePower") && !Active("UIPowerUp/UpgradeCoin"));
        NoErrors();
    }

    [Fact]
    public void BuyingASkinAddsAnUnlockedThemeSkinAndClickingAnIconRedrawsTheBall()
    {
        Host host = Host.Load();
        // 250 coins are enough for one skin at 200.
        host.Press("GameController.BuyCoins", "250");
        host.Press("GameController.ShowSkinsLayer");
        Assert.Equal("1/21", Text("UISkinScreen/SkinUnlocked/TextUnlockNumber"));
        // Only the default skin is owned at start: one unlocked icon, then 20 lock icons.
        Assert.Equal(new[] { "IconBallSkin(Clone)" }.Concat(Enumerable.Repeat("IconBallSkinLock(Clone)", 20)), Names(SkinGrid));

        // The skin costs 200 (250 → 50). The next one costs 230, so the button is dimmed at 50
        // coins.
        host.Press("GameController.BuyNewSkin");
        Assert.Equal("50", Text("TextStageScore"));
        Assert.Equal("2/21", Text("UISkinScreen/SkinUnlocked/TextUnlockNumber"));
        Assert.Equal("230", Text("UISkinScreen/ButtonUnlock/TextCoinNeed"));
        Assert.True(Dimmed(Host.Find("UISkinScreen/ButtonUnlock").transform));
        // The saved list keeps purchase order: the default skin first, then the new skin, which
        // comes from Flat01, the only theme unlocked at start.
        List<string> saved = (List<string>)Settings.LoadObjectFromFile("buyedSkins");
        Assert.Equal("Player/BallPlayerMetal01", saved[0]);
        Assert.StartsWith("Flat01/", saved[1]);
        Assert.Equal(2, saved.Count);
        Assert.Equal(new[] { "IconBallSkin(Clone)", "IconBallSkin(Clone)" }.Concat(Enumerable.Repeat("IconBallSkinLock(Clone)", 19)), Names(SkinGrid));
        Assert.True(Logged("Loading character prefab: Prefabs/Character/" + saved[1]));

        GameObject ball = GameObject.FindWithTag(Constants.TagPlayer);
        int logged = StandIn.Log.Count;
        host.Click(SkinGrid, 0);
        // Unity's overloaded `==` is true for a destroyed object even though the C# reference is
        // still set. This shows the old ball was destroyed when the icon was clicked.
        Assert.True(ball == null);
        Assert.NotNull(GameObject.FindWithTag(Constants.TagPlayer));
        Assert.Contains(StandIn.Log.Skip(logged), l => l.Contains("Loading character prefab: Prefabs/Character/Player/BallPlayerMetal01"));
        // The chosen skin is kept in `PlayerPrefs`, and only the clicked icon shows the selected
        // marker.
        Assert.Equal("Player/BallPlayerMetal01", PlayerPrefs.GetString("currentSkin", ""));
        Assert.True(Host.Find(SkinGrid).transform.GetChild(0).Find("SkinSelected").gameObject.activeSelf);
        Assert.False(Host.Find(SkinGrid).transform.GetChild(1).Find("SkinSelected").gameObject.activeSelf);

        host.Press("GameController.HideSkinLayer");
        Assert.False(Active("UISkinScreen"));
        NoErrors();
    }

    [Fact]
    public void ASavedSkinNoLongerInTheCatalogIsSkipped()
    {
        // The second saved entry is not in the skin catalog. The count staying at 1/21 shows it is
        // neither counted nor shown.
        Settings.SaveObjectToFile(new List<string> { "Player/BallPlayerMetal01", "Retired/ballpanda" }, "buyedSkins");
        Host host = Host.Load();
        host.Press("GameController.ShowSkinsLayer");
        Assert.Equal("1/21", Text("UISkinScreen/SkinUnlocked/TextUnlockNumber"));
        NoErrors();
    }

    [Fact]
    public void ThemeListShowsUnlocksAndClickingAThemeSwitchesStageFogLightsAndLighting()
    {
        Host host = Host.Load();
        host.Press("GameController.ShowThemeLayer");
        // At stage 0 only Classic is unlocked. Each locked card names the stage that unlocks it
        // and shows 0%.
        Assert.Equal("1/4", Text("UIThemeScreen/SkinUnlocked/TextUnlockNumber"));
        Assert.Equal(new[] { "StageSkin(Clone)", "StageSkinLock(Clone)", "StageSkinLock(Clone)", "StageSkinLock(Clone)" }, Names(ThemeGrid));
        Assert.Equal(new[] { "Unlocked", "Clear stage 3", "Clear stage 7", "Clear stage 12" }, Texts(ThemeGrid, "TextUnlockInfo"));
        Assert.Equal(new[] { "100%", "0%", "0%", "0%" }, Texts(ThemeGrid, "ProgressBar/TextPercentage"));

        // `AllThemes` unlocks every theme, which is what lets the titles be read and the third
        // card be clicked.
        host.Press("GameController.AllThemes");
        Assert.Equal(new[] { "Classic", "Sunset", "Volcano", "Sport" }, Texts(ThemeGrid, "PanelTitle/TextTitle"));
        // Card index 2 is Volcano, whose theme key is Flat03. Selecting it swaps the stage prefab,
        // fog object, light and render settings to the Flat03 set.
        host.Click(ThemeGrid, 2);
        Assert.Equal("Flat03", PlayerPrefs.GetString("currentTheme", ""));
        Assert.Contains("StageFlat03Circle(Clone)", Names("Stage"));
        Assert.DoesNotContain("StageFlat01Circle(Clone)", Names("Stage"));
        Assert.True(Active("Fog/FakeFogFlat03") && !Active("Fog/FakeFogFlat01"));
        Assert.True(Active("Lighting/DLightFlat03") && !Active("Lighting/DLightFlat01"));
        Assert.Equal(1.2f, Host.Find("Lighting/DLightFlat03").GetComponent<Light>().intensity);
        // The expected colours are parsed from HTML hex strings so they compare as `Color` values.
        ColorUtility.TryParseHtmlString("#4A2F3C", out Color fog);
        ColorUtility.TryParseHtmlString("#2E1A1A", out Color ground);
        Assert.Equal(fog, RenderSettings.fogColor);
        Assert.Equal(ground, RenderSettings.ambientGroundColor);
        Assert.True(Host.Find(ThemeGrid).transform.GetChild(2).Find("SkinSelected").gameObject.activeSelf);

        host.Press("GameController.HideThemeLayer");
        Assert.False(Active("UIThemeScreen"));
        NoErrors();
    }

    [Fact]
    public void StageClearThemesUnlockAtTheirStageAndShowProgressUntilThen()
    {
        // At saved stage 6, "Clear stage 3" is unlocked, which gives 2/4.
        Settings.Save("currentStage", 6);
        Host host = Host.Load();
        host.Press("GameController.ShowThemeLayer");
        Assert.Equal("2/4", Text("UIThemeScreen/SkinUnlocked/TextUnlockNumber"));
        Assert.Equal(new[] { "StageSkin(Clone)", "StageSkin(Clone)", "StageSkinLock(Clone)", "StageSkinLock(Clone)" }, Names(ThemeGrid));
        // Locked: stage 6 of "clear 7" is 6*100/8, of "clear 12" 6*100/13, truncated.
        Assert.Equal(new[] { "100%", "100%", "75%", "46%" }, Texts(ThemeGrid, "ProgressBar/TextPercentage"));

        // At stage 7, "Clear stage 7" unlocks (3/4). "Clear stage 12" shows 7 × 100 / 13 = 53.8,
        // truncated to 53%.
        Settings.Save("currentStage", 7);
        host = Host.Load();
        host.Press("GameController.ShowThemeLayer");
        Assert.Equal("3/4", Text("UIThemeScreen/SkinUnlocked/TextUnlockNumber"));
        Assert.Equal(new[] { "Classic", "Sunset", "Volcano" }, Texts(ThemeGrid, "PanelTitle/TextTitle").Take(3));
        Assert.Equal("53%", Texts(ThemeGrid, "ProgressBar/TextPercentage")[3]);
        NoErrors();
    }

    [Fact]
    public void WhenUnlockedThemesHaveNoSkinLeftBuyingTakesALockedThemesSkinUntilAllAreBought()
    {
        // Every skin bought but one of Flat02 and one of Flat03; only Flat01 is unlocked.
        List<string> owned = new List<string> { "Player/BallPlayerMetal01",
            "Flat01/BallMetal01", "Flat01/BallPattern01", "Flat01/BallPattern02", "Flat01/BallPattern03", "Flat01/BallPatternWood01",
            "Flat02/BallPattern04", "Flat02/BallMetal02", "Flat02/BallPattern05", "Flat02/BallPatternWood02",
            "Flat03/BallPattern07", "Flat03/BallRock01", "Flat03/BallLava01", "Flat03/BallPattern08",
            "Sport/BallSoccer", "Sport/BallBasket", "Sport/BallVolley", "Sport/BallTenis", "Sport/BallBowling" };
        // The list is saved before `Host.Load` so the shop starts with 19 of 21 skins owned.
        Settings.SaveObjectToFile(owned, "buyedSkins");
        Host host = Host.Load();
        host.Press("GameController.BuyCoins", "1000");
        host.Press("GameController.ShowSkinsLayer");
        Assert.Equal("19/21", Text("UISkinScreen/SkinUnlocked/TextUnlockNumber"));

        // Both remaining skins belong to locked themes, yet buying still takes them: first the
        // Flat02 one, then the Flat03 one.
        host.Press("GameController.BuyNewSkin");
        Assert.Equal("Flat02/BallPattern06", ((List<string>)Settings.LoadObjectFromFile("buyedSkins")).Last());
        host.Press("GameController.BuyNewSkin");
        Assert.Equal("Flat03/BallLava02", ((List<string>)Settings.LoadObjectFromFile("buyedSkins")).Last());
        Assert.Equal("21/21", Text("UISkinScreen/SkinUnlocked/TextUnlockNumber"));
        Assert.Equal("-", Text("UISkinScreen/ButtonUnlock/TextCoinNeed"));
        // The two purchases together took 430 of the 1000 coins. With all 21 owned, the price
        // shows "-".
        Assert.Equal("570", Text("TextStageScore"));

        // A further buy charges nothing and adds nothing.
        host.Press("GameController.BuyNewSkin");
        Assert.Equal("570", Text("TextStageScore"));
        Assert.Equal(21, ((List<string>)Settings.LoadObjectFromFile("buyedSkins")).Count);
        NoErrors();
    }
}
