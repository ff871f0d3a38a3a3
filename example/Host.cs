// The start: does the Unity player's part for the game's scripts. It loads the scene (the scripts
// on their objects, the references the editor saved, the prefabs that carry scripts), runs the
// frame loop and carries out typed commands. Tests load the scene through it. See ../shared/HOST.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityCommon;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using ZentaBex;

/// <summary>
/// Builds the game's scene in code, then drives it through the calls that a player's touches, the
/// buttons and the OS would make. Press, Click, Drag and the pause, resume and focus commands run a
/// frame after a successful call, so the next Screen shows their effect.
/// </summary>
public class Host
{
    /// <summary>
    /// These four are filled in by BuildScene: the object that holds every controller, its
    /// GameController and UIController, and the UI canvas whose children are the screens.
    /// </summary>
    public GameObject GameObject;
    public GameController Game;
    public UIController UI;
    public GameObject Canvas;

    /// <summary>Resets the stand-in, loads the scene and runs its first frame.</summary>
    public static Host Load()
    {
        StandIn.Reset();
        Host host = new Host();
        host.BuildScene();
        // One frame runs before the host is returned, so the caller's first command meets a scene
        // that has already had a frame.
        StandIn.RunFrame();
        return host;
    }

    /// <summary>
    /// Order matters here. Prefabs are registered before any controller is activated. The settings
    /// service and the camera exist before the controllers that reference them. Each object whose
    /// fields must be set stays inactive until those fields are filled in.
    /// </summary>
    void BuildScene()
    {
        RegisterPrefabs();

        GameObject settingsObject = new GameObject("GameSettingService");
        // The object stays inactive while the mixers are assigned. Under Unity's rules, Awake and
        // OnEnable wait on an inactive object, so they run only after the fields are set.
        settingsObject.SetActive(false);
        GameSettingService settings = settingsObject.AddComponent<GameSettingService>();
        settings.musicMixer = new AudioMixer();
        settings.sfxMixer = new AudioMixer();
        settingsObject.SetActive(true);

        // The MainCamera tag lets Camera.main find this camera by tag.
        GameObject cameraObject = new GameObject("MainCamera") { tag = "MainCamera" };
        cameraObject.transform.position = Constants.CameraDefaultPosition;
        Camera camera = cameraObject.AddComponent<Camera>();
        CameraController cameraController = cameraObject.AddComponent<CameraController>();

        Canvas = new GameObject("CanvasUI");
        ((RectTransform)Canvas.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        // The flags set the opening state. The home, play, stage-stats and options screens are
        // shown. The pause layer and every other screen stay hidden until the UI switches to them.
        GameObject home = Child(Canvas, "UIHomeScreen", true);
        GameObject play = Child(Canvas, "UIPlayScreen", true);
        Child(play, "UIPauseLayer", false);
        GameObject dead = Child(Canvas, "UIDeadScreen", false);
        GameObject complete = Child(Canvas, "UICompleteScreen", false);
        GameObject themes = Child(Canvas, "UIThemeScreen", false);
        GameObject skins = Child(Canvas, "UISkinScreen", false);
        GameObject welcome = Child(Canvas, "UIWelcomeRewardScreen", false);
        GameObject confetti = Child(Canvas, "ConffetiEffect", false);
        GameObject stats = Child(Canvas, "UIStageStats", true);
        GameObject options = Child(Canvas, "UIOptionsLayer", true);
        Child(Canvas, "TextStageScore", true);
        Child(Canvas, "TextFPS", true).AddComponent<FpsDisplay>();

        // These are scripts that sit on nested buttons, reached by slash paths. Each path must
        // exist, or the null from Find throws at .gameObject.
        GameObject powerUp = Child(Canvas, "UIPowerUp", true);
        foreach (string upgrade in new[] { "UpgradePower", "UpgradeResistence", "UpgradeCoin" })
        {
            powerUp.transform.Find(upgrade + "/ButtonUpgrade").gameObject.AddComponent<UpgradeButton>();
        }
        skins.transform.Find("ButtonUnlock").gameObject.AddComponent<UpgradeButton>();
        foreach (string collider in new[] { "UIPause/ButtonPause/Collider", "UIPause/ButtonPlay/Collider" })
        {
            play.transform.Find(collider).gameObject.AddComponent<GraphicCast>();
        }
        // Each of the two option sets has an On variant and an Off variant, so four colliders get
        // a GraphicCast.
        foreach (string set in new[] { "ButtonVibrationSet/ButtonVibration", "ButtonSoundSet/ButtonSound" })
        {
            home.transform.Find("UISkinAndOption/UIOptionList/" + set + "On/Collider").gameObject.AddComponent<GraphicCast>();
            home.transform.Find("UISkinAndOption/UIOptionList/" + set + "Off/Collider").gameObject.AddComponent<GraphicCast>();
        }
        home.transform.Find("UISkinAndOption/ButtonSkin").gameObject.AddComponent<ButtonAnimation>();

        PlayerArrow arrow = Child(Canvas, "UIPlayerArrow", true).AddComponent<PlayerArrow>();
        arrow.mainCamera = camera;
        arrow.transform.Find("PlayerArrow");

        // This follows the same pattern as the settings object. All controllers share one object,
        // which stays inactive while their references are filled in and is activated at the end,
        // so none of them wakes with an unset field.
        GameObject = new GameObject("GameController");
        GameObject.SetActive(false);
        GameObject.AddComponent<StartGame>();
        Game = GameObject.AddComponent<GameController>();
        UI = GameObject.AddComponent<UIController>();
        StageController stage = GameObject.AddComponent<StageController>();
        ThemeController theme = GameObject.AddComponent<ThemeController>();
        SkinController skin = GameObject.AddComponent<SkinController>();
        CharacterController character = GameObject.AddComponent<CharacterController>();
        UpdatesController updates = GameObject.AddComponent<UpdatesController>();
        UpgradeTabController tabs = GameObject.AddComponent<UpgradeTabController>();
        TranslationManager translation = GameObject.AddComponent<TranslationManager>();

        Game.gameSettingService = settings;
        Game.uiController = UI;
        Game.stageController = stage;
        Game.characterController = character;
        Game.updatesController = updates;
        Game.themeController = theme;
        Game.skinController = skin;
        Game.optionsLayer = options;
        Game.cameraController = cameraController;
        Game.upgradeTabController = tabs;
        UI.gameSettingService = settings;
        UI.UIHomeScreen = home;
        UI.UIPlayScreen = play;
        UI.UIDeadScreen = dead;
        UI.UICompleteScreen = complete;
        UI.UIThemeScreen = themes;
        UI.UISkinScreen = skins;
        UI.UIWelcomeRewardScreen = welcome;
        UI.conffetiEffect = confetti;
        UI.UIStageStats = stats;
        theme.uiThemeScreen = themes;
        skin.uiSkinScreen = skins;
        character.mainCamera = camera;
        translation.uIController = UI;
        GameObject.SetActive(true);

        GameObject ads = new GameObject("Ads");
        ads.AddComponent<UnityAdsService>().AndroidGameId = "1234567";
        UnityAdsBannerService banner = ads.AddComponent<UnityAdsBannerService>();
        banner.AndroidGameId = "1234567";
        banner.bannerPlacementId = "banner";
    }

    /// <summary>
    /// transform.Find looks only under the given parent, and a missing name throws a
    /// NullReferenceException. The active flag is set on the child itself, so a hidden screen under
    /// an active canvas stays hidden.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active)
    {
        GameObject child = parent.transform.Find(name).gameObject;
        child.SetActive(active);
        return child;
    }

    /// <summary>
    /// Registers each prefab under its Resources path: the ball with its physics components, and
    /// the three bonus stages S, M and L with four coins each.
    /// </summary>
    static void RegisterPrefabs()
    {
        GameObject ball = new GameObject("Ball");
        ball.AddComponent<PlayerController>();
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<CircleCollider2D>();
        StandIn.RegisterPrefab("Prefabs/Character/", ball);

        foreach (string size in new[] { "S", "M", "L" })
        {
            GameObject stage = new GameObject("StageBonusCircle" + size);
            // Coins stand a quarter of the stage's scale from its centre, small against the stage.
            Vector2[] places = { new Vector2(0.25f, 0), new Vector2(-0.25f, 0), new Vector2(0, 0.25f), new Vector2(0, -0.25f) };
            for (int i = 0; i < places.Length; i++)
            {
                // The holders are named CoinHolder0 to CoinHolder3, one for each entry in places.
                GameObject holder = stage.transform.Find("CoinHolder" + i).gameObject;
                holder.transform.localPosition = places[i];
                // If the coin and the stage keep a scale of 1, the coin's collider radius becomes
                // 0.5 × 0.05 = 0.025 units.
                holder.transform.localScale = new Vector3(0.05f, 0.05f, 1);
                GameObject coin = holder.transform.Find("Coin").gameObject;
                coin.tag = Constants.TagCoins;
                // The collider is a trigger, so a ball touching a coin gets OnTriggerEnter2D and
                // does not bounce.
                coin.AddComponent<CircleCollider2D>().isTrigger = true;
                coin.AddComponent<Animator>().enabled = false;
                coin.transform.Find("FakeShadow");
                // The effect prefab is loaded once for each coin, at registration time.
                coin.AddComponent<CoinCollitionController>().effectGoldNumber = Resources.Load<GameObject>("Prefabs/Effect/EffectGoldNumber");
            }
            StandIn.RegisterPrefab("Prefabs/Stage/Bonus/StageBonusCircle" + size, stage);
        }
    }

    /// <summary>
    /// Returns the first component of type T in AllObjects' walk order, inactive objects included,
    /// or null when none exists.
    /// </summary>
    public T Script<T>() where T : MonoBehaviour
    {
        foreach (GameObject go in AllObjects())
        {
            T script = go.GetComponent<T>();
            if (script != null) return script;
        }
        return null;
    }

    static IEnumerable<GameObject> AllObjects()
    {
        // Roots are pushed in reverse, so the first root is popped first. Children are also pushed
        // in reverse, so child 0 is visited next. The result is a depth-first walk in hierarchy
        // order, evaluated lazily.
        Stack<Transform> stack = new Stack<Transform>(StandIn.RootObjects().Select(r => r.transform).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    /// <summary>
    /// Slash-joined names from the root down, such as "CanvasUI/UIPlayScreen/UIPauseLayer".
    /// </summary>
    static string PathOf(Transform t) { return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name; }

    /// <summary>The active object whose path is, or ends with, the given path.</summary>
    public static GameObject Find(string path)
    {
        foreach (GameObject go in AllObjects())
        {
            string full = PathOf(go.transform);
            // The slash before the suffix keeps partial names from matching: "Pause" does not
            // match ".../UIPause". Inactive objects are skipped, and the first match in walk order
            // wins.
            if (go.activeInHierarchy && (full == path || full.EndsWith("/" + path))) return go;
        }
        return null;
    }

    /// <summary>What a player sees: each active text, then each ball and coin with its position.</summary>
    public string Screen()
    {
        StringBuilder output = new StringBuilder();
        foreach (GameObject go in AllObjects())
        {
            if (!go.activeInHierarchy) continue;
            // A TextMeshProUGUI text takes precedence over a Text on the same object. An empty
            // text adds no line.
            string text = StandIn.Existing<TextMeshProUGUI>(go)?.text ?? StandIn.Existing<Text>(go)?.text;
            if (!string.IsNullOrEmpty(text)) output.AppendLine(PathOf(go.transform) + ": " + text);
        }
        // Each tag needs a full walk, so the lines are grouped by tag in this order, then by
        // hierarchy order.
        foreach (string tag in new[] { Constants.TagPlayer, Constants.TagEnemy, Constants.TagCoins })
        {
            foreach (GameObject go in AllObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    Vector3 p = go.transform.position;
                    // Positions use two decimals and a dot whatever the machine's culture, such as
                    // "Player Ball: 1.50, -0.25".
                    output.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2:0.00}, {3:0.00}", tag, go.name, p.x, p.y));
                }
            }
        }
        return output.ToString();
    }

    /// <summary>One finger from the screen centre moves dx, dy pixels over the time, then lifts.</summary>
    public void Drag(float dx, float dy, float seconds = 0.2f)
    {
        Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        // The step count assumes 60 samples per second, with at least one. For 0.2 s, frames = 12,
        // so 13 frames run, from the centre to the centre plus (dx, dy).
        int frames = Math.Max(1, Mathf.CeilToInt(seconds * 60));
        for (int i = 0; i <= frames; i++)
        {
            StandIn.SetTouches(centre + new Vector2(dx, dy) * ((float)i / frames));
            StandIn.RunFrame();
        }
        // No touches plus one more frame lifts the finger.
        StandIn.SetTouches();
        StandIn.RunFrame();
    }

    /// <summary>A scene button's OnClick: the public method on the scene's script of that type.</summary>
    public string Press(string target, string argument = null)
    {
        // The target is "Type.Method"; a target without a dot gives an empty method name, which
        // matches no method.
        int dot = target.IndexOf('.');
        string typeName = dot < 0 ? target : target.Substring(0, dot);
        string methodName = dot < 0 ? "" : target.Substring(dot + 1);
        // The type is matched by simple name in GameController's assembly, and the first match
        // wins.
        Type type = typeof(GameController).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
        // The first component of that type in walk order is used, even on an inactive object.
        Component script = type == null ? null : AllObjects().Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
        if (script == null) return "no script " + typeName + " in the scene";
        // Only public instance methods with at most one parameter qualify. With an argument, an
        // overload whose single parameter is required sorts first. Without one, a parameterless or
        // optional-parameter overload sorts first. OrderBy is stable, so ties keep GetMethods'
        // order.
        MethodInfo method = script.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName && m.GetParameters().Length <= 1)
            .OrderBy(m => (argument == null) == (m.GetParameters().Length == 0 || m.GetParameters()[0].IsOptional) ? 0 : 1)
            .FirstOrDefault();
        if (method == null) return "no method " + methodName + " on " + typeName;
        ParameterInfo[] parameters = method.GetParameters();
        object[] args = new object[parameters.Length];
        if (parameters.Length == 1)
        {
            // The text is converted with the invariant culture, so "3" becomes an int 3. A failed
            // conversion throws FormatException or InvalidCastException, which Execute reports. An
            // argument given to a parameterless method is dropped.
            args[0] = argument != null
                ? Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture)
                : parameters[0].IsOptional ? parameters[0].DefaultValue : null;
        }
        // An exception thrown inside the method arrives wrapped in a TargetInvocationException,
        // which Execute does not catch.
        method.Invoke(script, args);
        StandIn.RunFrame();
        return null;
    }

    /// <summary>A button made by code: invokes onClick of the Button at that object, or of its index-th child.</summary>
    public string Click(string path, int index = -1)
    {
        GameObject go = Find(path);
        // An index past the last child gives null, so the result is the "no button" message with
        // the index appended.
        if (go != null && index >= 0) go = index < go.transform.childCount ? go.transform.GetChild(index).gameObject : null;
        Button button = go == null ? null : StandIn.Existing<Button>(go);
        if (button == null) return "no button at " + path + (index >= 0 ? " " + index : "");
        button.onClick.Invoke();
        StandIn.RunFrame();
        return null;
    }

    /// <summary>Carries out one typed command; returns what it prints, or null.</summary>
    public string Execute(string line)
    {
        // Words are split on spaces with empty entries removed, so a blank line returns null.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        try
        {
            switch (words[0])
            {
                // A missing word throws IndexOutOfRangeException, and an unparsable number throws
                // FormatException. The catch below turns both into "bad arguments".
                case "press": return Press(words[1], words.Length > 2 ? words[2] : null);
                case "click": return Click(words[1], words.Length > 2 ? int.Parse(words[2]) : -1);
                case "drag": Drag(Number(words[1]), Number(words[2]), words.Length > 3 ? Number(words[3]) : 0.2f); return null;
                case "wait": StandIn.RunSeconds(Number(words[1])); return null;
                case "screen": return Screen();
                case "pause": StandIn.SendPause(true); StandIn.RunFrame(); return null;
                case "resume": StandIn.SendPause(false); StandIn.RunFrame(); return null;
                // Any word other than "on" sends focus off.
                case "focus": StandIn.SendFocus(words[1] == "on"); StandIn.RunFrame(); return null;
                // Quit runs no frame. Program stops reading input after it.
                case "quit": StandIn.SendQuit(); return null;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidCastException)
        {
            return "bad arguments: " + line;
        }
        return "unknown command: " + line;
    }

    /// <summary>
    /// Parsing with the invariant culture reads "0.5" the same on any machine.
    /// </summary>
    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }
}
