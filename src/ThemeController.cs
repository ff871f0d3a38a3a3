/*
 * Keeps the list of stage themes loaded from the Data/themes resource, the selected theme saved in
 * Settings, and the theme picker screen. Awake loads the list and shows the saved theme's fog and
 * lights. ReDrawThemeList rebuilds the picker's buttons, with unlocked ones calling
 * GameController.ChangeTheme, and sets a scroll target that Update eases toward. Whether a theme
 * is unlocked comes from its unlock type and the StageController's current stage. Other helpers
 * build Resources prefab paths and pick per-theme ball skins, fog and lights from named scene
 * children.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using TMPro;
using ZentaBex;
 
public class ThemeController : MonoBehaviour {
    // Editor reference
    public GameObject uiThemeScreen;
    // Internal variables
    
    private string currentTheme;    // Current theme in use
    /// <summary>
    /// Supplies CurrentStage for the unlock progress shown on locked buttons; when it is absent,
    /// that progress reads 0.
    /// </summary>
    private StageController stageController;    // Stage controller for reference
    private readonly float BUTTON_LEFT_MARGIN = 20;
    private ScrollRect scrollRect;
    /// <summary>
    /// The three scroll fields are shared by ReDrawThemeList, which sets the target and resets the
    /// timer, and Update, which eases the list toward that target.
    /// </summary>
    private float scrollStartPosition;
    private float scrollTargetPosition;
    private float scrollTimeElapsed;
    /// <summary>
    /// Holds every theme from the JSON, including the Bonus theme; GetThemeList hides Bonus from
    /// callers.
    /// </summary>
    private List<ThemeObject> themeList = new List<ThemeObject>();
    private TranslationService translationService = TranslationService.Instance;
    /// <summary>
    /// These strings are compared against unlock.type from the theme data; any other type is never
    /// unlocked by progress and shows no unlock text.
    /// </summary>
    private readonly string THEME_TYPE_INSTALL = "install";
    private readonly string THEME_TYPE_STAGE_CLEAR = "stageClear";
    private readonly string THEME_TYPE_LOGIN_BONUS = "loginBonus";
    
    /// <summary>
    /// Unlocks every theme in IsThemeSelectable, regardless of stage.
    /// </summary>
    public bool debugForceAllThemes = false;
    
    /// <summary>
    /// Set by StopAutoMovement and cleared by a drag or a redraw; while true, Update leaves the
    /// scroll position alone.
    /// </summary>
    private bool stopAutoScroll = false;

    public static string THEME_FLAT01 = "Flat01";
    public static string THEME_GRASS = "Grass";
    public static string THEME_BONUS = "Bonus";


    void Awake() {
        stageController = GetComponent<StageController>();

        // Falls back to the default theme id when nothing has been saved yet.
        currentTheme = Settings.LoadString(Constants.SettingsCurrentTheme, Constants.ThemeDefaultId);
        Debug.Log("-[Ball Action]: Current Theme: " + currentTheme);

        ThemeModel themes;
        JsonUtils<ThemeModel>.LoadFromResource("Data/themes", out themes);
        // Fog and lights below iterate themeList, so the list must be filled before ShowThemeFog
        // and ShowThemeLight run.
        foreach (var theme in themes.themes) {
            themeList.Add(new ThemeObject(theme.id, null, theme));
        }
        
        ShowThemeFog(currentTheme);
        ShowThemeLight(currentTheme);

        // Update reads scrollRect, so it has to be found here in Awake.
        scrollRect = uiThemeScreen.transform.Find("StageSkinScrollView").gameObject.GetComponent<ScrollRect>();
    }



    void Update() {
        // Only animate if screen is visible
        if (!uiThemeScreen.activeInHierarchy) return;

        // Auto generate scroll animation to row
        if (scrollRect.velocity.y != 0) {
            // While the user drags or the list coasts, the target follows the current position, so
            // the easing step below has nothing to do.
            scrollTargetPosition = scrollRect.verticalNormalizedPosition;
            stopAutoScroll = false;
        }

        // Eases from the current position toward the target over UIEffectSkinScrollTime seconds;
        // the start point moves every frame, so the motion slows as it approaches. A press on the
        // list (StopAutoMovement) stops it.
        if (!stopAutoScroll && scrollTimeElapsed < Constants.UIEffectSkinScrollTime && scrollRect.verticalNormalizedPosition != scrollTargetPosition) {
            scrollStartPosition = scrollRect.verticalNormalizedPosition;
            scrollTimeElapsed += Time.deltaTime;
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollStartPosition, scrollTargetPosition, scrollTimeElapsed / Constants.UIEffectSkinScrollTime);
        }
    }

    public void StopAutoMovement() {
        // Only takes effect when the primary button or touch is held at the moment of the call.
        if(Input.GetMouseButton(0))
            stopAutoScroll = true;
    }

    public string GetPrefabMainStage(string themeName, string stageSize) {
        // bonus theme has the stage SIZE appended to the prefab name
        ThemeData themeData = GetThemeData(themeName);
        // Example: "Grass" gives "Prefabs/Stage/Grass/StageGrassCircle"; the bonus theme with size
        // "s" gets "...Circle" plus "S". The name must exist in themeList, since GetThemeData
        // dereferences the lookup result.
        if (themeData.id == Constants.BONUS_STAGE_NAME) {
            return "Prefabs/Stage/" + themeName + "/Stage" + themeName + "Circle" + stageSize.ToUpper();
        } else {
            return "Prefabs/Stage/" + themeName + "/Stage" + themeName + "Circle";
        }
    }

    /// <summary>
    /// Always appends the upper-cased size, e.g. "Grass" with "m" gives
    /// "Prefabs/Stage/Grass/StageGrassCircleGroupM".
    /// </summary>
    public string GetPrefabBackground(string themeName, string stageSize) {
        ThemeData themeData = GetThemeData(themeName);
        // default theme
        return "Prefabs/Stage/" + themeName + "/Stage" + themeName + "CircleGroup" + stageSize.ToUpper();
    }

    // Sets the new theme, updating the variable and stores it in the settings
    public void SetNewTheme(string newTheme) {
        // Names not in themeList are ignored, leaving the stored theme unchanged.
        if (ValidTheme(newTheme)) {
            Debug.Log("-[Ball Action]: Current Theme: " + newTheme);
            currentTheme = newTheme;
            Settings.Save(Constants.SettingsCurrentTheme, newTheme);

            // The redraw moves the selection mark to the new theme and starts scrolling toward it.
            ReDrawThemeList(); 
        }
    }


    public bool ValidTheme(string newTheme) {
        return themeList.Exists(p => p.name == newTheme);
    }

    public string GetTheme() {
        return currentTheme;
    }

    /// <summary>
    /// Filters the Bonus-free list by IsThemeSelectable. Passing (true, false) gives unlocked
    /// themes, (false, true) gives locked ones, and (true, true) gives all of them.
    /// </summary>
    public List<ThemeObject>  GetThemeList(bool addSelectables, bool addUnselectables = false) {
        List<ThemeObject> list = GetThemeList();
        
        List<ThemeObject> filteredList = new List<ThemeObject>();

        foreach(ThemeObject themeObject in list) {
            if (IsThemeSelectable(themeObject)){
                if(addSelectables) {
                    filteredList.Add(themeObject);
                }
            } else {
                if(addUnselectables) {   
                    filteredList.Add(themeObject);
                }
            }
        }
    
        return filteredList;
    }

    public List<ThemeObject>  GetThemeList() {
        return themeList.FindAll(p => p.name != THEME_BONUS);
    }

    public ThemeData GetThemeData(string themeName) {
        // A name that is not in the list makes Find return null, and reading themeData then
        // throws.
        return themeList.Find(p => p.name == themeName).themeData;
    }


    // UI Related code

    private GameObject CreateSkinLockButton(GameObject parent, Vector2 buttonPosition, string message, float completePercent = 100) {

        GameObject newButton = Instantiate(Resources.Load("Prefabs/UI/StageSkinLock"),parent.transform) as GameObject;
        
        newButton.transform.SetParent(parent.transform);


        newButton.transform.GetComponent<RectTransform>().localPosition = new Vector3(buttonPosition.x, buttonPosition.y, 0);
        newButton.transform.Find("TextUnlockInfo").GetComponent<TextMeshProUGUI>().text = message;

        // Maps 0–100 to the 0–1 fill range, e.g. 40 gives a fill of 0.4 and the text "40%".
        newButton.transform.Find("ProgressBar/ProgressBarBase/ProgressBar").GetComponent<Image>().fillAmount = completePercent / 100;

        newButton.transform.Find("ProgressBar/TextPercentage").GetComponent<TextMeshProUGUI>().text = completePercent.ToString() + "%";


        return newButton;
    }

    private GameObject CreateSkinButton(GameObject parent, Vector2 buttonPosition, string title, string message, string textureFile, bool selected = false, float completePercent = 100) {

        GameObject newButton = Instantiate(Resources.Load("Prefabs/UI/StageSkin"),parent.transform) as GameObject;
        
        newButton.transform.SetParent(parent.transform);

        newButton.transform.GetComponent<RectTransform>().localPosition = new Vector3(buttonPosition.x, buttonPosition.y, 0);

        newButton.transform.Find("PanelTitle/TextTitle").GetComponent<TextMeshProUGUI>().text = title;

        newButton.transform.Find("TextUnlockInfo").GetComponent<TextMeshProUGUI>().text = message;

        // Example: the texture file "IconStageGrass" loads "Textures/UI/StageSkin/IconStageGrass".
        Sprite sprite = Resources.Load<Sprite>("Textures/UI/StageSkin/" + textureFile);
        newButton.transform.Find("IconStageSkin").GetComponent<Image>().sprite = sprite;

        newButton.transform.Find("ProgressBar/ProgressBarBase/ProgressBar").GetComponent<Image>().fillAmount = completePercent / 100;

        newButton.transform.Find("ProgressBar/TextPercentage").GetComponent<TextMeshProUGUI>().text = completePercent.ToString() + "%";

        if (selected) {
            newButton.transform.Find("SkinSelected").gameObject.SetActive(true);
        } else {
            newButton.transform.Find("SkinSelected").gameObject.SetActive(false);
        }

        // Unlocked buttons always hide the unselected marker; only SkinSelected changes with the
        // selection.
        newButton.transform.Find("SkinUnselected").gameObject.SetActive(false);


        return newButton;
    }

    private string GetThemeUnlockText(ThemeObject theme) {
        if (theme.themeData.unlock.type == THEME_TYPE_INSTALL) {
            // localize data
            return translationService.GetText(theme.themeData.textUnlockId);
        
        } else if (theme.themeData.unlock.type == THEME_TYPE_STAGE_CLEAR) {
            // localize data
            return translationService.GetText(theme.themeData.textUnlockId, theme.themeData.unlock.amount);
        } else {
            return "";
        }
    }

    private float GetThemeRemainToUnlock(ThemeObject theme) {
        if (theme.themeData.unlock.type == THEME_TYPE_INSTALL) {
            return 100;
        } 

        // Install themes count as 100 even without a StageController; other types need it.
        if (stageController == null) return 0;

        if (theme.themeData.unlock.type == THEME_TYPE_STAGE_CLEAR) {
            // Example: current stage 5 with amount 9 gives 5*100/10 = 50.
            return stageController.CurrentStage*100/(theme.themeData.unlock.amount + 1);
        } else {
            return 0;
        }
    }

    public void ReDrawThemeList() {


        // Children of this content object are rebuilt from scratch on every call.
        GameObject content = uiThemeScreen.transform.Find("StageSkinScrollView/Viewport/Content").gameObject;

        List<ThemeObject> decoratedList = GetThemeList();
        
        

        Vector2 nextPosition = Vector2.zero;

        float rowHeight = content.GetComponent<GridLayoutGroup>().cellSize.y + content.GetComponent<GridLayoutGroup>().spacing.y;
        // The scroll math treats each theme as one row, so the full normalized scroll range spans
        // count−1 row heights.
        float rangeScroll = rowHeight * (decoratedList.Count - 1);

        // Removed immediately, so the old buttons are gone before the new ones are added under the
        // same parent.
        DeleteAllChilds(content.transform);

        int item = 1;
        foreach (ThemeObject theme in decoratedList) {
            string name = theme.name;

            // skip bonus
            if (name == THEME_BONUS) continue;

            bool selected = (name == currentTheme);


            if (IsThemeSelectable(name)) {
                

                GameObject buttonTheme = CreateSkinButton(content, nextPosition, translationService.GetText(theme.themeData.textTitleId), GetThemeUnlockText(theme), "IconStage" + theme.name, selected);

                Button button = buttonTheme.transform.GetComponent<Button>();
                // The lambda captures the per-iteration local "name", so each button switches to
                // its own theme.
                button.onClick.AddListener (() => {
                    this.transform.GetComponent<GameController>().ChangeTheme(name);
                });

            } else {
                // Locked themes get a button without a click handler, showing unlock text and
                // progress.
                CreateSkinLockButton(content, nextPosition, GetThemeUnlockText(theme), GetThemeRemainToUnlock(theme));
            }

            // move scroll
            if (selected) {
                // Example: with 5 themes and a row height of 200, the range is 800; the third
                // theme sits at y = 400, giving a target of 1 − 0.5 = 0.5. The last theme always
                // targets 0, the bottom.
                if (item >= decoratedList.Count) {
                    scrollTargetPosition = 0;
                } else {
                    scrollTargetPosition = 1 - (nextPosition.y / rangeScroll);
                }
                scrollStartPosition = scrollRect.verticalNormalizedPosition;
                // Restarting the timer lets Update ease toward the new target for another
                // UIEffectSkinScrollTime.
                scrollTimeElapsed = 0;
                stopAutoScroll = false;
            }


            GridLayoutGroup gridInfo = content.GetComponent<GridLayoutGroup>();
            nextPosition.x += gridInfo.cellSize.x + gridInfo.spacing.x;
            nextPosition.y += rowHeight;
            item++;
        }
    }

    public string UnlockedThemeInNextStage(int nextStage) {
        foreach (ThemeObject theme in themeList) {
            if (theme != null) {
                if (theme.name != THEME_BONUS) {
                    if (theme.themeData != null) {
                        // Requires an exact match, so this returns the first stage-clear theme
                        // unlocked at exactly nextStage, or null when none is.
                        if (theme.themeData.unlock.type == THEME_TYPE_STAGE_CLEAR && nextStage == theme.themeData.unlock.amount) {
                            return theme.name;
                        }
                    }
                }
            }
        }
        return null;
    }

    public string GetPrefabCharacterNameForTheme(string textureName) {
        return GetPrefabCharacterNameForTheme(textureName, GetTheme());
    }

    /// <summary>
    /// Theme and texture names are compared case-insensitively, while the returned path keeps the
    /// caller's theme casing. Example: ("BallLion", "Sport") gives "Sport/BallBasket".
    /// </summary>
    public string GetPrefabCharacterNameForTheme(string textureName, string theme) {
        // theme and character mapping for cool looking skin
        if (theme.ToLower() == "flat01") {
            switch(textureName.ToLower()) {
                case "ballpanda": return theme + "/BallMetal01";

                case "balllion": return theme + "/BallPattern01";

                case "ballhedgehog": return theme + "/BallPattern02";

                case "ballbee": return theme + "/BallPattern03";

                case "ballelephant": return theme + "/BallPatternWood01";

                // Unknown textures fall back to the theme's first skin.
                default: return theme + "/BallMetal01";
            }
        } else if (theme.ToLower() == "flat02") {
            switch(textureName.ToLower()) {
                case "ballpanda": return theme + "/BallPattern04";

                case "balllion": return theme + "/BallMetal02";

                case "ballhedgehog": return theme + "/BallPattern05";

                case "ballbee": return theme + "/BallPattern06";

                case "ballelephant": return theme + "/BallPatternWood02";

                default: return theme + "/BallPattern04";
            }
        } else if (theme.ToLower() == "flat03") {
            switch(textureName.ToLower()) {
                case "ballpanda": return theme + "/BallPattern07";

                case "balllion": return theme + "/BallRock01";

                case "ballhedgehog": return theme + "/BallLava01";

                case "ballbee": return theme + "/BallPattern08";

                case "ballelephant": return theme + "/BallLava02";

                default: return theme + "/BallPattern07";
            }
        } else if (theme.ToLower() == "sport") {
            switch(textureName.ToLower()) {
                case "ballpanda": return theme + "/BallSoccer";

                case "balllion": return theme + "/BallBasket";

                case "ballhedgehog": return theme + "/BallVolley";

                case "ballbee": return theme + "/BallTenis";

                case "ballelephant": return theme + "/BallBowling";

                default: return theme + "/BallSoccer";
            }
        }
        // Themes without a mapping use the texture name unchanged under the theme folder.
        return theme + "/" + textureName;
    }



    public GameObject GetFogForTheme(string themeName) {
        GameObject fogContainer = GameObject.Find("Fog");
        foreach (ThemeObject theme in themeList) {
            if (theme.name == themeName) {
                // Expects a "FakeFog" child named after the theme under the scene object "Fog".
                return fogContainer.transform.Find("FakeFog" + theme.name).gameObject;
            }
        }
        return null;
    }

    public void ShowThemeFog(string themeName) {
        GameObject fogContainer = GameObject.Find("Fog");
        foreach (ThemeObject theme in themeList) {
            // Every listed theme, Bonus included, needs a FakeFog child; exactly the one matching
            // themeName ends up active.
            fogContainer.transform.Find("FakeFog" + theme.name).gameObject.SetActive((theme.name == themeName));
        }
    }

    public List<GameObject> GetLightForTheme(string themeName) {
        List<GameObject> objectList = new List<GameObject>();
        GameObject lightContainer = GameObject.Find("Lighting");
        foreach (ThemeObject theme in themeList) {
            // The theme named like BONUS_STAGE_NAME uses two lights, a main one and a "Background"
            // one; other themes use one light each.
            if (theme.name == themeName && theme.name.ToLower() == Constants.BONUS_STAGE_NAME.ToLower()) {
                objectList.Add(lightContainer.transform.Find("DLight" + Constants.BONUS_STAGE_NAME).gameObject);
                objectList.Add(lightContainer.transform.Find("DLight" + Constants.BONUS_STAGE_NAME + "Background").gameObject);
            } else if (theme.name == themeName) {
                objectList.Add(lightContainer.transform.Find("DLight" + theme.name).gameObject);
            }
        }
        return objectList;
    }

    public void ShowThemeLight(string themeName) {
        GameObject lightContainer = GameObject.Find("Lighting");
        // Both bonus lights are switched off first, so they stay off unless the loop selects that
        // theme.
        lightContainer.transform.Find("DLight" + Constants.BONUS_STAGE_NAME).gameObject.SetActive(false);
        lightContainer.transform.Find("DLight" + Constants.BONUS_STAGE_NAME + "Background").gameObject.SetActive(false);
        foreach (ThemeObject theme in themeList) {
            if (theme.name == themeName && theme.name.ToLower() == Constants.BONUS_STAGE_NAME.ToLower()) {
                lightContainer.transform.Find("DLight" + Constants.BONUS_STAGE_NAME).gameObject.SetActive(true);
                lightContainer.transform.Find("DLight" + Constants.BONUS_STAGE_NAME + "Background").gameObject.SetActive(true);
                // Both bonus lights take the same intensity from the theme data.
                lightContainer.transform.Find("DLight" + Constants.BONUS_STAGE_NAME).GetComponent<Light>().intensity = theme.themeData.lighting.intensity;
                lightContainer.transform.Find("DLight" + Constants.BONUS_STAGE_NAME + "Background").GetComponent<Light>().intensity = theme.themeData.lighting.intensity;
            } else if (theme.name == themeName) {
                lightContainer.transform.Find("DLight" + theme.name).gameObject.SetActive(true);
                lightContainer.transform.Find("DLight" + theme.name).GetComponent<Light>().intensity = theme.themeData.lighting.intensity;
            } else {
                // Every other listed theme, selected or not, looks up "DLight" plus its own name,
                // so each one needs such a child.
                lightContainer.transform.Find("DLight" + theme.name).gameObject.SetActive(false);
            }
        }
    }



    public bool IsThemeSelectable(string themeName) {
        return IsThemeSelectable(themeList.Find(p => p.name == themeName));
    }

    public bool IsThemeSelectable(ThemeObject themeObject) {
        // Checks run in order: null fails, Bonus passes, missing data fails, install passes, then
        // the debug flags, then stage progress.
        if (themeObject == null) return false;
        if (themeObject.name == THEME_BONUS) {
            return true;
        }
        if (themeObject.themeData == null) return false;
        
        if (themeObject.themeData.unlock.type == THEME_TYPE_INSTALL) {
            return true;
        }
        if (
            (DebugSettings.DebugMode && DebugSettings.ThemeSkinShowAll) ||  // show all themes in debug mode
            debugForceAllThemes                                             // force show all themes (from ui button)
        ) {
            return true;
        }
        // Example: with an amount of 10, the theme unlocks once CurrentStage reaches 10.
        return (
            themeObject.themeData.unlock.type == THEME_TYPE_STAGE_CLEAR &&
            GetComponent<StageController>().CurrentStage >= themeObject.themeData.unlock.amount
        );

    }

    private void DeleteAllChilds(Transform transformParent)
    {
        if(transformParent != null)
        {
            int childCount = transformParent.childCount;
            if(childCount > 0)
            {
                // Iterates backward because DestroyImmediate removes each child at once, which
                // would shift the later indexes.
                for(int i = childCount -1; i >= 0; i--)
                {
                    if((transformParent.GetChild(i) != null))
                    {
                        DestroyImmediate(transformParent.GetChild(i).gameObject);
                    }
                }
            }
        }
    }
}
