/*
 * Manages the ball skins the player can own and pick. Initialize builds the catalog from one
 * default skin plus five animal skins per theme, then restores the selected skin and the owned
 * list from saved settings; it needs the ThemeController and must run before drawing or buying.
 * ReDrawSkinList rebuilds the scroll grid with owned skins first and a lock icon for each unowned
 * one, and aims an eased scroll that Update plays while the skin screen is active. BuyNewSkin
 * grants a random unowned skin, saves it, selects it and redraws with a one-time unlock effect.
 */
using ZentaBex;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkinController : MonoBehaviour
{
    public GameObject uiSkinScreen;

    /// <summary>
    /// Filled by LoadSkins; with N themes it holds 1 + 5N entries, e.g. 21 for four themes.
    /// </summary>
    List<Skin> skinList = new List<Skin>();
    /// <summary>
    /// Owned skin paths, saved to a file; their order is the button order in ReDrawSkinList.
    /// </summary>
    List<string> buyedSkinList = new List<string>();
    string currentSkin = "Player/BallPlayerMetal01";

    ThemeController themeController;

    public int buyedSkinCount = 1;
    public int totalSkinCount = 1;

    readonly float BUTTON_TOP_MARGIN = 20f;
    readonly float BUTTON_LEFT_MARGIN = 20f;

    /// <summary>
    /// Cleared by BuyNewSkin just before its redraw, so the unlock effect is attached once, to the
    /// newly bought skin's button.
    /// </summary>
    bool buyedAnimated = true;

    ScrollRect scrollRect;
    float scrollStartPosition;
    float scrollTargetPosition;
    float scrollTimeElapsed;

    /// <summary>
    /// Set by a press on the list through StopAutoMovement; cleared when a redraw starts a new
    /// scroll or the list is dragged.
    /// </summary>
    bool stopAutoScroll;

    void Awake()
    {
        scrollRect = uiSkinScreen.transform.Find("BallSkinScrollView").gameObject.GetComponent<ScrollRect>();
    }

    void Update()
    {
        if (!uiSkinScreen.activeInHierarchy)
        {
            return;
        }

        //Detectar si el jugador ha movido el scroll para deshabilitar el efecto de scroll automatico
        if (scrollRect.velocity.y != 0)
        {
            // A drag moves the easing target to where the list already is, so the automatic scroll
            // stops pulling against the player.
            scrollTargetPosition = this.scrollRect.verticalNormalizedPosition;
            stopAutoScroll = false;
        }
        // A press on the list (StopAutoMovement) stops the automatic scroll.
        if(!stopAutoScroll && scrollTimeElapsed < Constants.UIEffectSkinScrollTime && this.scrollRect.verticalNormalizedPosition != scrollTargetPosition)
        {
            // The start is re-read every frame while the fraction keeps growing, so the motion
            // eases out; if the scroll time were 0.5 s at 0.1 s frames, each step covers 20%, 40%,
            // and so on of the remaining gap, reaching the target when the elapsed time hits 0.5
            // s.
            scrollStartPosition = scrollRect.verticalNormalizedPosition;
            scrollTimeElapsed += Time.deltaTime;
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollStartPosition, scrollTargetPosition, scrollTimeElapsed / Constants.UIEffectSkinScrollTime);
        }
    }

    public void StopAutoMovement()
    {
        if (Input.GetMouseButton(0))
        {
            stopAutoScroll = true;
        }
    }

    public void Initialize(ThemeController themeController)
    {
        this.themeController = themeController;
        currentSkin = Settings.Load(Constants.SettingsCurrentSkin, "Player/BallPlayerMetal01");
        Debug.Log("-[Ball Action]: Default Skin for Player: " + currentSkin);
        // The catalog must exist before the owned list is applied, because LoadBuyedSkins marks
        // catalog entries.
        LoadSkins();
        LoadBuyedSkins();

        // A saved skin that is not in the catalog falls back to the default, and the fallback is
        // saved.
        if (!skinList.Exists(p => p.skinFile.Equals(currentSkin)))
        {
            currentSkin = "Player/BallPlayerMetal01";
            Settings.Save(Constants.SettingsCurrentSkin, "Player/BallPlayerMetal01");
        }
        totalSkinCount = skinList.Count;
    }

    void LoadSkins()
    {
        skinList.Add(new Skin("Flat01", "ballpanda", "Player/BallPlayerMetal01", true, true));

        foreach (ThemeObject theme in themeController.GetThemeList())
        {
            // Prefab paths come from the theme controller; the unlocked flag reflects whether the
            // theme was selectable at load time.
            skinList.Add(new Skin(theme.name, "ballpanda", themeController.GetPrefabCharacterNameForTheme("ballpanda", theme.name), themeController.IsThemeSelectable(theme), false));
            skinList.Add(new Skin(theme.name, "balllion", themeController.GetPrefabCharacterNameForTheme("balllion", theme.name), themeController.IsThemeSelectable(theme), false));
            skinList.Add(new Skin(theme.name, "ballhedgehog", themeController.GetPrefabCharacterNameForTheme("ballhedgehog", theme.name), themeController.IsThemeSelectable(theme), false));
            skinList.Add(new Skin(theme.name, "ballbee", themeController.GetPrefabCharacterNameForTheme("ballbee", theme.name), themeController.IsThemeSelectable(theme), false));
            skinList.Add(new Skin(theme.name, "ballelephant", themeController
                .GetPrefabCharacterNameForTheme("ballelephant", theme.name), themeController.IsThemeSelectable(theme), false));
        }
    }

    /// <summary>
    /// Overwrites the saved list with only the default skin and re-marks every catalog entry; the
    /// selected skin and the drawn list are left unchanged.
    /// </summary>
    public void ResetBuyedSkins()
    {
        buyedSkinList = new List<string>();
        buyedSkinList.Add("Player/BallPlayerMetal01");
        Settings.SaveObjectToFile(buyedSkinList, Constants.SettingsBuyedSkinsFile);
        skinList.ForEach(p => p.buyed = buyedSkinList.Contains(p.skinFile));
        buyedSkinCount = buyedSkinList.Count;
    }

    void LoadBuyedSkins()
    {
        buyedSkinList = (List<string>)Settings.LoadObjectFromFile(Constants.SettingsBuyedSkinsFile);
        // A missing file is treated as a fresh player and written out with the default skin.
        if (buyedSkinList == null)
        {
            buyedSkinList = new List<string>();
            buyedSkinList.Add("Player/BallPlayerMetal01");
            Settings.SaveObjectToFile(buyedSkinList, Constants.SettingsBuyedSkinsFile);
        }
        // Adding the default here changes only the in-memory list, not the file.
        if (!buyedSkinList.Exists(p => p.Equals("Player/BallPlayerMetal01")))
        {
            buyedSkinList.Add("Player/BallPlayerMetal01");
        }
        foreach (string buyedSkin in buyedSkinList)
        {
            // A bought id that is no longer in skinList stays saved but is skipped, as in
            // ReDrawSkinList.
            Skin skin = skinList.Find(p => p.skinFile.Equals(buyedSkin));
            if (skin != null) skin.buyed = true;
        }
        // Counts catalog entries, so saved paths missing from the catalog are not included.
        buyedSkinCount = skinList.FindAll(p => p.buyed).Count;
    }

    GameObject CreateSkinLockButton(GameObject parent, Vector2 buttonPosition)
    {
        GameObject button = (GameObject)Instantiate(Resources.Load("Prefabs/UI/IconBallSkinLock"), parent.transform);

        button.transform.SetParent(parent.transform);
        button.transform.GetComponent<RectTransform>().localPosition = new Vector3(buttonPosition.x, buttonPosition.y, 0);

        return button;
    }

    GameObject CreateSkinButton(GameObject parent, Vector2 buttonPosition, string textureFile, bool selected = false)
    {
        GameObject button = (GameObject)Instantiate(Resources.Load("Prefabs/UI/IconBallSkin"), parent.transform);

        button.transform.SetParent(parent.transform);

        // The caller passes the icon variant of the skin path, resolved under
        // Textures/UI/BallSkin.
        Sprite sprite = Resources.Load<Sprite>("Textures/UI/BallSkin/" + textureFile);
        button.GetComponent<Image>().sprite = sprite;

        if (selected)
        {
            button.transform.Find("SkinSelected").gameObject.SetActive(true);
            button.transform.Find("SkinUnselected").gameObject.SetActive(false);
        }
        else
        {
            button.transform.Find("SkinSelected").gameObject.SetActive(false);
            button.transform.Find("SkinUnselected").gameObject.SetActive(true);
        }

        button.transform.GetComponent<RectTransform>().localPosition = new Vector3(buttonPosition.x, buttonPosition.y, 0);

        return button;
    }

    public void ReDrawSkinList()
    {
        GameObject content = uiSkinScreen.transform.Find("BallSkinScrollView/Viewport/Content").gameObject;
        // One row step is the grid cell height plus the vertical spacing.
        float skinButtonDistanceY = content.GetComponent<GridLayoutGroup>().cellSize.y + content.GetComponent<GridLayoutGroup>().spacing.y;
        // Integer division counts full rows of three; e.g. 21 skins with a 200-unit step give (7 -
        // 1) * 200 = 1200.
        float contentHeight = skinButtonDistanceY * ((skinList.Count / 3) - 1);

        DeleteAllChilds(content.transform);

        Vector2 calculatedPosition = Vector2.zero;
        int skinIndex = 1;
        foreach (string buyedSkinId in buyedSkinList)
        {
            Skin skin = skinList.Find(p => p.skinFile.Equals(buyedSkinId));
            if (skin == null) continue;
            string skinName = skin.skinFile;
            bool selected = skinName.Equals(currentSkin);
            // Every slash gets an Icon prefix after it, e.g. Player/BallPlayerMetal01 becomes
            // Player/IconBallPlayerMetal01.
            GameObject skinButton = CreateSkinButton(content, calculatedPosition, skinName.Replace("/", "/Icon"), selected);

            if (skin.buyed)
            {
                // skinName is declared inside the loop, so each listener captures its own path.
                skinButton.transform.GetComponent<Button>().onClick.AddListener(delegate { GetComponent<GameController>().ChangeSkin(skinName); });
            }

            if (selected)
            {
                float newScrollPosition;
                // When the selected button's 1-based position plus 3 reaches the catalog size
                // (e.g. button 18 of 21), the target is 0, the bottom of the view; otherwise the
                // row offset is mapped from the top, e.g. y 400 in a 1200 content gives 1 -
                // 400/1200 ≈ 0.67.
                if ((skinIndex + 3) >= skinList.Count)
                {
                    newScrollPosition = 0;
                }
                else
                {
                    newScrollPosition = 1 - (calculatedPosition.y / contentHeight);
                }

                scrollTargetPosition = newScrollPosition;

                // Restarting the elapsed time and clearing the stop flag lets Update play the
                // eased scroll toward the new target.
                scrollStartPosition = scrollRect.verticalNormalizedPosition;
                scrollTimeElapsed = 0;
                stopAutoScroll = false;

                if (!buyedAnimated)
                {
                    GameObject effect = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/EffectUnlockBallSkin"), skinButton.transform);
                    effect.transform.SetParent(skinButton.transform);
                    buyedAnimated = true;
                }
            }


            GridLayoutGroup gridLayout = content.GetComponent<GridLayoutGroup>();

            // x advances for every button while y advances by one row step after every third, e.g.
            // buttons 1 to 3 share y 0 and button 4 starts the next row.
            calculatedPosition.x += gridLayout.cellSize.x + gridLayout.spacing.x;

            if (skinIndex % 3 == 0)
            {
                calculatedPosition.y += skinButtonDistanceY;
            }

            skinIndex++;
        }

        // Each unowned catalog entry gets a lock icon after the owned buttons; lock positions only
        // advance along x.
        foreach (Skin locked in skinList)
        {
            if (locked.buyed == false)
            {
                GameObject lockButton = CreateSkinLockButton(content, calculatedPosition);
                calculatedPosition.x += lockButton.transform.GetComponent<RectTransform>().sizeDelta.x + BUTTON_LEFT_MARGIN;
            }
        }
    }

    /// <summary>
    /// Paths not in the catalog leave the selection unchanged, yet the list is still redrawn when
    /// redraw is true.
    /// </summary>
    public void SetSkin(string newSkin, bool redraw = true)
    {
        if (skinList.Exists(p => p.skinFile.Equals(newSkin)))
        {
            currentSkin = newSkin;
            Settings.Save(Constants.SettingsCurrentSkin, newSkin);
        }
        if (redraw) ReDrawSkinList();
    }

    public string GetCurrentSkin()
    {
        return currentSkin;
    }

    public string GetCurrentSkinFile()
    {
        return currentSkin;
    }

    public string BuyNewSkin()
    {
        buyedSkinCount++;
        string newSkin = "";
        List<ThemeObject> unblockThemeObjectList = themeController.GetThemeList(true);
        List<ThemeObject> blockThemeObjectList = themeController.GetThemeList(false, true);
        List<string> unblockSkins = new List<string>();
        // Each theme in the first list contributes at most one random unowned skin, and
        // GetUnBuyedSkinForTheme returns null for unselectable themes, so the pick below is
        // uniform over themes that still have skins, not over skins.
        foreach (ThemeObject themeObject in unblockThemeObjectList)
        {
            string skin = GetUnBuyedSkinForTheme(themeObject.name, false);
            if (skin != null)
                unblockSkins.Add(skin);
        }

        if (unblockSkins.Count > 0)
            newSkin = unblockSkins[Utils.GetRandom(0, unblockSkins.Count)];

        // Only when no selectable theme has an unowned skin is the first theme in the second list
        // that has one used, ignoring selectability.
        if (newSkin == "")
        {
            foreach (ThemeObject themeObject in blockThemeObjectList)
            {
                string skin = GetUnBuyedSkinForTheme(themeObject.name, true);
                if (skin != null)
                {
                    newSkin = skin;
                    break;
                }
            }
        }

        buyedSkinList.Add(newSkin);
        skinList.Find(p => p.skinFile.Equals(newSkin)).buyed = true;
        // The file is saved and the skin selected without a redraw, so the single ReDrawSkinList
        // below sees buyedAnimated cleared.
        Settings.SaveObjectToFile(buyedSkinList, Constants.SettingsBuyedSkinsFile);
        SetSkin(newSkin, false);

        buyedAnimated = false;
        ReDrawSkinList();

        return newSkin;
    }

    /// <summary>
    /// Theme names match case-insensitively; any exception in the lookup is reported as null, the
    /// same as having nothing left.
    /// </summary>
    string GetUnBuyedSkinForTheme(string theme, bool forceUnselectableTheme)
    {
        try
        {
            if (forceUnselectableTheme == false && themeController.IsThemeSelectable(theme) == false) return null;
            List<Skin> skinList = this.skinList.FindAll(p => p.themeName.ToLower().Equals(theme.ToLower()));
            skinList = skinList.FindAll(p => p.buyed == false);
            if (skinList.Count == 0)
            {
                return null;
            }

            return skinList[Utils.GetRandom(0, skinList.Count)].skinFile;
        }
        catch
        {
            return null;
        }
    }

    void DeleteAllChilds(Transform transformParent)
    {
        if (transformParent != null)
        {
            var childrenCount = transformParent.childCount;
            if (childrenCount != 0)
            {
                // Walking from the last child down keeps indexes valid while DestroyImmediate
                // removes each child at once.
                for (int i = childrenCount - 1; i >= 0; --i)
                {
                    if (transformParent.GetChild(i) != null)
                    {
                        DestroyImmediate(transformParent.GetChild(i).gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One catalog entry; skinFile is the path used as the id in saved settings, the owned list and
    /// the button listeners.
    /// </summary>
    [Serializable]
    class Skin
    {
        public string themeName;
        public string name;
        public string skinFile;
        public bool unlocked;
        public bool buyed;

        public Skin(string themeName, string name, string skinFile, bool unlocked, bool buyed)
        {
            this.themeName = themeName;
            this.name = name;
            this.skinFile = skinFile;
            this.unlocked = unlocked;
            this.buyed = buyed;
        }
    }
}
