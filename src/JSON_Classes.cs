/*
 * Serializable shapes for JSON game data: ball and skin catalogs, the stage list with its waves of
 * enemies, stage size types, and theme definitions with unlock and lighting settings.
 * StageController fills GameModel from Data/stages and StageTypesModel from Data/stageTypes, and
 * joins the two through each stage's size. Only ThemeLightingParameters has behavior, turning its
 * stored color strings into Unity colors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Model
[Serializable]
public class AllBallsModel
{
    public List<BallModel> balls;
}

//Model
[Serializable]
public class AllSkinsModel
{
    public List<SkinModel> skins;
}

//Model
[Serializable]
public class BallModel
{
    public string id;
    public string tex;
    public float scale;
    public float colliderRadius;
    public GeneralFromToModel speed;
    public float mass;
    public float linearDrag;
    public float angularDrag;
    public float friction;
    public float bounciness;
    public float power;
    public int reward;
    public int ai;
    public GeneralFromToModel aiSwitchTime;
    public int aiFirst;
}

//Model
[Serializable]
public class BallSpeed
{
    public float from;
    public float to;
}

//Model
[Serializable]
public class CharacterModel
{
    public float x;
    public float y;
    public string type;
}

//Model
[Serializable]
public class GameModel
{
    /// <summary>
    /// Indexed by stage number from 0; StageController also reads the entry after the stage being
    /// entered, so play needs one stage beyond it.
    /// </summary>
    public List<StageModel> stages;
}

//Model
[Serializable]
public class GeneralFromToModel
{
    public float from;
    public float to;
}

//Model
[Serializable]
public class SkinModel
{
    public string id;
    public string tex;
    public int cost;
}

//Model
[Serializable]
public class StageEnemyModel
{
    public float speed;
}

//Model
[Serializable]
public class StageModel
{
    public string id;
    /// <summary>
    /// Matched case-sensitively against StageTypeModel.type to get the scale, and passed with the
    /// theme to pick the stage and background prefabs.
    /// </summary>
    public string size;
    /// <summary>
    /// Compared case-insensitively with Constants.BONUS_STAGE_NAME to detect bonus stages.
    /// </summary>
    public string type;
    public StageEnemyModel enemy;
    public List<WavesModel> waves;
}

//Model
[Serializable]
public class StageTypesModel
{
    public List<StageTypeModel> stages;
}

//Model
[Serializable]
public class StageTypeModel
{
    public string type;
    /// <summary>
    /// Applied as both the x and y local scale of the stage object; z stays 1.
    /// </summary>
    public float size;
    public string backgroundPrefab;
}

//Model
[Serializable]
public class ThemeData
{
    public string id;
    public string textTitleId;
    public string textUnlockId;
    public ThemeUnlockParameters unlock;
    public ThemeLightingParameters lighting;
}

[Serializable]
public class ThemeModel
{
    public List<ThemeData> themes;
}

//Model
[Serializable]
public class ThemeUnlockParameters
{
    public string type;
    public int amount;
}

//Model
[Serializable]
public class ThemeLightingParameters
{
    public float intensity;
    public string fogColor;
    public string skyColor;
    public string equatorColor;
    public string groundColor;

    /// <summary>
    /// ColorUtility.TryParseHtmlString accepts forms such as #RRGGBB, #RRGGBBAA or color names; the
    /// other three getters repeat the same pattern.
    /// </summary>
    public Color GetFogColor()
    {

        Color parsedColor;
        ColorUtility.TryParseHtmlString(fogColor, out parsedColor);
        return parsedColor;
    }

    public Color GetSkyColor()
    {
        Color parsedColor;
        ColorUtility.TryParseHtmlString(skyColor, out parsedColor);
        return parsedColor;
    }

    public Color GetEquatorColor()
    {
        Color parsedColor;
        ColorUtility.TryParseHtmlString(equatorColor, out parsedColor);
        return parsedColor;
    }

    public Color GetGroundColor()
    {
        Color parsedColor;
        ColorUtility.TryParseHtmlString(groundColor, out parsedColor);
        return parsedColor;
    }
}

[Serializable]
public class WavesEnemiesModel
{
    public string id;
}

[Serializable]
public class WavesModel
{
    public List<WavesEnemiesModel> enemies;
}
