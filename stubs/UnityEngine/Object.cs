// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform): a plain scene of objects that the game's scripts
// look up, build and destroy. Written from the game's calls; see ../shared/STANDIN.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        public static Object Instantiate(Object original) { return Instantiate(original, null); }

        public static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject;
            // Unity clones any Object, components included; this stub throws for everything but
            // GameObjects.
            if (source == null) throw new ArgumentException("Instantiate: the stand-in clones GameObjects only");
            return Scene.Clone(source, parent);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Scene.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) Scene.DestroyGameObject(go);
            else if (obj is Component c) Scene.RemoveComponent(c);
            else obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        readonly Transform rectTransform;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            // Unity gives a new GameObject a plain Transform; here every transform is a
            // RectTransform, so casting it to RectTransform always succeeds.
            rectTransform = new RectTransform();
            rectTransform.go = this;
            components.Add(rectTransform);
            if (!asset) Scene.roots.Add(this);
        }

        public Transform transform { get { return rectTransform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !active) return false;
                Transform p = rectTransform.parentTransform;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            bool after = activeInHierarchy;
            // Unity also calls OnEnable on each enabled script that becomes active; this stub only
            // sends Awake, and only to scripts that have not woken yet.
            if (!before && after) Scene.Activate(this);
            if (before && !after) Scene.Deactivate(this);
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.go = this;
            components.Add(component);
            component.Attached();
            if (component is MonoBehaviour behaviour && !isAsset)
            {
                Scene.behaviours.Add(behaviour);
                if (activeInHierarchy) Scene.Wake(behaviour);
            }
            return component;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            // A stand-in component nobody placed is made blank, as the scene would have held it.
            if (type.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                // Unity's GetComponent returns null for a missing component instead of adding one.
                return AddComponent(type);
            }
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public void SendMessage(string methodName, object value) { Scene.SendMessage(this, methodName, new object[] { value }, true); }

        public static GameObject Find(string name)
        {
            bool exists = false;
            foreach (GameObject go in Scene.AllObjects())
            {
                if (go.name != name) continue;
                exists = true;
                if (go.activeInHierarchy) return go;
            }
            // Unity's GameObject.Find returns null when no object has that name; this makes a new
            // root object by that name instead.
            return exists ? null : new GameObject(name);
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Scene.AllObjects())
            {
                if (go.tag == tag && go.activeInHierarchy) return go;
            }
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go.transform; } }

        public override string name { get { return go.name; } set { go.name = value; } }

        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

        /// <summary>Called when the component joins an object, and when a clone of it does.</summary>
        internal virtual void Attached() { }

        internal Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.go = owner;
            copy.destroyed = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeTime;
        internal bool realtime;
        internal int steppedFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            // Like Unity, the routine runs at once up to its first yield.
            Scene.Step(this, coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() { coroutines.Clear(); }

        internal MonoBehaviour CloneBehaviour()
        {
            awoken = false;
            started = false;
            coroutines = new List<Coroutine>();
            return this;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            // Unlike Unity, parent rotation is ignored: world position uses only the parents'
            // positions and scales.
            get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 scale = parentTransform.lossyScale;
                Vector3 offset = value - parentTransform.position;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        static float Divide(float value, float scale) { return scale == 0 ? value : value / scale; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            Vector3 world = position;
            bool before = go.activeInHierarchy;
            Detach();
            parentTransform = newParent;
            if (newParent == null) Scene.roots.Add(go);
            else newParent.children.Add(this);
            if (worldPositionStays) position = world;
            bool after = go.activeInHierarchy;
            if (!before && after) Scene.Activate(go);
            if (before && !after) Scene.Deactivate(go);
        }

        internal void Detach()
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Scene.roots.Remove(go);
            parentTransform = null;
        }

        /// <summary>
        /// Finds a child by path; missing children on the path are made blank and active, as the
        /// scene would have held them.
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = current.children.Find(c => c.go.name == part && !c.destroyed);
                if (next == null)
                {
                    GameObject child = new GameObject(part, go.isAsset);
                    if (!go.isAsset) Scene.roots.Remove(child);
                    child.transform.parentTransform = current;
                    current.children.Add(child.transform);
                    next = child.transform;
                }
                current = next;
            }
            return current;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            // Unity's Rotate applies Euler angles about z, then x, then y; this multiplies x, then
            // y, then z, so rotations about more than one axis can differ.
            rotation = rotation * Quaternion.AngleAxis(xAngle, new Vector3(1, 0, 0))
                * Quaternion.AngleAxis(yAngle, new Vector3(0, 1, 0)) * Quaternion.AngleAxis(zAngle, new Vector3(0, 0, 1));
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Unity's rect is offset by the pivot, so with its default centre pivot x and y are minus
        /// half the width and height; here they are always 0.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }
}
