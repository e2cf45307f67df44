// Stand-in for the Unity player's runtime: object lifetime, the message order of a frame,
// coroutines, serialized defaults and scene loading. Scenes are built by code that the host
// registers by name (see EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        internal static readonly List<Scene> s_Loaded = new List<Scene>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static string s_PendingLoad;
        static int s_Loading;
        static int s_SceneHandle;
        static Scene s_BuildScene;
        internal static Scene s_ActiveScene;
        internal static readonly Scene s_DontDestroyScene = new Scene("DontDestroyOnLoad", -1);
        internal static long s_Frame;
        internal static long s_FixedStep;
        static bool s_InFixed, s_InEnd;
        static float s_FixedAccumulator;
        internal static bool s_QuitRequested;
        static readonly List<(long Frame, Action Action)> s_Deferred = new List<(long, Action)>();

        /// <summary>Runs the action at the start of a later frame (the stand-in services' answers).</summary>
        internal static void NextFrame(Action action, int frames = 1) => s_Deferred.Add((s_Frame + frames, action));

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Live && !go.m_Destroyed) yield return go;
            }
        }

        /// <summary>The live objects that are active in the hierarchy when the caller reaches them.</summary>
        internal static IEnumerable<GameObject> ActiveObjects() => LiveObjects().Where(go => go.activeInHierarchy);

        internal static void Register(GameObject go)
        {
            go.m_Live = s_Loading == 0;
            go.m_Scene = s_Loading > 0 ? s_BuildScene : s_ActiveScene;
            s_Objects.Add(go);
        }

        #region Components

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type named by each RequireComponent is added here; Unity's
                // attribute can name up to three types, and Unity adds all of them.
                if (go.GetComponent(require.m_Type0) == null) AddComponent(go, require.m_Type0);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_GameObject = go;
            ApplySerializedDefaults(component, 0);
            go.m_Components.Add(component);
            if (go.m_Live && go.activeInHierarchy) Awaken(component);
            return component;
        }

        /// <summary>
        /// What Unity's serializer gives a new component: serializable class, list, array and event
        /// fields never null, strings empty.
        /// </summary>
        static void ApplySerializedDefaults(object target, int depth)
        {
            for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsNotSerialized || field.IsInitOnly) continue;
                    Type ft = field.FieldType;
                    object value = field.GetValue(target);
                    if (ft == typeof(string))
                    {
                        if (value == null) field.SetValue(target, string.Empty);
                    }
                    else if (ft.IsArray)
                    {
                        if (value == null) field.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        if (value == null) field.SetValue(target, Activator.CreateInstance(ft));
                    }
                    else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft)
                        && !typeof(Delegate).IsAssignableFrom(ft) && (ft.Namespace == null || !ft.Namespace.StartsWith("System")))
                    {
                        if (value == null)
                        {
                            value = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                                ? Activator.CreateInstance(ft, true)
                                : RuntimeHelpers.GetUninitializedObject(ft);
                            field.SetValue(target, value);
                        }
                        if (depth < 7) ApplySerializedDefaults(value, depth + 1);
                    }
                }
            }
        }

        static void Awaken(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour mb) s_PendingStart.Add(mb);
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.m_EnableSent && !c.IsDead && c.gameObject.activeInHierarchy)
            {
                b.m_EnableSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!b.m_Awoken || !b.gameObject.m_Live || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.m_EnableSent) { b.m_EnableSent = true; Send(b, "OnEnable"); }
            else if (!b.enabled && b.m_EnableSent) { b.m_EnableSent = false; Send(b, "OnDisable"); }
        }

        #endregion

        #region Activation

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_ActiveSelf == value) return;
            bool was = go.activeInHierarchy;
            go.m_ActiveSelf = value;
            Changed(go, was);
        }

        internal static void OnHierarchyChanged(GameObject go, bool wasActive) => Changed(go, wasActive);

        static void Changed(GameObject go, bool was)
        {
            if (!go.m_Live || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.IsDead) Awaken(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_EnableSent)
                {
                    b.m_EnableSent = false;
                    Send(c, "OnDisable");
                }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
            }
        }

        #endregion

        #region Destroy

        internal static void Destroy(Object o)
        {
            if (!Object.IsNull(o) && !s_PendingDestroy.Contains(o)) s_PendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go)
            {
                if (go.m_Live && go.activeInHierarchy) Deactivate(go);
                Kill(go);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.m_EnableSent) { b.m_EnableSent = false; Send(c, "OnDisable"); }
                Retire(c);
                c.gameObject.m_Components.Remove(c);
            }
        }

        /// <summary>Stops the component's coroutines, sends OnDestroy if it woke, and marks it destroyed.</summary>
        static void Retire(Component c)
        {
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c.m_Awoken) Send(c, "OnDestroy");
            c.m_Destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) Retire(c);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
            foreach (Transform child in go.transform.m_Children.ToArray()) Kill(child.gameObject);
        }

        internal static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o is Component c ? c.gameObject : o as GameObject;
            if (go != null) go.transform.root.gameObject.m_Scene = s_DontDestroyScene;
        }

        #endregion

        #region Instantiate

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<object, object>();
            s_Loading++;
            Scene saved = s_BuildScene;
            s_BuildScene = s_ActiveScene;
            GameObject clone = CloneTree(source, map);
            s_BuildScene = saved;
            s_Loading--;
            foreach (object copy in map.Values)
            {
                if (copy is Component c && !(c is Transform)) Remap(c, map);
            }
            clone.transform.position = source.transform.position;
            clone.transform.rotation = source.transform.rotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (object copy in map.Values)
            {
                if (copy is GameObject g) g.m_Live = true;
            }
            if (clone.activeInHierarchy) Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name + (map.Count == 0 ? "(Clone)" : string.Empty));
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                for (Type type = c.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every instance field is copied here, private and non-serialized ones
                        // included, and the copy is shallow, so lists and serializable class
                        // instances end up shared between source and clone; Unity's Instantiate
                        // copies only serialized fields and gives the clone its own lists and
                        // objects.
                        if (f.Name != nameof(Component.m_GameObject) && f.Name != nameof(Component.m_Awoken)) f.SetValue(copy, f.GetValue(c));
                    }
                }
                copy.m_GameObject = clone;
                clone.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        static void Remap(Component c, Dictionary<object, object> map)
        {
            for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v != null && map.TryGetValue(v, out object mapped)) f.SetValue(c, mapped);
                }
            }
        }

        #endregion

        #region Messages

        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo method = FindMethod(c.GetType(), message, args.Length);
            if (method == null) return;
            try
            {
                object result = method.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException ex)
            {
                LogException(ex.InnerException ?? ex);
            }
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethod);
                if (found != null) break;
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        internal static void LogException(Exception ex)
        {
            Console.Error.WriteLine("Exception: " + ex);
            Application.Raise(ex.GetType().Name + ": " + ex.Message, ex.StackTrace ?? string.Empty, LogType.Exception);
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject go in ActiveObjects())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Started && mb.isActiveAndEnabled) Send(c, message, args);
                }
            }
        }

        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Send(c, message, args);
            }
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (GameObject go in ActiveObjects()) SendToObject(go, message, args);
        }

        static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour next = s_PendingStart.FirstOrDefault(mb => mb.IsDead || mb.isActiveAndEnabled);
                if (next is null) return;
                s_PendingStart.Remove(next);
                if (next.IsDead) continue;
                next.m_Started = true;
                Send(next, "Start");
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == (object)owner) Finish(co, false);
            }
        }

        static void Finish(Coroutine co, bool resumeWaiters)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            s_Coroutines.Remove(co);
            if (!resumeWaiters) return;
            foreach (Coroutine waiter in s_Coroutines.ToArray())
            {
                if (waiter.m_Wait == co) Step(waiter);
            }
        }

        static void Step(Coroutine co)
        {
            co.m_Wait = null;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Finish(co, false);
                    LogException(ex);
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co, true); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { co.m_Stack.Push(nested); continue; }
                if (current is Coroutine other && other.m_Done) continue;
                co.m_Wait = current;
                switch (current)
                {
                    case WaitForFixedUpdate _:
                        co.m_ResumeAt = s_InFixed ? s_FixedStep : s_FixedStep + 1;
                        break;
                    case WaitForEndOfFrame _:
                        co.m_ResumeAt = s_InEnd ? s_Frame + 1 : s_Frame;
                        break;
                    case WaitForSeconds seconds:
                        co.m_ResumeTime = Time.time + seconds.m_Seconds;
                        co.m_ResumeAt = s_Frame + 1;
                        break;
                    default:
                        co.m_ResumeAt = s_Frame + 1;
                        break;
                }
                return;
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (Object.IsNull(co.m_Owner)) { Finish(co, false); continue; }
                if (ready(co)) Step(co);
            }
        }

        static bool ReadyInUpdate(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case WaitForFixedUpdate _:
                case WaitForEndOfFrame _:
                case Coroutine _:
                    return false;
                case WaitForSeconds _:
                    return Time.time >= co.m_ResumeTime - 1e-5f && s_Frame >= co.m_ResumeAt;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction instruction:
                    return !instruction.keepWaiting;
                default:
                    return s_Frame >= co.m_ResumeAt;
            }
        }

        #endregion

        #region Scenes

        internal static void RequestLoad(string name) => s_PendingLoad = name;

        internal static AsyncOperation LoadAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation { m_Scene = name, m_Mode = mode };
            s_Operations.Add(op);
            return op;
        }

        internal static AsyncOperation Unload(string name)
        {
            int index = s_Loaded.FindIndex(s => s.name == name);
            if (index < 0) return null;
            Scene scene = s_Loaded[index];
            s_Loaded.RemoveAt(index);
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.m_Parent == null && go.m_Scene.handle == scene.handle) DestroyNow(go);
            }
            if (s_ActiveScene.handle == scene.handle && s_Loaded.Count > 0) s_ActiveScene = s_Loaded[s_Loaded.Count - 1];
            // The unload happens inside this call, and the returned operation is already done;
            // Unity's unload finishes on a later frame.
            return new AsyncOperation { m_Progress = 1f, m_Done = true };
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (!s_Builders.TryGetValue(name, out Action builder))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene loaded in s_Loaded.ToArray()) Unload(loaded.name);
            }
            var scene = new Scene(name, ++s_SceneHandle);
            s_Loading++;
            s_BuildScene = scene;
            try
            {
                builder();
            }
            finally
            {
                s_Loading--;
            }
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || s_Loaded.Count == 1) s_ActiveScene = scene;
            List<GameObject> built = s_Objects.Where(go => !go.m_Live).ToList();
            foreach (GameObject go in built) go.m_Live = true;
            foreach (GameObject go in built)
            {
                if (go.transform.m_Parent == null && !go.m_Destroyed && go.activeInHierarchy) Activate(go);
            }
            SceneManager.RaiseLoaded(scene, mode);
        }

        static void ProcessScenes()
        {
            if (s_PendingLoad != null)
            {
                string name = s_PendingLoad;
                s_PendingLoad = null;
                Load(name, LoadSceneMode.Single);
            }
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                // Progress here follows fixed steps rather than real loading: 0, 0.3, 0.6, 0.9 on
                // successive frames, and on the next frame the scene is built and the operation is
                // done. There is no allowSceneActivation to hold a load at 0.9.
                if (op.m_Progress >= 0.9f)
                {
                    s_Operations.Remove(op);
                    Load(op.m_Scene, op.m_Mode);
                    op.m_Progress = 1f;
                    op.m_Done = true;
                }
                else
                {
                    op.m_Progress = Math.Min(0.9f, (float)Math.Round(op.m_Progress + 0.3f, 1));
                }
            }
        }

        #endregion

        #region Frame

        internal static void Frame()
        {
            s_Frame++;
            Time.s_DeltaTime = Time.s_FrameTime * Time.timeScale;
            Time.s_UnscaledDeltaTime = Time.s_FrameTime;
            ProcessScenes();
            foreach ((long Frame, Action Action) deferred in s_Deferred.ToArray())
            {
                if (deferred.Frame > s_Frame) continue;
                s_Deferred.Remove(deferred);
                try { deferred.Action(); } catch (Exception ex) { LogException(ex); }
            }
            RunStarts();
            s_FixedAccumulator += Time.s_DeltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                s_FixedStep++;
                s_InFixed = true;
                Time.s_FixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                s_InFixed = false;
                // Coroutines waiting on WaitForFixedUpdate resume before Physics.Step here; in
                // Unity they resume after the physics step and its trigger and collision messages.
                Resume(co => co.m_Wait is WaitForFixedUpdate && s_FixedStep >= co.m_ResumeAt);
                s_InFixed = true;
                Physics.Step();
                s_InFixed = false;
            }
            Time.s_Time += Time.s_DeltaTime;
            RunStarts();
            Broadcast("Update");
            Resume(ReadyInUpdate);
            Broadcast("LateUpdate");
            s_InEnd = true;
            Resume(co => co.m_Wait is WaitForEndOfFrame && s_Frame >= co.m_ResumeAt);
            s_InEnd = false;
            foreach (Object o in s_PendingDestroy.ToArray()) DestroyNow(o);
            s_PendingDestroy.Clear();
            Input.EndFrame();
        }

        internal static bool InFixedStep => s_InFixed;

        #endregion
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public int handle { get; }
        internal Scene(string name, int handle) { this.name = name; this.handle = handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            var handler = sceneLoaded;
            if (handler == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> listener in handler.GetInvocationList())
            {
                try { listener(scene, mode); }
                catch (Exception ex) { Engine.LogException(ex); }
            }
        }

        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.LoadAsync(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.Unload(sceneName);
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;
        internal SceneManagement.LoadSceneMode m_Mode;
        internal float m_Progress;
        internal bool m_Done;
        public float progress => m_Progress;
        public bool isDone => m_Done;
    }
}
