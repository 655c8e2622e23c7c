// Stand-in for the Unity engine's object model and frame loop (UnityEngine.Object, GameObject,
// Component, Transform, MonoBehaviour, coroutines, Time), written for this project from what its
// scripts call. Unity is not rebuilt: the host (example/) builds the scenes and calls Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name = string.Empty;
        [NonSerialized] internal bool destroyed;

        static bool Gone(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Gone(o); }
        public override string ToString() { return name; }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, position, rotation); }

        /// <summary>Removes the object at the end of the frame, or t seconds on.</summary>
        public static void Destroy(Object obj, float t = 0f) { if (!Gone(obj)) Engine.destroyQueue.Add((obj, Time.time + t)); }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is taken as a tag in this stub; Unity throws when a tag that is not defined
        /// in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        [NonSerialized] internal bool asset;
        [NonSerialized] internal bool self = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy { get { return self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool Live { get { return !destroyed && !asset; } }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            self = value;
            if (!was && activeInHierarchy) Engine.AwakeTree(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t && components.Count > 0)
            {
                Transform old = transform;
                t.Adopt(old);
                components[0] = t;
            }
            else components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            // AddComponent sends no OnEnable here, unlike Unity, which calls OnEnable right after
            // Awake on an enabled component of an active object.
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Awake(mb);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }
        void Collect<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in transform.children)
                if (includeInactive || child.gameObject.activeSelf) child.gameObject.Collect(found, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }


        /// <summary>Calls the named message on each of the object's scripts, as physics contacts do.</summary>
        internal void Message(string method, object arg)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed && Live) Engine.Invoke(mb, method, arg);
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag simply finds nothing here, where Unity throws.
            return Engine.objects.Where(o => o.Live && o.tag == tag && o.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public new string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: setting it calls no OnEnable or OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        /// <summary>
        /// On an inactive object the routine is marked done without any message, where Unity logs
        /// an error and does not start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            c.Run();
            return c;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;
        Transform p;
        internal readonly List<Transform> children = new List<Transform>();

        internal void Adopt(Transform old)
        {
            lp = old.lp; lr = old.lr; ls = old.ls; p = old.p;
            children.AddRange(old.children);
            foreach (Transform c in children) c.p = this;
            if (p is not null) p.children[p.children.IndexOf(old)] = this;
        }

        public Transform parent { get { return p; } set { SetParent(value); } }

        public void SetParent(Transform value, bool worldPositionStays = true)
        {
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            if (p is not null) p.children.Remove(this);
            p = value;
            if (p is not null)
            {
                p.children.Add(this);
                if (p.gameObject.asset) Engine.MarkAsset(gameObject);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = Div(wsc, p is null ? Vector3.one : p.lossyScale);
            }
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 lossyScale { get { return p is null ? ls : Vector3.Scale(p.lossyScale, ls); } }
        public Vector3 position
        {
            get { return p is null ? lp : p.TransformPoint(lp); }
            set { lp = p is null ? value : p.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return p is null ? lr : p.rotation * lr; }
            set { lr = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 v) { return position + rotation * Vector3.Scale(lossyScale, v); }
        public Vector3 InverseTransformPoint(Vector3 v) { return Div(Quaternion.Inverse(rotation) * (v - position), lossyScale); }

        public void Rotate(Vector3 eulers) { lr = lr * Quaternion.Euler(eulers); }
        public void Rotate(Vector3 axis, float angle) { lr = lr * Quaternion.AngleAxis(angle, axis); }

        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (wait is Coroutine c) return c.done;
            return !endOfFrame && Time.frameCount > frame && Time.time >= until - 1e-4f;
        }

        /// <summary>Runs the routine up to its next yield; a yielded IEnumerator runs to its end first.</summary>
        internal void Run()
        {
            while (!done)
            {
                if (owner == null || !owner.gameObject.activeInHierarchy) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                wait = top.Current;
                frame = Time.frameCount;
                until = wait is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// deltaTime always equals fixedDeltaTime here, as each frame advances time by exactly one
        /// fixed step; in Unity it is the measured frame time outside FixedUpdate.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime; } }
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    /// <summary>
    /// The frame loop that the host drives, one fixed time step a frame, and the host's hooks:
    /// Build (what is made inside gets Awake only when it ends, as a loaded scene) and the live
    /// objects.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        internal static string pendingScene;

        /// <summary>Every live scene object (not destroyed, not a registered prefab), active or not.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => o.Live).ToList(); } }

        public static void Build(Action build)
        {
            building = true;
            try { build(); }
            finally { building = false; }
            List<MonoBehaviour> list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (MonoBehaviour mb in list)
                if (!mb.destroyed && mb.gameObject.Live && mb.gameObject.activeInHierarchy) Awake(mb);
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.fixedDeltaTime;
            Input.BeginFrame();
            foreach (MonoBehaviour mb in Active<MonoBehaviour>())
                if (!mb.started && mb.enabled && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Invoke(mb, "Start", null);
                }
            // Exactly one FixedUpdate round runs per frame and Frame calls no LateUpdate, unlike
            // Unity, which runs as many fixed steps as elapsed time needs and calls LateUpdate
            // after Update.
            foreach (MonoBehaviour mb in Active<MonoBehaviour>()) Send(mb, "FixedUpdate");
            Physics2D.Step(Time.fixedDeltaTime);
            foreach (MonoBehaviour mb in Active<MonoBehaviour>()) Send(mb, "Update");
            Resume(false);
            Resume(true);
            foreach ((Object obj, float time) d in destroyQueue.ToList())
                if (d.time <= Time.time + 1e-4f) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            objects.RemoveAll(o => o.destroyed);
            coroutines.RemoveAll(c => c.done);
            if (pendingScene != null) SceneManagement.SceneManager.Change();
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.Ready(endOfFrame)) c.Run();
        }

        internal static void Clear()
        {
            foreach (GameObject o in objects.Where(o => o.Live && o.transform.parent == null).ToList()) DestroyNow(o);
            objects.RemoveAll(o => o.destroyed);
            destroyQueue.Clear();
            coroutines.Clear();
            Physics2D.Reset();
        }

        static void Send(MonoBehaviour mb, string method)
        {
            if (!mb.destroyed && mb.enabled && mb.started && mb.gameObject.Live && mb.gameObject.activeInHierarchy)
                Invoke(mb, method, null);
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (building) { pendingAwake.Add(mb); return; }
            if (mb.awoken) return;
            mb.awoken = true;
            Invoke(mb, "Awake", null);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) if (!mb.awoken && go.Live) Awake(mb);
            foreach (Transform child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        internal static void Invoke(MonoBehaviour mb, string method, object arg)
        {
            MethodInfo m = Find(mb.GetType(), method, arg == null ? 0 : 1);
            if (m == null) return;
            try { m.Invoke(mb, arg == null ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[(type, name)] = found;
        }

        internal static List<T> Active<T>() where T : Component
        {
            return objects.Where(o => o.Live && o.activeInHierarchy)
                .SelectMany(o => o.components.Where(c => !c.destroyed).OfType<T>()).ToList();
        }

        internal static void MarkAsset(GameObject go)
        {
            go.asset = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) MarkAsset(child.gameObject);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null) { obj.destroyed = true; return; }
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            foreach (Component comp in go.components) comp.destroyed = true;
            go.destroyed = true;
        }

        /// <summary>
        /// Instantiate: clones the whole hierarchy, copies the components' fields and points the
        /// references into the copied hierarchy at the copies.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject copy = CloneTree(source, map, pairs);
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localRotation = rotation ?? source.transform.rotation;
            AwakeTree(copy);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, self = source.self };
            map[source] = copy;
            foreach (Component c in source.components.Where(c => !c.destroyed))
            {
                Component made = c is Transform && !(c is RectTransform) ? copy.transform
                    : copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = made;
                if (c is RectTransform r) ((RectTransform)made).sizeDelta = r.sizeDelta;
                if (c is Behaviour b) ((Behaviour)made).enabled = b.enabled;
                if (!(c is Transform)) pairs.Add((c, made));
            }
            copy.transform.localScale = source.transform.localScale;
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.SetParent(copy.transform, false);
                cc.transform.localPosition = child.localPosition;
                cc.transform.localRotation = child.localRotation;
            }
            return copy;
        }

        static readonly object Keep = new object();

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field not marked NonSerialized or readonly is copied, private
                    // ones too, whereas Unity's Instantiate copies only public fields and those
                    // marked SerializeField.
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    object v = CopyValue(f.GetValue(from), map);
                    if (v != Keep) f.SetValue(to, v);
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) nl.Add(CopyValue(item, map));
                return nl;
            }
            if (v.GetType().IsDefined(typeof(SerializableAttribute), false) && v.GetType().Assembly != typeof(object).Assembly)
            {
                object n = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, n, map);
                return n;
            }
            return Keep;
        }
    }
}
