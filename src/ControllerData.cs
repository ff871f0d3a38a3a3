/*
 * Plain data holders: upgrade values with starting defaults, a stage's pair of scene objects with
 * its layout state, and a theme's name, menu button and loaded definition.
 */
using ZentaBex;
using TMPro;
using UnityEngine;

public class PlayerUpdates
{
    public float resistence = 1;
    public float force = 1;
    public float coins = 100;
}

public class StagesInScene
{
    public GameObject stageGameObject;
    public GameObject stageBackgroundGameObject;
    /// <summary>
    /// Once true, StageController.DrawStage leaves the pair where it is and lays the next stage out
    /// from its position.
    /// </summary>
    public bool isDrawed;
    public float usedAngle;
    public StagesInScene(GameObject stageGameObject, GameObject stageBackgroundGameObject, bool isDrawed)
    {
        this.stageGameObject = stageGameObject;
        this.stageBackgroundGameObject = stageBackgroundGameObject;
        this.isDrawed = isDrawed;
    }
}

public class ThemeObject
{
    public string name;
    public GameObject button;
    public ThemeData themeData;

    public ThemeObject(string name, GameObject button, ThemeData themeData)
    {
        this.name = name;
        this.button = button;
        this.themeData = themeData;
    }
}
