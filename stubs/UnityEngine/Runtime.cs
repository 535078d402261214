/*
 * Stand-in for the Unity engine: the runtime. Lifecycle messages by reflection (private methods too), Instantiate
 * with Unity's copy rules, Invoke, coroutines, Destroy, scenes built by the host's registered builders, and the
 * frame loop. Frames are 1/30 s of game time, advanced by the host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        /// <summary>
        /// Starts at 1/30 and Frame adds it unchanged on each step, where Unity measures the length
        /// of each frame.
        /// </summary>
        public static float deltaTime { get; internal set; } = 1f / 30f;

        /// <summary>
        /// Equals deltaTime, with none of the smoothing Unity applies.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }

        public static float time { get { return (float)now; } }

        /// <summary>
        /// Game time, not wall-clock time: it moves only when the host runs a frame, whereas
        /// Unity's realtimeSinceStartup keeps counting real seconds.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)now; } }

        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object wait;
        internal double resumeAt;
        internal int stepFrame;
        internal bool done;
    }

    internal static class Engine
    {
        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float repeat;
            public long seq;
        }

        class SceneOp
        {
            public string name;
            public bool load;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        internal class SceneRecord
        {
            public int handle;
            public string name;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<SceneRecord> scenes = new List<SceneRecord>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<KeyValuePair<double, Object>> laterDestroy = new List<KeyValuePair<double, Object>>();
        static readonly List<SceneOp> sceneOps = new List<SceneOp>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static SceneRecord building;
        static List<GameObject> built;
        static long invokeSeq;
        static int lastHandle;

        internal static void Clear()
        {
            foreach (GameObject go in objects)
                go.destroyed = true;
            foreach (Component c in components)
                c.destroyed = true;
            objects.Clear();
            components.Clear();
            scenes.Clear();
            builders.Clear();
            toStart.Clear();
            invokes.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            laterDestroy.Clear();
            sceneOps.Clear();
            building = null;
            built = null;
            Time.now = 0;
            Time.frameCount = 0;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.m_Scene = building != null ? building.handle : scenes.Count > 0 ? scenes[0].handle : 0;
            if (built != null)
                built.Add(go);
        }

        internal static void Register(Component c) { components.Add(c); }

        internal static bool IsAsset(GameObject go) { return go.m_Transform.root.gameObject.isAsset; }

        static bool Live(Component c) { return !c.destroyed && !IsAsset(c.gameObject); }

        internal static IEnumerable<T> Find<T>()
        {
            foreach (Component c in components.ToArray())
                if (c is T t && Live(c) && c.gameObject.activeInHierarchy)
                    yield return t;
        }

        internal static IEnumerable<T> LiveOf<T>()
        {
            foreach (Component c in components.ToArray())
                if (c is T t && Live(c))
                    yield return t;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            (Type, string, int) key = (type, name, paramCount);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.Name == name && m.GetParameters().Length == paramCount)
                        {
                            found = m;
                            break;
                        }
                methods[key] = found;
            }
            return found;
        }

        static object Convert(object value, Type type)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            return type.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, type);
        }

        static object Invoke(object target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Host.ExceptionCount++;
            Host.Write("[exception] " + e);
        }

        internal static object Call(MonoBehaviour target, string name, object arg = null, int paramCount = 0)
        {
            MethodInfo m = FindMethod(target.GetType(), name, paramCount);
            return m == null ? null : Invoke(target, m, arg);
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed)
                    continue;
                Type t = c.GetType();
                MethodInfo m = value != null ? FindMethod(t, name, 1) ?? FindMethod(t, name, 0) : FindMethod(t, name, 0) ?? FindMethod(t, name, 1);
                if (m == null)
                    continue;
                received = true;
                Invoke(c, m, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Broadcast(string name, object value)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && Live(c) && c.gameObject.activeInHierarchy)
                    Call(mb, name, value, value == null ? 0 : 1);
        }

        // ---- lifecycle ----

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy)
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
            if (!mb.started && !toStart.Contains(mb))
                toStart.Add(mb);
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled)
                return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        // Like the engine's serializer, a new component has no null serialized strings, arrays, lists or [Serializable] objects.
        internal static void InitSerialized(object target)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type ft = f.FieldType;
                    if (!IsSerialized(f) || f.GetValue(target) != null || ft.IsValueType || typeof(Object).IsAssignableFrom(ft))
                        continue;
                    object value = ft == typeof(string) ? string.Empty : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft, true);
                    f.SetValue(target, value);
                    if (!ft.IsArray && !(value is IList) && !(value is string))
                        InitSerialized(value);
                }
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && building == null && !IsAsset(c.gameObject))
                Awaken(mb);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (building != null || IsAsset(mb.gameObject) || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabled)
                Awaken(mb);
            else
                Disable(mb);
        }

        static void Subtree(GameObject go, List<GameObject> list, bool root)
        {
            if (!root && !go.m_Active)
                return;
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                Subtree(child.gameObject, list, false);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building != null || IsAsset(go))
                return;
            List<GameObject> list = new List<GameObject>();
            Subtree(go, list, true);
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        if (nowActive)
                            Awaken(mb);
                        else
                        {
                            Disable(mb);
                            StopCoroutines(mb, null);
                        }
                    }
        }

        static void RunStarts()
        {
            while (toStart.Count > 0)
            {
                MonoBehaviour[] list = toStart.ToArray();
                toStart.Clear();
                foreach (MonoBehaviour mb in list)
                    if (!mb.destroyed && !mb.started && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        mb.started = true;
                        Call(mb, "Start");
                    }
            }
        }

        static void CallAll(string name)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Call(mb, name);
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldStays)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                Object asset = original.Clone();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component[]> pairs = new List<Component[]>();
            GameObject root = CloneTree(source, map, pairs);
            foreach (Component[] pair in pairs)
                CopyFields(pair[0], pair[1], map);
            root.name = source.name + "(Clone)";
            root.m_Transform.m_LocalPosition = source.m_Transform.position;
            root.m_Transform.m_LocalRotation = source.m_Transform.rotation;
            if (parent != null)
                root.m_Transform.SetParent(parent, worldStays);
            if (root.activeInHierarchy)
                ActiveChanged(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component[]> pairs)
        {
            GameObject go = new GameObject(source.name, source.m_Transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            go.m_Active = source.m_Active;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            pairs.Add(new Component[] { source.m_Transform, go.m_Transform });
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new[] { c, copy });
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject cg = CloneTree(child.gameObject, map, pairs);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)))
                return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f))
                        f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
                return null;
            if (value is Object uo)
                return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            Type t = value.GetType();
            if (t.IsValueType || value is string)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            object fresh = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, fresh, map);
            return fresh;
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, due = Time.now + Math.Max(0f, time), repeat = repeat, seq = ++invokeSeq });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(e => e.target == (object)target && e.method == method);
        }

        static void RunInvokes()
        {
            List<InvokeEntry> due = invokes.FindAll(e => e.due <= Time.now + 1e-6);
            due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
            foreach (InvokeEntry e in due)
            {
                if (!invokes.Contains(e))
                    continue;
                if (e.target.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (e.repeat > 0f)
                    e.due += e.repeat;
                else
                    invokes.Remove(e);
                if (FindMethod(e.target.GetType(), e.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    Call(e.target, e.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            co.stepFrame = Time.frameCount;
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            co.wait = co.routine.Current;
            if (co.wait is WaitForSeconds w)
                co.resumeAt = Time.now + w.seconds;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.wait is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || co.stepFrame == Time.frameCount)
                return false;
            if (co.wait is WaitForSeconds)
                return Time.now >= co.resumeAt - 1e-6;
            if (co.wait is AsyncOperation op)
                return op.isDone;
            if (co.wait is CustomYieldInstruction custom)
                return !custom.keepWaiting;
            if (co.wait is Coroutine inner)
                return inner.done;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || !coroutines.Contains(co))
                    continue;
                if (co.owner.destroyed)
                    coroutines.Remove(co);
                else if (Ready(co, endOfFrame))
                    Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string method)
        {
            coroutines.RemoveAll(co => co.owner == (object)owner && (method == null || co.method == method));
        }

        // ---- Destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null)
                return;
            if (t > 0f)
                laterDestroy.Add(new KeyValuePair<double, Object>(Time.now + t, obj));
            else if (obj is GameObject || obj is Component)
            {
                if (!toDestroy.Contains(obj))
                    toDestroy.Add(obj);
            }
            else
                obj.destroyed = true;
        }

        static void FlushDestroys()
        {
            foreach (KeyValuePair<double, Object> later in laterDestroy.ToArray())
                if (later.Key <= Time.now + 1e-6)
                {
                    laterDestroy.Remove(later);
                    Destroy(later.Value, 0f);
                }
            while (toDestroy.Count > 0)
            {
                Object[] list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in list)
                    DestroyNow(o);
            }
        }

        static void Teardown(MonoBehaviour mb)
        {
            Disable(mb);
            if (mb.awoken)
                Call(mb, "OnDestroy");
            CancelInvoke(mb, null);
            StopCoroutines(mb, null);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            if (o is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                if (c is MonoBehaviour mb)
                    Teardown(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
                return;
            }
            GameObject go = (GameObject)o;
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject g in tree)
                foreach (Component comp in g.components.ToArray())
                    if (comp is MonoBehaviour mb)
                        Teardown(mb);
            if (go.m_Transform.m_Parent != null)
                go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                objects.Remove(g);
                foreach (Component comp in g.components)
                {
                    comp.destroyed = true;
                    components.Remove(comp);
                }
            }
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
                Collect(child.gameObject, tree);
        }

        // ---- scenes ----

        internal static Scene SceneOf(GameObject go)
        {
            int handle = go.m_Transform.root.gameObject.m_Scene;
            SceneRecord rec = scenes.Find(s => s.handle == handle);
            return new Scene(handle, rec != null ? rec.name : string.Empty, rec != null);
        }

        internal static AsyncOperation QueueScene(string name, bool load, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            sceneOps.Add(new SceneOp { name = name, load = load, mode = mode, operation = op });
            return op;
        }

        internal static void ProcessSceneOps()
        {
            while (sceneOps.Count > 0)
            {
                SceneOp op = sceneOps[0];
                sceneOps.RemoveAt(0);
                if (!op.load)
                    Unload(scenes.Find(s => s.name == op.name));
                else
                {
                    if (op.mode == LoadSceneMode.Single)
                        foreach (SceneRecord s in scenes.ToArray())
                            Unload(s);
                    Load(op.name);
                }
                // Every queued load or unload completes within the frame's scene step, with
                // progress jumping straight to 1; in Unity an asynchronous load can span several
                // frames and reports progress along the way.
                op.operation.progress = 1f;
                op.operation.isDone = true;
            }
        }

        static void Unload(SceneRecord rec)
        {
            if (rec == null)
                return;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.m_Transform.m_Parent == null && go.m_Scene == rec.handle)
                    DestroyNow(go);
            scenes.Remove(rec);
        }

        static void Load(string name)
        {
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            SceneRecord rec = new SceneRecord { handle = ++lastHandle, name = name };
            scenes.Add(rec);
            building = rec;
            built = new List<GameObject>();
            try
            {
                build();
            }
            catch (Exception e)
            {
                Report(e);
            }
            List<GameObject> list = built;
            building = null;
            built = null;
            foreach (GameObject go in list)
                if (!go.destroyed && !IsAsset(go) && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb)
                            Awaken(mb);
        }

        // ---- frame ----

        internal static void Frame()
        {
            // This loop sends no FixedUpdate, which Unity calls on its own fixed physics timestep,
            // separate from Update.
            Time.frameCount++;
            Time.now += Time.deltaTime;
            Input.BeginFrame();
            Physics2D.UpdateTriggers();
            RunStarts();
            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Component c in components.ToArray())
                if (Live(c) && c.gameObject.activeInHierarchy && !(c is Behaviour b && !b.enabled))
                {
                    try
                    {
                        c.EngineUpdate();
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            CallAll("LateUpdate");
            RunCoroutines(true);
            FlushDestroys();
            ProcessSceneOps();
            Input.EndFrame();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(int handle, string name, bool isLoaded)
        {
            this.handle = handle;
            this.name = name;
            this.isLoaded = isLoaded;
        }

        public int handle { get; }

        public string name { get; }

        public bool isLoaded { get; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.QueueScene(sceneName, true, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueScene(sceneName, true, mode); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Engine.QueueScene(sceneName, false, LoadSceneMode.Additive); }
    }
}
