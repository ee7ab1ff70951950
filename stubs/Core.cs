// Stand-in for the core of the Unity engine (UnityEngine): objects, components, transforms, the
// player loop with its messages and coroutines, scenes, time, input, JsonUtility and Debug.
// Engine is not Unity's: it is the part that the host (example/ or a test) calls to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type[] types;
        public RequireComponent(Type a, Type b = null, Type c = null) { types = new[] { a, b, c }; }
    }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class MultilineAttribute : Attribute { }
    public sealed class TextAreaAttribute : Attribute { }

    public class Object
    {
        string objectName = "";
        internal bool destroyed, dying;
        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, true, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Instantiate(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Engine.Instantiate(original, parent, false, position, rotation);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace = false) where T : Object =>
            Engine.Instantiate(original, parent, instantiateInWorldSpace, null, null);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The topmost parent of the hierarchy is marked as kept, unlike Unity, which only
            // keeps root objects and warns when given a child.
            Transform t = go.transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.kept = true;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, kept;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform)) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            // Activation only runs Awake on behaviours not yet awoken; OnEnable and OnDisable are
            // never sent here, unlike Unity.
            if (activeInHierarchy) Engine.AwakeTree(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) Engine.behaviours.Add(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in r.types)
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Serializer.Defaults(c, 0);
            if (c is MonoBehaviour b && activeInHierarchy && !Engine.building) Engine.Awake(b);
            return c;
        }

        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => !(c as Object).destroyed);
        public T[] GetComponents<T>() => components.OfType<T>().Where(c => !(c as Object).destroyed).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> list, bool inactive)
        {
            if (!inactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents<T>());
            foreach (Transform c in g.transform.children) Collect(c.gameObject, list, inactive);
        }
        public void SendMessage(string methodName, object value = null)
        {
            // A message that no behaviour declares is skipped silently, unlike Unity, which by
            // default logs an error when nothing receives it.
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                Engine.Call(b, methodName, value == null ? new object[0] : new[] { value });
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string t) => gameObject.tag == t;
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(routine);
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parent == null ? Engine.objects.Where(g => g.transform.parent == null).ToList().IndexOf(gameObject) : parent.children.IndexOf(this);
        /// <summary>
        /// Only direct children are matched, by exact name, and a path such as "a/b" is not split,
        /// unlike Unity's Find, which walks paths.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
        static Vector3 Divide(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            if (gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }
    }

    public class RectTransform : Transform { }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitUntil : YieldInstruction
    {
        internal Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;

        // Runs the routine up to its next yield.
        internal void Advance()
        {
            frame = Time.frameCount;
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); break; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            done = true;
        }

        /// <summary>
        /// A yielded Coroutine falls to the last case, so the caller resumes on the next frame
        /// instead of waiting for that coroutine to finish as in Unity.
        /// </summary>
        internal bool Ready() => wait switch
        {
            WaitForSeconds _ => Time.time >= resumeAt,
            WaitUntil u => u.predicate(),
            AsyncOperation op => op.isDone,
            _ => true,
        };
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = ".";
        public static bool isQuitting { get; internal set; }
        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            // Only the message is sent; frames keep running as long as the host keeps calling
            // Engine.Frame, unlike Unity, where the player exits.
            Engine.Broadcast("OnApplicationQuit");
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// The Debug draw calls draw nothing, where Unity shows the lines in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
    }

    public enum CursorLockMode { None }
    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }
    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080, unlike Unity, which reports the real window
        /// size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    // Buttons and keys share one table; the host sets them before a frame runs.
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => down.Contains(name);
        public static bool GetKeyDown(string name) => down.Contains(name);
        /// <summary>
        /// The value the host set comes back with no smoothing, and GetAxisRaw gives the same,
        /// while Unity smooths GetAxis for keys and buttons.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);

        public static void SetButton(string name, bool pressed)
        {
            if (pressed && held.Add(name)) down.Add(name);
            if (!pressed) held.Remove(name);
        }
        public static void SetAxis(string name, float value) => axes[name] = value;
        internal static void EndFrame() => down.Clear();
        internal static void Reset() { held.Clear(); down.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// prettyPrint is ignored, so the output is always written on one line.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            var sb = new StringBuilder();
            Write(sb, obj, obj.GetType());
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            return (T)Read(doc.RootElement, typeof(T));
        }

        static void Write(StringBuilder sb, object v, Type t)
        {
            if (v == null && !typeof(Object).IsAssignableFrom(t)) v = Serializer.New(t);
            switch (v)
            {
                case null: sb.Append("{\"instanceID\":0}"); break;
                case string s: sb.Append(JsonSerializer.Serialize(s)); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case Enum e: sb.Append(Convert.ToInt32(e)); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case IConvertible c when t.IsPrimitive: sb.Append(c.ToString(CultureInfo.InvariantCulture)); break;
                // An object reference is written with its GetHashCode, where Unity writes the
                // object's instance ID.
                case Object o: sb.Append("{\"instanceID\":").Append(o.GetHashCode()).Append('}'); break;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Write(sb, list[i], Serializer.Element(t));
                    }
                    sb.Append(']');
                    break;
                default:
                    sb.Append('{');
                    bool first = true;
                    foreach (FieldInfo f in Serializer.Fields(t))
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        sb.Append('"').Append(f.Name).Append("\":");
                        Write(sb, f.GetValue(v), f.FieldType);
                    }
                    sb.Append('}');
                    break;
            }
        }

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : "";
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt32());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return null;
            if (t.IsArray || Serializer.IsList(t))
            {
                Type el = Serializer.Element(t);
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, el)).ToList() : new List<object>();
                IList list = t.IsArray ? Array.CreateInstance(el, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                    if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            object o = Activator.CreateInstance(t);
            if (e.ValueKind == JsonValueKind.Object)
                foreach (FieldInfo f in Serializer.Fields(t))
                    if (e.TryGetProperty(f.Name, out JsonElement fe)) f.SetValue(o, Read(fe, f.FieldType));
            Serializer.Defaults(o, 0);
            return o;
        }
    }

    // What Unity's serializer does: which fields it keeps, the defaults it gives and the copies it makes.
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool Kept(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) ||
            typeof(UnityEventBase).IsAssignableFrom(t) || t == typeof(AnimationCurve) ||
            ((t.IsArray || IsList(t)) && Kept(Element(t))) ||
            (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType);

        internal static FieldInfo[] Fields(Type t)
        {
            if (cache.TryGetValue(t, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type b = t; b != null && b != typeof(Object) && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Kept(f.FieldType))
                        list.Add(f);
            return cache[t] = list.ToArray();
        }

        internal static object New(Type t) =>
            t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t);

        internal static void Defaults(object o, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                object v = f.GetValue(o);
                if (v == null) f.SetValue(o, v = New(t));
                if (!(v is string) && !(v is IList) && !(v is UnityEventBase) && !(v is AnimationCurve)) Defaults(v, depth + 1);
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
        }

        static object Copy(object v, Type t, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case UnityEvent ev: return ev.Clone(x => x is Object xo && map.TryGetValue(xo, out Object xm) ? xm : x);
                case AnimationCurve _: return v;
                case IList list:
                    Type el = Element(v.GetType());
                    IList copy = v.GetType().IsArray ? Array.CreateInstance(el, list.Count) : (IList)Activator.CreateInstance(v.GetType());
                    for (int i = 0; i < list.Count; i++)
                        if (copy.IsFixedSize) copy[i] = Copy(list[i], el, map); else copy.Add(Copy(list[i], el, map));
                    return copy;
            }
            if (v.GetType().IsValueType) return v;
            object n = Activator.CreateInstance(v.GetType());
            CopyFields(v, n, map);
            return n;
        }
    }

    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        internal static (int index, AsyncOperation op, bool ready)? pendingLoad;
        static float fixedTime;

        // A fresh engine: every object gone without messages, time, input, scenes and physics back at the start.
        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>();
            destroys = new List<(Object, float)>();
            pendingLoad = null;
            building = false;
            fixedTime = 0;
            Time.time = Time.unscaledTime = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Application.isQuitting = false;
            Input.Reset();
            SceneManager.Reset();
            Physics2D.Reset();
        }

        // One frame of the player loop.
        public static void Frame()
        {
            // Each frame adds exactly 1/60 second of unscaled time and 1/60 times timeScale of
            // game time, unlike Unity, where frame time is measured; with timeScale 1 and
            // fixedDeltaTime 0.02 the loop below runs FixedUpdate 0, 1, 1, 1, 1, 1 times over the
            // first six frames, five steps reaching 0.1 seconds.
            float dt = Time.timeScale / 60f;
            Time.unscaledTime += 1 / 60f;
            Time.time += dt;
            Time.deltaTime = Time.fixedDeltaTime;
            StartPending();
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            StartPending();
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.frame < Time.frameCount && c.Ready()) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
            Broadcast("LateUpdate");
            Input.EndFrame();
            foreach (var d in destroys.ToList())
                if (d.time <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
            if (pendingLoad is var (index, op, ready))
            {
                // A pending async load completes over two frames: progress reaches 0.9 at the end
                // of the first, and the scene loads at the end of the next; AsyncOperation offers
                // no allowSceneActivation here, unlike Unity.
                if (!ready) { op.progress = 0.9f; pendingLoad = (index, op, true); }
                else { pendingLoad = null; LoadScene(index); op.progress = 1; op.isDone = true; }
            }
            Time.frameCount++;
        }

        static void StartPending()
        {
            foreach (MonoBehaviour b in Live())
                if (!b.started) { b.started = true; Call(b, "Start"); }
        }

        static IEnumerable<MonoBehaviour> Live() =>
            behaviours.ToList().Where(b => !b.destroyed && !b.dying && b.awoken && b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.dying);

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (message != "Update" && message != "LateUpdate" && message != "FixedUpdate" || b.started)
                    Call(b, message);
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return messages[(type, name)] = m;
        }

        // Calls a message by name, private ones too; one that returns IEnumerator runs as a coroutine.
        internal static void Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = Message(b.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == args.Length ? args : m.GetParameters().Select(p => p.DefaultValue).ToArray());
                if (r is IEnumerator e) StartCoroutine(b, e);
            }
            catch (Exception e) { LogException(e); }
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeTree(GameObject g)
        {
            if (building || !g.activeInHierarchy) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Awake(b);
            foreach (Transform c in g.transform.children.ToList()) AwakeTree(c.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            c.Advance();
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => c.root == routine)) c.done = true;
        }

        internal static T Instantiate<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject go = Clone(source, null, map, pairs);
            foreach (var (from, to) in pairs) Serializer.CopyFields(from, to, map);
            go.name = source.name + "(Clone)";
            Vector3 p = pos ?? source.transform.position;
            Quaternion r = rot ?? source.transform.rotation;
            bool world = pos.HasValue || worldStays || parent == null;
            bool wasBuilding = building;
            building = true;
            if (parent != null) go.transform.SetParent(parent, false);
            building = wasBuilding;
            if (world) { go.transform.position = p; go.transform.rotation = r; }
            AwakeTree(go);
            return original is GameObject ? (T)(Object)go : (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = source.tag;
            go.layer = source.layer;
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            pairs.Add((source.transform, go.transform));
            if (parent != null) { go.transform.parent = parent; }
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in source.transform.children.ToList()) Clone(child.gameObject, go.transform, map, pairs);
            return go;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t <= 0) obj.dying = true;
            destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (Transform c in g.transform.children.ToList()) DestroyNow(c.gameObject);
                foreach (Collider2D c in g.components.OfType<Collider2D>().ToList()) Physics2D.Forget(c);
                foreach (Component c in g.components.ToList()) DestroyNow(c);
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (obj is Component c)
            {
                if (c is Collider2D col) Physics2D.Forget(col);
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
            }
            obj.destroyed = true;
        }

        internal static void LoadScene(int index)
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(g);
            SceneManager.active = index;
            building = true;
            try { SceneManager.scenes[index].build(); }
            finally { building = false; }
            foreach (MonoBehaviour b in behaviours.ToList())
                if (!b.destroyed && b.gameObject.activeInHierarchy) Awake(b);
            SceneManager.Loaded();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int active = -1;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // The host registers its scenes in build order, each with the function that builds it.
        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        public static Scene GetActiveScene() => new Scene { name = active < 0 ? "" : scenes[active].name, buildIndex = active };
        /// <summary>
        /// The scene loads at once, inside this call, unlike Unity, which switches scenes on the
        /// next frame.
        /// </summary>
        public static void LoadScene(string name) => Engine.LoadScene(scenes.FindIndex(s => s.name == name));
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(scenes.FindIndex(s => s.name == name));
        public static AsyncOperation LoadSceneAsync(int index)
        {
            var op = new AsyncOperation();
            if (index < 0 || index >= scenes.Count) { Debug.Log("Scene couldn't be loaded: " + index); return op; }
            Engine.pendingLoad = (index, op, false);
            return op;
        }
        internal static void Loaded() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        internal static void Reset() { scenes.Clear(); active = -1; sceneLoaded = null; }
    }
}
