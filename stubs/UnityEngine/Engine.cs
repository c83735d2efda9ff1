// A plain stand-in for the Unity engine: the frame loop, script messages, coroutines and time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public const float frame = 0.02f;
        public static float timeScale = 1f;
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        /// <summary>
        /// Every frame advances by exactly this fixed step times timeScale, unlike Unity, where
        /// deltaTime follows the real duration of the last frame.
        /// </summary>
        public static float deltaTime => frame * timeScale;
        public static float unscaledDeltaTime => frame;
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Func<bool> waiting;
    }
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    // What the host calls where Unity's player would: the scene, one frame at a time, messages to scripts.
    public static class Engine
    {
        internal static List<GameObject> sceneObjects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        static float fixedTime;
        public static bool quit;
        public static int frameCount;

        public static void Reset()
        {
            foreach (var go in sceneObjects) go.destroyed = true;
            sceneObjects = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>();
            doomed = new List<(Object, float)>();
            Time.timeScale = 1f;
            Time.time = Time.realtimeSinceStartup = fixedTime = 0f;
            frameCount = 0;
            quit = false;
            Input.Clear();
            Physics2D.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reload();
        }

        // Builds a scene with the host's builder, then wakes every active object in it.
        internal static void Build(Action builder)
        {
            building = true;
            builder();
            building = false;
            foreach (var go in sceneObjects.ToList()) if (go.transform.parent is null && go.activeInHierarchy) Awaken(go);
        }

        internal static void DestroyScene()
        {
            foreach (var go in sceneObjects) go.destroyed = true;
            sceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            doomed.Clear();
        }

        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            go.awoken = true;
            // Only Awake is sent here. Unity also sends OnEnable to each enabled script right
            // after Awake, and later OnDisable and OnDestroy, none of which this stub ever sends.
            foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
                if (!c.awoken) Awake(c);
            foreach (var child in go.transform.children.ToList()) Awaken(child.gameObject);
        }

        internal static void Awake(MonoBehaviour m)
        {
            m.awoken = true;
            Send(m, "Awake");
        }

        public static void RunFrame()
        {
            SceneManager.Activate();
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Time.unscaledDeltaTime;
            frameCount++;
            for (var fresh = Unstarted(); fresh.Count > 0; fresh = Unstarted())
                foreach (var m in fresh) { m.started = true; Send(m, "Start"); }
            for (fixedTime += Time.deltaTime; fixedTime >= Time.frame - 1e-6f; fixedTime -= Time.frame)
                foreach (var m in Live()) if (m.enabled && m.started) Send(m, "FixedUpdate");
            Physics2D.Step();
            foreach (var m in Live()) if (m.enabled && m.started) Send(m, "Update");
            foreach (var c in coroutines.ToList())
                if (coroutines.Contains(c) && (c.waiting == null || c.waiting())) Step(c);
            foreach (var d in doomed.ToList())
                if (d.at <= Time.time) { doomed.Remove(d); Kill(d.obj); }
            Input.Clear();
        }

        static List<MonoBehaviour> Unstarted() => Live().Where(m => !m.started && m.enabled).ToList();

        static List<MonoBehaviour> Live() => behaviours.Where(m => m && m.gameObject.activeInHierarchy).ToList();

        // Calls a message method by name on one script, as Unity does: private ones too, the most derived first.
        public static bool Send(MonoBehaviour m, string message, params object[] args)
        {
            var key = (m.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = m.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                messages[key] = method;
            }
            if (method == null) return false;
            try
            {
                var result = method.Invoke(m, args);
                if (result is IEnumerator routine) m.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        // Sends a message to every script on an active object.
        public static void SendMessage(GameObject go, string message, params object[] args)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (var m in go.components.OfType<MonoBehaviour>().ToList()) if (m && m.enabled) Send(m, message, args);
        }

        public static void SendToAll(string message, params object[] args)
        {
            foreach (var m in Live()) if (m.enabled) Send(m, message, args);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); return; }
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { coroutines.Remove(c); return; }
            int frame = frameCount;
            switch (c.routine.Current)
            {
                case WaitForSeconds w:
                    float until = Time.time + w.seconds;
                    c.waiting = () => frameCount > frame && Time.time >= until - 1e-5f;
                    break;
                case WaitForSecondsRealtime w:
                    float realUntil = Time.realtimeSinceStartup + w.seconds;
                    c.waiting = () => frameCount > frame && Time.realtimeSinceStartup >= realUntil - 1e-5f;
                    break;
                default:
                    c.waiting = () => frameCount > frame;
                    break;
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => doomed.Add((obj, Time.time + delay));

        static void Kill(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
                go.destroyed = true;
                go.transform.parent = null;
                sceneObjects.Remove(go);
                behaviours.RemoveAll(b => ReferenceEquals(b.gameObject, go));
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour m) behaviours.Remove(m);
            }
            coroutines.RemoveAll(c => !c.owner);
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        // Every object of the loaded scene, active or not.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.sceneObjects.SelectMany(g => g.components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
    }
}
