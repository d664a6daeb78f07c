// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour,
// Transform, RectTransform, ScriptableObject) and its frame loop (Engine), so that the reader's
// scripts run outside Unity. It holds no logic of the reader itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public virtual string name { get; set; }
        internal bool destroyed;

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && Dead(this);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o) => Engine.destroyQueue.Add((GameObject)o);

        public static void DontDestroyOnLoad(Object o) {
            var go = o as GameObject ?? ((Component)o).gameObject;
            Engine.roots.Remove(go);
            if (!Engine.kept.Contains(go)) Engine.kept.Add(go);
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)(Object)((GameObject)(Object)original).builder();
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object {
            return Engine.AllActive().SelectMany(go => go.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal Func<GameObject> builder;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "GameObject", params Type[] types) {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(this);
            foreach (var t in types) AddComponent(t);
        }

        public bool activeInHierarchy => !destroyed && builder == null && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (activeSelf == value) return;
            var before = Engine.ActiveIn(this);
            activeSelf = value;
            Engine.ActivationChanged(before, this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Enable(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() {
            return Engine.Walk(this).Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>() {
            for (var t = transform; t != null; t = t.parent) {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        internal bool awoken, started;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component {
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) {
            var co = new Coroutine { owner = this, routine = routine, frame = Engine.frame };
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName) {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine co) {
            if (co != null) co.done = true;
        }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public class Transform : Component, IEnumerable {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public Transform root => parent == null ? this : parent.root;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public virtual Vector3 position { get; set; }

        public void Translate(Vector3 d) {
            position = position + d;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            var before = Engine.ActiveIn(gameObject);
            if (parent != null) parent.children.Remove(this);
            else {
                Engine.roots.Remove(gameObject);
                Engine.kept.Remove(gameObject);
            }
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.roots.Add(gameObject);
            Engine.ActivationChanged(before, gameObject);
        }

        public void SetSiblingIndex(int i) {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(i, parent.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    /// <summary>
    /// Anchors, pivot, anchoredPosition and sizeDelta are stored; the rest follows from them and
    /// the parent's rect, the screen for a root.
    /// </summary>
    public class RectTransform : Transform {
        public Vector2 anchorMin = new Vector2(0.5F, 0.5F);
        public Vector2 anchorMax = new Vector2(0.5F, 0.5F);
        public Vector2 pivot = new Vector2(0.5F, 0.5F);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);

        Rect ParentScreenRect => parent is RectTransform p ? p.ScreenRect : new Rect(0, 0, Screen.width, Screen.height);

        Vector2 Size(Rect p) => new Vector2(p.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, p.height * (anchorMax.y - anchorMin.y) + sizeDelta.y);

        public Rect rect {
            get {
                var s = Size(ParentScreenRect);
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }

        /// <summary>This rect on the screen, origin bottom-left.</summary>
        public Rect ScreenRect {
            get {
                var s = Size(ParentScreenRect);
                Vector2 p = position;
                return new Rect(p.x - pivot.x * s.x, p.y - pivot.y * s.y, s.x, s.y);
            }
        }

        public override Vector3 position {
            get {
                var p = ParentScreenRect;
                float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x;
                float ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
                return new Vector2(p.x + ax * p.width + anchoredPosition.x, p.y + ay * p.height + anchoredPosition.y);
            }
            set {
                Vector2 d = (Vector2)value - (Vector2)position;
                anchoredPosition += d;
            }
        }

        public Vector2 offsetMin {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }
    }

    /// <summary>
    /// The frame loop and the hierarchy: the loaded scene's roots and the DontDestroyOnLoad roots.
    /// The host registers its scene builders, declares prefabs and runs frames.
    /// </summary>
    public static class Engine {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> kept = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Component> pendingStart = new List<Component>();
        static int sceneToLoad = -1;
        internal static int frame;

        /// <summary>Builders of the scenes by build index.</summary>
        public static readonly List<Action> Scenes = new List<Action>();
        public static bool Quitting { get; private set; }

        public static void Reset() {
            roots.Clear();
            kept.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            pendingStart.Clear();
            Scenes.Clear();
            sceneToLoad = -1;
            Quitting = false;
        }

        /// <summary>A prefab: never in the scene, Instantiate builds a fresh copy with build.</summary>
        public static GameObject Prefab(string name, Func<GameObject> build) {
            var go = new GameObject(name);
            roots.Remove(go);
            go.builder = build;
            return go;
        }

        internal static IEnumerable<GameObject> Walk(GameObject go) {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                foreach (var g in Walk(child.gameObject)) yield return g;
        }

        /// <summary>Every active object of the loaded scene and of the DontDestroyOnLoad roots.</summary>
        public static IEnumerable<GameObject> AllActive() => roots.Concat(kept).ToList().SelectMany(Walk).Where(go => go.activeInHierarchy);

        static MethodInfo Find(Type t, string message) {
            // The most derived declaration only, private ones too, as Unity does.
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                var m = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null) return m;
            }
            return null;
        }

        internal static void Call(Component c, string message, params object[] args) {
            var m = Find(c.GetType(), message);
            if (m == null || m.GetParameters().Length != args.Length) return;
            try {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Sends a message to every active component, as Unity does for application events.</summary>
        public static void Send(string message, params object[] args) {
            foreach (var c in AllActive().SelectMany(go => go.components).ToList()) Call(c, message, args);
        }

        internal static void Enable(Component c) {
            if (!c.awoken) {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (!c.gameObject.activeInHierarchy) return;
            Call(c, "OnEnable");
            if (!c.started && !pendingStart.Contains(c)) pendingStart.Add(c);
        }

        internal static List<GameObject> ActiveIn(GameObject go) => Walk(go).Where(g => g.activeInHierarchy).ToList();

        /// <summary>OnDisable for what went inactive (its coroutines stop), Awake and OnEnable for what came active.</summary>
        internal static void ActivationChanged(List<GameObject> before, GameObject go) {
            var after = ActiveIn(go);
            foreach (var c in before.Except(after).SelectMany(g => g.components).ToList()) {
                Call(c, "OnDisable");
                foreach (var co in coroutines.Where(co => co.owner == c)) co.done = true;
            }
            foreach (var c in after.Except(before).SelectMany(g => g.components).ToList()) Enable(c);
        }

        internal static void Step(Coroutine co) {
            try {
                if (!co.routine.MoveNext()) co.done = true;
                else if (co.routine.Current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
            }
            catch (Exception e) {
                co.done = true;
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// One frame: pending Starts, Updates, coroutines, end-of-frame destroys, a pending scene
        /// load, then the canvas pass.
        /// </summary>
        public static void Frame() {
            Time.time += Time.deltaTime;
            frame++;
            while (true) {
                var ready = pendingStart.Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
                if (ready.Count == 0) break;
                foreach (var c in ready) {
                    pendingStart.Remove(c);
                    c.started = true;
                    Call(c, "Start");
                }
            }
            foreach (var c in AllActive().SelectMany(go => go.components).Where(c => c.started).ToList()) {
                if (c.gameObject.activeInHierarchy) Call(c, "Update");
            }
            foreach (var co in coroutines.ToList()) {
                // A coroutine resumes from the frame after the one that started it.
                if (!co.done && co.frame < frame && co.owner.gameObject.activeInHierarchy && Time.time >= co.resumeAt) Step(co);
            }
            coroutines.RemoveAll(co => co.done);
            DestroyNow(destroyQueue);
            if (sceneToLoad >= 0) {
                int i = sceneToLoad;
                sceneToLoad = -1;
                DestroyNow(roots);
                Scenes[i]();
            }
            UI.CanvasUpdateRegistry.Rebuild(AllActive().SelectMany(go => go.components.OfType<UI.Graphic>()).ToList());
        }

        static void DestroyNow(List<GameObject> list) {
            foreach (var go in list.ToList()) {
                if (go.destroyed) continue;
                if (go.activeInHierarchy) go.SetActive(false);
                foreach (var c in Walk(go).SelectMany(g => g.components).Where(c => c.awoken).ToList()) Call(c, "OnDestroy");
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                kept.Remove(go);
                foreach (var g in Walk(go).ToList()) {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
            }
            list.Clear();
        }

        internal static void LoadScene(int i) {
            sceneToLoad = i;
        }

        internal static void Quit() {
            Send("OnApplicationQuit");
            Quitting = true;
        }

        /// <summary>Pointer down or up at a screen position, to every active handler.</summary>
        public static void Pointer(Vector2 position, bool down) {
            var data = new EventSystems.PointerEventData { position = position };
            foreach (var c in AllActive().SelectMany(go => go.components).ToList()) {
                if (down && c is EventSystems.IPointerDownHandler d) d.OnPointerDown(data);
                if (!down && c is EventSystems.IPointerUpHandler u) u.OnPointerUp(data);
            }
        }
    }
}
