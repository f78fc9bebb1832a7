// Stand-in for the Unity engine: the player loop (messages, coroutines, destroys, scene loads, quitting) and its host-facing side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary> What the host drives: scenes, frames, keys. Everything Unity-like stays in its Unity class. </summary>
    public static class Engine
    {
        public static string[] BuildScenes = new string[0];
        public static Action<string> SceneBuilder;
        public static string Version = "1.0";
        public static string DataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string TemporaryCachePath = Path.Combine(Path.GetTempPath(), "SenseCom");

        public static bool HasQuit { get; private set; }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        internal static HashSet<KeyCode> s_KeysPressed = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>();
        internal static SceneManagement.Scene s_ActiveScene;
        static string s_SceneToLoad;
        static bool s_QuitRequested;
        internal static bool s_QuitCancelled;
        static int s_Deferring;

        /// <summary> The first scene, from the build list (the host has checked the name). </summary>
        public static void LoadFirstScene(string name) { LoadNow(name); }

        public static void PressKey(KeyCode key) { s_KeysPressed.Add(key); }

        /// <summary> Live root objects: the scene's, then the DontDestroyOnLoad ones, in creation order. </summary>
        public static IEnumerable<GameObject> RootObjects()
        {
            List<GameObject> roots = s_Objects.FindAll(g => g.transform.parent == null && !g.m_DontDestroy);
            roots.AddRange(s_Objects.FindAll(g => g.transform.parent == null && g.m_DontDestroy));
            return roots;
        }

        /// <summary> One frame of the player loop. </summary>
        public static void Frame()
        {
            if (HasQuit) return;
            Time.NextFrame();
            s_KeysDown = s_KeysPressed;
            s_KeysPressed = new HashSet<KeyCode>();

            bool started;
            do
            {
                started = false;
                foreach (Behaviour b in s_Behaviours.ToArray())
                    if (b.m_OnEnabled && !b.m_Started)
                    {
                        b.m_Started = started = true;
                        Send(b, "Start");
                    }
            }
            while (started);

            // This loop sends no FixedUpdate, while Unity's player loop runs FixedUpdate on fixed
            // timesteps before Update.
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            EndOfFrame();
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
                if (b.m_OnEnabled && b.m_Started) Send(b, message);
        }

        static void EndOfFrame()
        {
            Object[] destroyed = s_ToDestroy.ToArray();
            s_ToDestroy.Clear();
            foreach (Object obj in destroyed) DestroyNow(obj);
            if (s_SceneToLoad != null)
            {
                string name = s_SceneToLoad;
                s_SceneToLoad = null;
                foreach (GameObject go in RootObjects())
                    if (!go.m_DontDestroy) DestroyNow(go);
                LoadNow(name);
            }
            if (s_QuitRequested)
            {
                s_QuitRequested = s_QuitCancelled = false;
                foreach (Behaviour b in s_Behaviours.ToArray())
                    if (b.m_OnEnabled) Send(b, "OnApplicationQuit");
                if (!s_QuitCancelled)
                {
                    foreach (GameObject go in RootObjects()) DestroyNow(go);
                    HasQuit = true;
                }
            }
        }

        internal static void RequestQuit() { s_QuitRequested = true; }

        // ---- scenes

        internal static void RequestScene(string name)
        {
            if (Array.IndexOf(BuildScenes, name) >= 0) s_SceneToLoad = name;
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        static void LoadNow(string name)
        {
            s_ActiveScene = new SceneManagement.Scene(name);
            Time.LevelLoaded();
            s_Deferring++;
            try { SceneBuilder?.Invoke(name); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EndDeferring(); }
        }

        static void EndDeferring()
        {
            if (--s_Deferring > 0) return;
            foreach (Behaviour b in s_Behaviours.ToArray()) Sync(b);
        }

        // ---- messages and the life of a Behaviour

        /// <summary> Calls Unity's message (a parameterless instance method of any access) if the object's class has one. </summary>
        internal static void Send(Object target, string message)
        {
            Type type = target.GetType();
            if (!s_Messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Messages[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Awake and Update included, while Unity treats only some messages, such as Start,
                // as coroutines.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary> Brings a Behaviour's messages in line with its state: Awake once its object is active, OnEnable/OnDisable as it goes live or not. </summary>
        internal static void Sync(Behaviour b)
        {
            if (b.m_Destroyed) return;
            bool active = b.m_GameObject.activeInHierarchy;
            if (active && !b.m_OnEnabled && s_Deferring > 0) return;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
                if (b.m_Destroyed) return;
                active = b.m_GameObject.activeInHierarchy;
            }
            bool live = active && b.m_Enabled;
            if (live && !b.m_OnEnabled)
            {
                b.m_OnEnabled = true;
                Send(b, "OnEnable");
            }
            else if (!live && b.m_OnEnabled)
            {
                b.m_OnEnabled = false;
                if (!active) StopCoroutines(b as MonoBehaviour);
                Send(b, "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (Behaviour b in BehavioursBelow(go)) Sync(b);
        }

        static List<Behaviour> BehavioursBelow(GameObject go)
        {
            List<Behaviour> list = new List<Behaviour>();
            list.AddRange(go.GetComponents<Behaviour>());
            foreach (Transform child in go.transform.m_Children.ToArray()) list.AddRange(BehavioursBelow(child.m_GameObject));
            return list;
        }

        // ---- destroying

        internal static void Destroy(Object obj)
        {
            if (obj) s_ToDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            List<Behaviour> behaviours = obj is GameObject go ? BehavioursBelow(go) : new List<Behaviour>();
            if (obj is Behaviour single) behaviours.Add(single);
            foreach (Behaviour b in behaviours)
                if (b.m_OnEnabled)
                {
                    b.m_OnEnabled = false;
                    Send(b, "OnDisable");
                }
            foreach (Behaviour b in behaviours)
            {
                StopCoroutines(b as MonoBehaviour);
                if (b.m_Awoken) Send(b, "OnDestroy");
                b.m_Destroyed = true;
                s_Behaviours.Remove(b);
            }
            if (obj is GameObject root)
            {
                if (root.transform.m_Parent != null) root.transform.m_Parent.m_Children.Remove(root.transform);
                MarkDestroyed(root);
            }
            else if (obj is Component c) c.m_GameObject.m_Components.Remove(c);
            obj.m_Destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            s_Objects.Remove(go);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            foreach (Transform child in go.transform.m_Children) MarkDestroyed(child.m_GameObject);
        }

        // ---- Instantiate: a copy of the hierarchy with Unity's serialization rules

        internal static Object Clone(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            // This stub can copy only GameObjects and Components, and anything else, such as a
            // Material, fails this cast, while Unity's Instantiate copies any Object.
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            s_Deferring++;
            try
            {
                GameObject clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map) CopyFields(pair.Key, pair.Value, map);
                clone.transform.SetParent(parent, false);
                return map[original];
            }
            finally { EndDeferring(); }
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                Component copy = go.AddComponent(c.GetType());
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
            }
            Transform from = source.transform, to = go.transform;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                // Only sizeDelta and pivot carry over for a RectTransform here, while Unity's copy
                // keeps every RectTransform value, anchors included.
                rt.sizeDelta = rf.sizeDelta;
                rt.pivot = rf.pivot;
            }
            foreach (Transform child in from.m_Children)
                CloneTree(child.m_GameObject, map).transform.SetParent(to, false);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Serialization.Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType(), true);
            if (v is IList list && Serialization.ElementType(v.GetType()) != null)
            {
                IList copy = v is Array a ? Array.CreateInstance(a.GetType().GetElementType(), a.Length) : (IList)Activator.CreateInstance(v.GetType());
                for (int i = 0; i < list.Count; i++)
                {
                    object item = CopyValue(list[i], map, depth);
                    if (copy is Array) copy[i] = item; else copy.Add(item);
                }
                return copy;
            }
            if (depth >= 10) return null;
            object obj = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == owner) c.m_Done = true;
        }

        /// <summary> Runs a coroutine up to its next yield; a yielded IEnumerator runs nested to its end first. </summary>
        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    return;
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = top.Current;
                c.m_Frame = Time.frameCount;
                if (c.m_Wait is WaitForSeconds w) c.m_Until = Time.time + w.m_Seconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && Ready(c, endOfFrame)) Step(c);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || c.m_Frame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_Until;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary> A yield instruction that is an IEnumerator: the coroutine waits while keepWaiting is true. </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_Until;
                if (!wait) m_Until = -1;
                return wait;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_Done;
        /// <summary>
        /// This stub has only isDone, while Unity's AsyncOperation also offers progress, priority,
        /// allowSceneActivation and the completed event.
        /// </summary>
        public bool isDone { get { return m_Done; } }
    }
}
