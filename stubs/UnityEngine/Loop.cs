// Stands in for the Unity engine's player loop: frames, message dispatch, coroutines, Invoke, scenes and prefabs (EngineLoop is the stand-in's own API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<string> s_SceneOrder = new List<string>();
        static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static string s_PendingScene;
        static AsyncOperation s_PendingOp;
        static float s_FixedTime;
        static bool s_QuitSent;

        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested;
        public static string LastOpenedURL;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static event Action OnReset;

        public static void SetScreen(int width, int height) { Screen.m_Width = width; Screen.m_Height = height; }

        public static void Step(float dt)
        {
            Time.Advance(dt);
            Input.NextFrame();
            RunStarts();
            while (s_FixedTime + Time.fixedDeltaTime <= Time.time && Time.timeScale > 0f)
            {
                s_FixedTime += Time.fixedDeltaTime;
                Time.m_InFixed = true;
                ForEachActive("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Coroutines.Resume(Coroutines.Phase.Fixed);
                Time.m_InFixed = false;
                RunStarts();
            }
            ForEachActive("Update");
            Coroutines.Resume(Coroutines.Phase.Update);
            Invokes.Run();
            ForEachActive("LateUpdate");
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            Scene.FlushDestroys();
            if (s_PendingScene != null) LoadPending();
            // Sent once, at the end of the Step after Application.Quit, and the loop keeps
            // stepping afterwards; Unity sends it just before the player shuts down.
            if (QuitRequested && !s_QuitSent) { s_QuitSent = true; SendToAll("OnApplicationQuit"); }
        }

        // Stand-in API: the application goes to the background (true) or comes back (false).
        public static void SetPaused(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
            SendToAll("OnApplicationFocus", !paused);
        }
        static void SendToAll(string message, params object[] args)
        {
            foreach (var mb in Scene.s_Behaviours.ToArray())
                if (mb.m_Active && !mb.m_Destroyed) Messages.Call(mb, message, args);
        }

        public static void Run(float seconds, float dt = 1f / 30)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += dt) Step(dt);
        }

        public static void Reset()
        {
            Scene.DestroyAll(false);
            Coroutines.Clear();
            Invokes.Clear();
            foreach (var p in s_Prefabs.Values) p.m_Destroyed = true;
            s_Prefabs.Clear();
            Resources.ClearCache();
            s_PendingScene = null; s_PendingOp = null; s_FixedTime = 0f;
            Application.m_LoadedLevelName = ""; Application.m_LoadedLevel = -1;
            QuitRequested = false; s_QuitSent = false; LastOpenedURL = null;
            Time.Reset(); Input.Reset(); PlayerPrefs.Load();
            Exceptions.Clear();
            OnReset?.Invoke();
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
            s_Scenes[name] = build;
        }
        public static void RegisterPrefab(string path, Func<GameObject> build) { s_PrefabBuilders[path] = build; s_Prefabs.Remove(path); }

        // Builds a GameObject tree outside the scene, as a prefab: it gets no messages and Instantiate clones it.
        public static GameObject MakePrefab(Func<GameObject> build)
        {
            Scene.s_PrefabBuild++;
            try { return build(); } finally { Scene.s_PrefabBuild--; }
        }
        internal static GameObject LoadPrefab(string path)
        {
            if (s_Prefabs.TryGetValue(path, out var p) && p) return p;
            if (!s_PrefabBuilders.TryGetValue(path, out var build)) return null;
            return s_Prefabs[path] = MakePrefab(build);
        }

        internal static int SceneIndex(string name) => s_SceneOrder.IndexOf(name);
        internal static string SceneName(int index) => index >= 0 && index < s_SceneOrder.Count ? s_SceneOrder[index] : null;
        internal static AsyncOperation RequestScene(string name)
        {
            if (name == null || !s_Scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded."); return new AsyncOperation { m_Done = true }; }
            s_PendingScene = name;
            return s_PendingOp = new AsyncOperation();
        }
        static void LoadPending()
        {
            string name = s_PendingScene; var op = s_PendingOp;
            s_PendingScene = null; s_PendingOp = null;
            Scene.DestroyAll(true);
            Application.m_LoadedLevelName = name;
            Application.m_LoadedLevel = SceneIndex(name);
            Time.m_LevelLoadTime = Time.time;
            try { s_Scenes[name](); } catch (Exception e) { Messages.Report(e); }
            Scene.FlushDestroys();
            SendToAll("OnLevelWasLoaded", Application.m_LoadedLevel);
            if (op != null) op.m_Done = true;
        }

        static void RunStarts()
        {
            while (Scene.s_StartQueue.Count > 0)
            {
                var batch = Scene.s_StartQueue.ToArray();
                Scene.s_StartQueue.Clear();
                foreach (var mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || !mb.m_Active || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }
        static void ForEachActive(string message)
        {
            Scene.s_Behaviours.RemoveAll(b => b.m_Destroyed);
            foreach (var mb in Scene.s_Behaviours.ToArray())
                if (mb.m_Active && mb.m_Started && !mb.m_Destroyed && Messages.Find(mb.GetType(), message, 0) != null)
                    Messages.Call(mb, message);
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        static float s_Delta, s_Unscaled, s_UnscaledDelta;
        internal static bool m_InFixed;
        public static float time { get; private set; }
        public static float deltaTime => m_InFixed ? fixedDeltaTime : s_Delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static float unscaledTime => s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        internal static float m_LevelLoadTime;
        public static float timeSinceLevelLoad => time - m_LevelLoadTime;
        /// <summary>
        /// Wall-clock seconds from a stopwatch started when this class is first used, so it ignores
        /// Step and Reset leaves it running; Unity counts from the start of the player.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Time moves only here, by the dt that EngineLoop.Step passes in (capped by
        /// maximumDeltaTime, then scaled), where Unity measures the real length of each frame;
        /// unscaled time takes dt uncapped.
        /// </summary>
        internal static void Advance(float dt)
        {
            s_UnscaledDelta = dt; s_Unscaled += dt;
            s_Delta = Mathf.Min(dt, maximumDeltaTime) * timeScale;
            time += s_Delta;
            frameCount++;
        }
        internal static void Reset()
        {
            time = 0f; m_LevelLoadTime = 0f; s_Delta = 0f; s_Unscaled = 0f; s_UnscaledDelta = 0f; frameCount = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; m_InFixed = false;
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        // A method of that name (private or inherited too) taking argCount parameters, or none when argCount is 1.
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition).ToArray();
                m = ms.FirstOrDefault(x => x.GetParameters().Length == argCount)
                    ?? (argCount == 1 ? ms.FirstOrDefault(x => x.GetParameters().Length == 0) : null);
            }
            return s_Cache[key] = m;
        }

        internal static bool Call(object target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(target, m, args);
            return true;
        }
        internal static bool Send(MonoBehaviour target, string name, object value)
        {
            var m = Find(target.GetType(), name, value == null ? 0 : 1) ?? (value == null ? Find(target.GetType(), name, 1) : null);
            if (m == null) return false;
            var ps = m.GetParameters();
            if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) return false;
            Invoke(target, m, ps.Length == 0 ? Array.Empty<object>() : new[] { value });
            return true;
        }
        static void Invoke(object target, MethodInfo m, object[] args)
        {
            object r;
            try { r = m.Invoke(target, args.Length == m.GetParameters().Length ? args : Array.Empty<object>()); }
            catch (TargetInvocationException e) { Report(e.InnerException); return; }
            if (r is IEnumerator e2 && target is MonoBehaviour mb) Coroutines.Start(mb, e2, m.Name);
        }
        internal static void Report(Exception e)
        {
            EngineLoop.Exceptions.Add(e);
            Debug.LogException(e);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone => m_Done;
        /// <summary>
        /// Only 0 or 1 in this stub, since a requested scene is built whole at the end of a Step;
        /// Unity's progress rises by steps while the scene loads.
        /// </summary>
        public float progress => m_Done ? 1f : 0f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitUntil;
        internal int m_WaitFrame;
        internal bool m_Done;
    }

    internal static class Coroutines
    {
        internal enum Phase { Fixed, Update, EndOfFrame }
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Advance(co);
            return co;
        }
        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in s_All.Where(c => c.m_Owner == (object)owner && !c.m_Done && match(c)).ToArray()) co.m_Done = true;
        }
        internal static void Clear() { foreach (var co in s_All) co.m_Done = true; s_All.Clear(); }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Messages.Report(e); co.m_Done = true; break; }
                if (co.m_Done) break;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested && !(cur is WWW)) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = cur;
                co.m_WaitFrame = Time.frameCount;
                if (cur is WaitForSeconds w) co.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
            s_All.Remove(co);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.m_Wait)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.frameCount > co.m_WaitFrame && Time.time >= co.m_WaitUntil;
                case Coroutine c: return phase == Phase.Update && c.m_Done;
                case WWW w: return phase == Phase.Update && w.isDone;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                default: return phase == Phase.Update && Time.frameCount > co.m_WaitFrame;
            }
        }

        internal static void Resume(Phase phase)
        {
            foreach (var co in s_All.ToArray())
            {
                if (co.m_Done || !co.m_Owner) { co.m_Done = true; s_All.Remove(co); continue; }
                if (Ready(co, phase)) Advance(co);
            }
        }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour Owner; public string Method; public float Time, Rate; public bool Dead; }
        static readonly List<Entry> s_All = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float rate) =>
            s_All.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + delay, Rate = rate });
        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (var e in s_All) if (e.Owner == (object)owner && (method == null || e.Method == method)) e.Dead = true;
            s_All.RemoveAll(e => e.Dead);
        }
        internal static bool Has(MonoBehaviour owner, string method) =>
            s_All.Any(e => !e.Dead && e.Owner == (object)owner && (method == null || e.Method == method));
        internal static void Clear() => s_All.Clear();
        internal static void Run()
        {
            foreach (var e in s_All.ToArray())
            {
                if (e.Dead || e.Time > UnityEngine.Time.time) continue;
                if (!e.Owner) { e.Dead = true; continue; }
                if (e.Rate > 0f) e.Time += e.Rate; else e.Dead = true;
                if (e.Owner.gameObject.activeInHierarchy) Messages.Call(e.Owner, e.Method);
            }
            s_All.RemoveAll(e => e.Dead);
        }
    }
}
