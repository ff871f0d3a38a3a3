/*
 * Builds and advances the chain of stages shown in the scene. It loads the stage list and size
 * types from JSON and instantiates a theme-dependent stage and background prefab for the current
 * stage and the following ones. DrawStage lays these out in a zigzag. Play goes wave by wave; when
 * a stage's waves run out, NextWave moves to the next stage, parks the oldest pair for later
 * destruction and appends a new pair at the far end. Lighting, fog and lights for the current and
 * next stage are held here for other code to read and swap. InitControllers must run before any
 * load, and DrawStage after each load.
 */
using ZentaBex;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class StageController : MonoBehaviour
{
    int currentStage;
    int currentWave;
    /// <summary>
    /// Half the world width of the first stage's renderer bounds, set in DrawStage.
    /// </summary>
    float currentStageRadius;

    GameObject stageLayer;
    GameObject currentStageGameObject;
    StageModel currentStageModel;
    GameModel gameModel;
    StageTypesModel stageTypes;

    public int CurrentStage { get => currentStage;}
    public int CurrentWave { get => currentWave; }

    /// <summary>
    /// Window of instantiated stages; index 0 is always the current stage.
    /// </summary>
    private List<StagesInScene> stagesInScene = new List<StagesInScene>();
    /// <summary>
    /// The pair just left behind, kept until DeletePreviousStage or the next LoadNextStage destroys
    /// it.
    /// </summary>
    StagesInScene deleteStage;

    private bool isAnimalBallsGame = true;

    ThemeController themeController;

    ThemeLightingParameters currentThemeGlobalLightingParameters;
    ThemeLightingParameters nextThemeGlobalLightingParameters;
    GameObject currentThemeFog;
    GameObject nextThemeFog;
    List<GameObject> currentThemeLights;
    List<GameObject> nextThemeLights;

    void Awake()
    {
        isAnimalBallsGame = Constants.IsAnimalBallsGame;

        stageLayer = GameObject.Find("Stage");

        // Resumes the saved stage; the wave always starts again at 0.
        currentStage = Settings.LoadInt(Constants.SettingsCurrentStage, 0);
        currentWave = 0;

        JsonUtils<GameModel>.LoadFromResource("Data/stages", out gameModel);
        JsonUtils<StageTypesModel>.LoadFromResource("Data/stageTypes", out stageTypes);

        // Clears any objects already placed under the Stage object in the scene.
        DeleteAllChilds(stageLayer.transform);
    }

    public void InitControllers(ThemeController themeController)
    {
        this.themeController = themeController;
    }

    public void ChangeGame(bool isAnimalBallsGame)
    {
        this.isAnimalBallsGame = isAnimalBallsGame;
    }

    public void FirstLoadStage(bool first = true)
    {
        stagesInScene.Clear();
        DeleteAllChilds(stageLayer.transform);
        // Loads up to StageMaxShowStagesInScene stages from the current one and stops at the end
        // of the list; e.g. at stage 10 with a limit of 3 and 12 stages, only stages 10 and 11 are
        // created.
        for (int i = CurrentStage; i < CurrentStage + Constants.StageMaxShowStagesInScene; i++)
        {
            if (gameModel.stages.Count < (i+1))
            {
                break;
            }
            StageModel stage = gameModel.stages[i];
            // The size string picks the stage type by exact match.
            StageTypeModel stageType = stageTypes.stages.Find(t => t.type.Equals(stage.size));

            // With the default first = true, a theme unlocked at that stage does not
            // replace the active theme here.
            string stageTheme = GetStageTheme(i, first);

            GameObject stageGameObject = (GameObject)Instantiate(Resources.Load(themeController.GetPrefabMainStage(stageTheme, stage.size)), stageLayer.transform);
            GameObject backgroundGameObject = (GameObject)Instantiate(Resources.Load(themeController.GetPrefabBackground(stageTheme, stage.size)), stageLayer.transform);
            // Scale is set on the stage only; the background keeps its prefab scale.
            stageGameObject.transform.localScale = new Vector3(stageType.size, stageType.size, 1);
            if (i == CurrentStage)
            {
                Debug.Log("[Ball Action]: Loaded Stage: " + stage.id + ". With Size: " + stage.size);
                currentStageModel = stage;
                currentStageGameObject = stageGameObject;

                currentThemeGlobalLightingParameters = themeController.GetThemeData(stageTheme).lighting;
                currentThemeFog = themeController.GetFogForTheme(stageTheme);
                currentThemeLights = themeController.GetLightForTheme(stageTheme);
                Debug.Log("[Ball Action]: Current Stage Lighting(fog): " + currentThemeGlobalLightingParameters.fogColor);
            }

            // Next-stage lighting is set only when the window reaches a second stage.
            if (i == CurrentStage + 1)
            {
                nextThemeGlobalLightingParameters = themeController.GetThemeData(stageTheme).lighting;
                nextThemeFog = themeController.GetFogForTheme(stageTheme);
                nextThemeLights = themeController.GetLightForTheme(stageTheme);
                Debug.Log("[Ball Action]: Next Stage Lighting(fog): " + nextThemeGlobalLightingParameters.fogColor);
            }
            // Each pair starts undrawn, so the next DrawStage positions it.
            stagesInScene.Add(new StagesInScene(stageGameObject, backgroundGameObject, false));
        }

        currentStageGameObject = stagesInScene[0].stageGameObject;
        currentStageModel = gameModel.stages[CurrentStage];
    }

    public void DeletePreviousStage()
    {
        if (deleteStage != null)
        {
            // Destroy is deferred to the end of the frame, so the objects remain for the rest of
            // it.
            Destroy(deleteStage.stageGameObject);
            Destroy(deleteStage.stageBackgroundGameObject);
            deleteStage = null;
        }
    }

    /// <summary>
    /// NextWave raises currentStage before calling this, so CurrentStage is the stage being
    /// entered; the list needs a stage after it, read at CurrentStage + 1.
    /// </summary>
    public void LoadNextStage()
    {
        string nextStageTheme = themeController.GetTheme();

        // Lighting, fog and lights for the entered stage come from its theme, with any unlock at
        // that stage applied.
        nextThemeGlobalLightingParameters = themeController.GetThemeData(GetStageTheme(currentStage, false)).lighting;
        nextThemeFog = themeController.GetFogForTheme(GetStageTheme(currentStage, false));
        nextThemeLights = themeController.GetLightForTheme(GetStageTheme(currentStage, false));
        Debug.Log("[Ball Action]: Next Stage Lighting(fog): " + nextThemeGlobalLightingParameters.fogColor);

        // A theme unlocked at the entered stage becomes the active theme.
        if (themeController.UnlockedThemeInNextStage(CurrentStage) != null)
        {
            nextStageTheme = themeController.UnlockedThemeInNextStage(CurrentStage);
            themeController.SetNewTheme(nextStageTheme);
        }


        // A theme unlocked at the following stage is applied to the appended stage's prefab only;
        // it is checked second, so its name replaces the one set above.
        if (themeController.UnlockedThemeInNextStage(CurrentStage+1) != null)
        {
            nextStageTheme = themeController.UnlockedThemeInNextStage(CurrentStage + 1);
        }

        // A bonus stage overrides any theme for the appended pair.
        if (gameModel.stages[CurrentStage + 1].type.ToLower().Equals(Constants.BONUS_STAGE_NAME.ToLower()))
        {
            nextStageTheme = Constants.BONUS_STAGE_NAME;
        }


        Debug.Log("[Ball Action]: Next stage type: " + nextStageTheme);

        // Destroying the earlier parked pair first means at most one left-behind pair waits at a
        // time.
        DeletePreviousStage();

        // The leaving front pair moves to deleteStage in a new wrapper around the same objects.
        deleteStage = new StagesInScene(stagesInScene[0].stageGameObject, stagesInScene[0].stageBackgroundGameObject, stagesInScene[0].isDrawed);
        stagesInScene.RemoveAt(0);

        currentStageGameObject = stagesInScene[0].stageGameObject;
        currentStageModel = gameModel.stages[CurrentStage];

        // The appended pair is built for the stage after the entered one.
        StageModel nextStage = gameModel.stages[CurrentStage + 1];

        Debug.Log("[Ball Action]: Loaded Stage: " + currentStageModel.id + ". With Size: " + nextStage.size);

        StageTypeModel nextStageType = stageTypes.stages.Find(t => t.type.Equals(nextStage.size));

        GameObject stageGameObject = (GameObject)Instantiate(Resources.Load(themeController.GetPrefabMainStage(nextStageTheme, nextStage.size)), stageLayer.transform);
        GameObject backgroundGameObject = (GameObject)Instantiate(Resources.Load(themeController.GetPrefabBackground(nextStageTheme, nextStage.size)), stageLayer.transform);
        stageGameObject.transform.localScale = new Vector3(nextStageType.size, nextStageType.size, 1);
        // The new pair starts undrawn, so DrawStage places it beyond the last one.
        stagesInScene.Add(new StagesInScene(stageGameObject, backgroundGameObject, false));
    }

    /// <summary>
    /// Priority, lowest to highest: active theme, bonus stage, theme unlocked at that stage (when
    /// firstStage is false).
    /// </summary>
    public string GetStageTheme(int stage, bool firstStage = false)
    {
        string stageTheme = themeController.GetTheme();
        if (gameModel.stages[stage].type.ToLower().Equals(Constants.BONUS_STAGE_NAME.ToLower()))
        {
            stageTheme = Constants.BONUS_STAGE_NAME;
        }
        if (firstStage)
        {
            return stageTheme;
        }
        string unlockedTheme = themeController.UnlockedThemeInNextStage(stage);
        if (unlockedTheme != null)
        {
            stageTheme = unlockedTheme;
        }
        return stageTheme;
    }

    public bool IsBonusStage()
    {
        return gameModel.stages[currentStage].type.ToLower().Equals(Constants.BONUS_STAGE_NAME.ToLower());
    }

    public ThemeLightingParameters GetStageGlobalLighting()
    {
        return currentThemeGlobalLightingParameters;
    }

    public ThemeLightingParameters GetNextStageGlobalLighting()
    {
        return nextThemeGlobalLightingParameters;
    }

    public void SetCurrentStageGlobalLighting(ThemeLightingParameters themeLighting)
    {
        currentThemeGlobalLightingParameters = themeLighting;
    }

    public GameObject GetStageFog()
    {
        return currentThemeFog;
    }

    public GameObject GetNextStageFog()
    {
        return nextThemeFog;
    }

    public void SetCurrentStageFog(GameObject themeFog)
    {
        currentThemeFog = themeFog;
    }

    public List<GameObject> GetStageLights()
    {
        return currentThemeLights;
    }

    public List<GameObject> GetNextStageLights()
    {
        return nextThemeLights;
    }

    public void SetCurrentStageLights(List<GameObject> themeLights)
    {
        currentThemeLights = themeLights;
    }

    public StageModel GetCurrentStage()
    {
        return currentStageModel;
    }

    public GameObject GetCurrentGameStage()
    {
        return currentStageGameObject;
    }

    public float GetCurrentGameStageRadius()
    {
        return currentStageRadius;
    }

    public Vector3 GetCurrentStagePosition()
    {
        return currentStageGameObject.transform.localPosition;
    }

    public WavesModel GetCurrentWave()
    {
        return currentStageModel.waves[CurrentWave];
    }

    /// <summary>
    /// True while on the last wave; e.g. with 3 waves, wave 2 gives 4 &gt; 3, true, and wave 1
    /// gives 3 &gt; 3, false. A stage with no waves also counts as finished.
    /// </summary>
    public bool IsStageFinishWave()
    {
        return (CurrentWave + 2) > currentStageModel.waves.Count;
    }

    /// <summary>
    /// With 3 waves, calls from waves 0 and 1 return false; the call from wave 2 makes it 3, resets
    /// it to 0, raises the stage and loads the next pair, returning true. The stage is saved on
    /// every call.
    /// </summary>
    public bool NextWave()
    {
        currentWave++;
        bool changeStage;
        if ((CurrentWave + 1) > currentStageModel.waves.Count)
        {
            currentWave = 0;
            currentStage++;
            // currentStage must be raised first, since LoadNextStage treats CurrentStage as the
            // entered stage.
            LoadNextStage();
            changeStage = true;
        }
        else
        {
            changeStage = false;
        }
        Settings.Save(Constants.SettingsCurrentStage, CurrentStage);
        return changeStage;
    }

    public void ResetStage()
    {
        // Only the wave restarts; the stage and the scene objects are kept.
        currentWave = 0;
    }

    public void ResetCurrent()
    {
        currentStage = 0;
        currentWave = 0;

        Settings.Save(Constants.SettingsCurrentStage, CurrentStage);

        // FirstLoadStage then rebuilds the window from stage 0 in the cleared scene.
        DeleteAllChilds(stageLayer.transform);
        FirstLoadStage();
    }

    public int GetStageWaveCount()
    {
        return currentStageModel.waves.Count;
    }

    /// <summary>
    /// Places each stage relative to the previous one. The first stage in the window goes to the
    /// origin only if not yet drawn, and starts from its stored angle. Each later stage flips the
    /// angle's sign, so a stored 0 or a negative angle yields +StageAngleBetween, and the signs
    /// alternate from there.
    /// </summary>
    public void DrawStage()
    {
        Vector3 previousStagePosition = Vector3.zero;
        Vector3 stagePosition = Vector3.zero;

        bool isFirstStage = true;

        float previousStageRadius = 0;

        float usedAngle = Constants.StageAngleBetween;

        for (int i= 0; i < stagesInScene.Count; i++)
        {
            StagesInScene sis = stagesInScene[i];
            MeshRenderer rend = sis.stageGameObject.GetComponent<MeshRenderer>();
            if (isFirstStage)
            {
                isFirstStage = false;
                stagePosition = Vector3.zero;
                usedAngle = stagesInScene[i].usedAngle;
                currentStageRadius = rend.bounds.size.x / 2;
            }
            else
            {
                if (usedAngle > 0)
                {
                    usedAngle = -Constants.StageAngleBetween;
                }
                else
                {
                    usedAngle = Constants.StageAngleBetween;
                }
                stagesInScene[i].usedAngle = usedAngle;
                // Center distance is both half widths plus the gap; e.g. widths 4 and 6 with a gap
                // of 1 give 2 + 3 + 1 = 6.
                float distance = (rend.bounds.size.x / 2) + (previousStageRadius) + Constants.StageSpaceBetween;
                stagePosition = Utils.CalculatePosition(previousStagePosition, usedAngle, distance);
            }

            // Pairs already drawn keep their place, so after LoadNextStage the front stage stays
            // where it was instead of jumping to the origin.
            if (sis.isDrawed == false)
            {
                sis.stageGameObject.transform.SetParent(stageLayer.transform);
                sis.stageBackgroundGameObject.transform.SetParent(stageLayer.transform);

                sis.stageGameObject.transform.localPosition = stagePosition;
                sis.stageBackgroundGameObject.transform.localPosition = stagePosition;
            }
            // Reading back the real position lets the next stage be laid out from where this one
            // actually is.
            stagePosition = sis.stageGameObject.transform.localPosition;
            sis.isDrawed = true;
            previousStageRadius = (rend.bounds.size.x / 2);
            previousStagePosition = stagePosition;
        }
    }

    List<GameObject> GetAllChilds(Transform transformParent)
    {
        List<GameObject> childs = new List<GameObject>();
        if (transformParent != null)
        {
            var childrenCount = transformParent.childCount;
            if (childrenCount != 0)
            {
                // Children are collected from last to first, so the list is in reverse hierarchy
                // order.
                for (int i = childrenCount - 1; i >= 0; --i)
                {
                    if (transformParent.GetChild(i) != null)
                    {
                        childs.Add(transformParent.GetChild(i).gameObject);
                    }
                }
            }
        }
        return childs;
    }

    void DeleteAllChilds(Transform transformParent)
    {
        if (transformParent != null)
        {
            var childrenCount = transformParent.childCount;
            if (childrenCount != 0)
            {
                // Walking down from the last child keeps indexes valid while DestroyImmediate
                // removes each one at once.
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
}
