// Stand-in for the Unity player loop and its services: the scene the scripts live in, message
// dispatch, coroutines, Time, Application, Debug, Resources, JsonUtility, PlayerPrefs and Screen.
// StandIn holds the host calls (run frames, lifecycle messages, touches, prefabs, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>Host calls: only example/ and the tests use these, never the game.</summary>
    public static class StandIn
    {
        /// <summary>Every Debug line written since the last reset.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions thrown by scripts and failed messages since the last reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        public static GameObject[] RootObjects() { return Scene.roots.ToArray(); }

        /// <summary>The object's component of that type, without making a blank one.</summary>
        public static T Existing<T>(GameObject go) where T : Component
        {
            return go.components.Find(c => c is T && !c.destroyed) as T;
        }

        public static void RunFrame() { Scene.RunFrame(); }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Scene.RunFrame(); }

        public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds * Scene.FrameRate - 0.001f)); }

        public static void SendPause(bool pause) { Scene.Broadcast("OnApplicationPause", pause); }

        public static void SendFocus(bool focus) { Scene.Broadcast("OnApplicationFocus", focus); }

        public static void SendQuit()
        {
            Scene.Broadcast("OnApplicationQuit", null);
            // Unity follows OnDisable with OnDestroy when the application quits; this sends no
            // OnDestroy.
            Scene.Broadcast("OnDisable", null);
        }

        public static void SetTouches(params Vector2[] positions) { Input.touchPositions = positions; }

        public static void RegisterPrefab(string path, GameObject prefab)
        {
            Scene.MakeAsset(prefab);
            Resources.prefabs[path] = prefab;
        }

        public static void Reset()
        {
            Scene.Reset();
            Time.Reset();
            Input.touchPositions = new Vector2[0];
            Resources.prefabs.Clear();
            Resources.cache.Clear();
            PlayerPrefs.values = null;
            Random.random = new System.Random(1);
            Application.targetFrameRate = -1;
            Facebook.Unity.FB.IsInitialized = false;
            Advertisements.Advertisement.initialized = false;
            Monetization.Monetization.isInitialized = false;
            Log.Clear();
            Errors.Clear();
        }
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static float fixedAccumulator;

        internal static int FrameRate { get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 60; } }

        internal static void Reset()
        {
            roots.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            fixedAccumulator = 0;
            Physics2D.contacts.Clear();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            Stack<Transform> stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        static List<Component> ComponentsBelow(GameObject go)
        {
            List<Component> list = new List<Component>();
            Collect(go.transform, list);
            return list;
        }

        static void Collect(Transform t, List<Component> list)
        {
            list.AddRange(t.gameObject.components);
            foreach (Transform child in t.children.ToArray()) Collect(child, list);
        }

        internal static void MakeAsset(GameObject go)
        {
            go.transform.Detach();
            foreach (Component c in ComponentsBelow(go))
            {
                c.gameObject.isAsset = true;
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
        }

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (Object o in map.Values)
            {
                if (o is Component c && !(c is Transform)) Remap(c, map);
            }
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Component c in ComponentsBelow(copy))
            {
                if (c is MonoBehaviour b) behaviours.Add(b);
            }
            if (copy.activeInHierarchy) Activate(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            copy.tag = source.tag;
            copy.active = source.active;
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.rotation = from.rotation;
            ((RectTransform)to).sizeDelta = ((RectTransform)from).sizeDelta;
            map[from] = to;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component clone = c.CloneFor(copy);
                if (clone is MonoBehaviour b) b.CloneBehaviour();
                copy.components.Add(clone);
                clone.Attached();
                map[c] = clone;
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                roots.Remove(childCopy);
                childCopy.transform.parentTransform = to;
                to.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>References inside the cloned hierarchy are pointed at the copies, as Unity does.</summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    Object value = f.GetValue(c) as Object;
                    if (!ReferenceEquals(value, null) && map.TryGetValue(value, out Object mapped)) f.SetValue(c, mapped);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in ComponentsBelow(go))
            {
                if (c is MonoBehaviour b && !b.awoken && b.gameObject.activeInHierarchy) Wake(b);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in ComponentsBelow(go))
            {
                if (!(c is MonoBehaviour b)) continue;
                b.coroutines.Clear();
                if (b.awoken) Invoke(b, "OnDisable", null, false);
            }
        }

        internal static void Wake(MonoBehaviour b)
        {
            b.awoken = true;
            Invoke(b, "Awake", null, false);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            foreach (Component c in ComponentsBelow(go))
            {
                c.destroyed = true;
                c.gameObject.destroyed = true;
                if (c is MonoBehaviour b) { behaviours.Remove(b); b.coroutines.Clear(); if (b.awoken) Invoke(b, "OnDestroy", null, false); }
            }
            go.transform.Detach();
        }

        internal static void RemoveComponent(Component c)
        {
            c.gameObject.components.Remove(c);
            c.destroyed = true;
            if (c is MonoBehaviour b) behaviours.Remove(b);
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy; }

        internal static void RunFrame()
        {
            // Unity's player loop also sends OnEnable and LateUpdate; this frame sends neither,
            // only Start, FixedUpdate, Update and coroutine steps before running pending destroys.
            float frame = 1f / FrameRate;
            Time.frameCount++;
            Time.realtimeSinceStartup += frame;
            Time.deltaTime = frame * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Live(b) && !b.started) { b.started = true; Invoke(b, "Start", null, false); }
            }

            fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                float step = Time.fixedDeltaTime;
                fixedAccumulator -= step;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    // In Unity, Time.deltaTime reads as fixedDeltaTime inside FixedUpdate; here it
                    // keeps the frame's scaled delta.
                    if (Live(b) && b.started) Invoke(b, "FixedUpdate", null, false);
                }
                Physics2D.Step(step);
            }

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Live(b) && b.started) Invoke(b, "Update", null, false);
            }

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
                foreach (Coroutine co in b.coroutines.ToArray())
                {
                    if (co.steppedFrame == Time.frameCount || co.resumeTime > (co.realtime ? Time.realtimeSinceStartup : Time.time) + 1e-5f) continue;
                    if (b.coroutines.Contains(co)) Step(b, co);
                }
            }

            Object[] dying = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in dying) Object.DestroyImmediate(o);
        }

        internal static void Step(MonoBehaviour b, Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Fail(b, "coroutine", e); b.coroutines.Remove(co); return; }
                if (!more) { co.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Unity makes a routine that yields a Coroutine wait until that routine ends; here
                // any yielded value other than an IEnumerator, WaitForSeconds or
                // WaitForSecondsRealtime resumes on a later frame.
                co.realtime = current is WaitForSecondsRealtime;
                co.resumeTime = current is WaitForSeconds wait ? Time.time + wait.seconds
                    : current is WaitForSecondsRealtime real ? Time.realtimeSinceStartup + real.seconds : 0;
                return;
            }
            b.coroutines.Remove(co);
        }

        internal static void Broadcast(string message, object value)
        {
            object[] args = value == null ? null : new object[] { value };
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.awoken && b.gameObject.activeInHierarchy) Invoke(b, message, args, false);
            }
        }

        internal static void SendMessage(GameObject go, string message, object[] args, bool requireReceiver)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed) received |= Invoke(b, message, args, true);
            }
            if (!received && requireReceiver) Debug.LogError("SendMessage " + message + " has no receiver!");
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message on a script, as Unity does: the parameter may be left out; a value of another type fails.</summary>
        static bool Invoke(MonoBehaviour b, string name, object[] args, bool strict)
        {
            MethodInfo method = FindMethod(b.GetType(), name);
            if (method == null) return false;
            ParameterInfo[] parameters = method.GetParameters();
            object[] callArgs = new object[parameters.Length];
            if (parameters.Length == 1)
            {
                object value = args != null && args.Length > 0 ? args[0] : null;
                if (value != null && !parameters[0].ParameterType.IsInstanceOfType(value))
                {
                    Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name + ": a " + value.GetType().Name + " is not a " + parameters[0].ParameterType.Name);
                    StandIn.Errors.Add("message " + name);
                    return strict;
                }
                callArgs[0] = value;
            }
            try
            {
                object result = method.Invoke(b, callArgs);
                if (result is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Fail(b, name, e.InnerException); }
            return true;
        }

        static void Fail(MonoBehaviour b, string where, Exception e)
        {
            string line = e.GetType().Name + " in " + b.GetType().Name + "." + where + ": " + e.Message + "\n" + e.StackTrace;
            StandIn.Errors.Add(line);
            Debug.LogError(line);
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;
        public static float realtimeSinceStartup;

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    /// <summary>
    /// Unity's SystemLanguage has many more members in another order, so the numeric values here do
    /// not match Unity's.
    /// </summary>
    public enum SystemLanguage { Arabic, Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isEditor { get { return false; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".arena-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string english = CultureInfo.CurrentUICulture.EnglishName;
                foreach (SystemLanguage language in Enum.GetValues(typeof(SystemLanguage)))
                {
                    if (english.StartsWith(language.ToString())) return language;
                }
                return SystemLanguage.Unknown;
            }
        }
    }

    public static class Debug
    {
        static void Write(string level, object message)
        {
            string line = level + message;
            StandIn.Log.Add(line);
            Console.Error.WriteLine(line);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
    }

    public class TextAsset : Object
    {
        public string text = "";
    }

    public class Sprite : Object { }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out Object cached)) return cached;
            Object asset = null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string extension in new[] { ".json", ".txt", ".bytes" })
            {
                if (asset == null && type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + extension))
                {
                    asset = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + extension) };
                }
            }
            if (asset == null && type.IsAssignableFrom(typeof(GameObject))) asset = FindPrefab(path);
            if (asset == null)
            {
                // Missing art: a blank placeholder named after the path's last part.
                string name = path.Substring(path.LastIndexOf('/') + 1);
                // Unity's Resources.Load returns null for a missing asset; this returns and caches
                // a placeholder.
                asset = type == typeof(Object) || type == typeof(GameObject) ? new GameObject(name, true) : (Object)Activator.CreateInstance(type, true);
                asset.name = name;
            }
            cache[key] = asset;
            return asset;
        }

        static GameObject FindPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
            // A prefab registered for a folder ("Prefabs/Character/") serves every path below it.
            string best = null;
            foreach (string registered in prefabs.Keys)
            {
                if (registered.EndsWith("/") && path.StartsWith(registered) && (best == null || registered.Length > best.Length)) best = registered;
            }
            return best == null ? null : prefabs[best];
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Unity's JsonUtility reads and writes only serializable fields and does not support
        /// dictionaries or top-level arrays; Newtonsoft.Json here also handles properties,
        /// dictionaries and arrays, so output can differ.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj); }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Unity keeps changes in memory and writes them to disk only on PlayerPrefs.Save or a
            // normal quit.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        static string Get(string key) { return Values.TryGetValue(key, out string value) ? value : null; }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue)
        {
            return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }

        public static void DeleteAll()
        {
            Values.Clear();
            File.WriteAllText(FilePath, "{}");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the actual screen or window size; these are fixed values.
        /// </summary>
        public static int width { get { return 1125; } }
        public static int height { get { return 2436; } }
    }

    public static class RenderSettings
    {
        public static Color fogColor;
        public static Color ambientSkyColor;
        public static Color ambientEquatorColor;
        public static Color ambientGroundColor;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// Unity's attribute keeps min and max in public fields; this one drops its arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
