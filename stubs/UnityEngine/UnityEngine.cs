// Stand-in for the engine (UnityEngine.dll), which can't be had here. It holds only what ggcore
// uses, plus the engine's frame loop as one call for a host (Engine.RunFrame). No scenes, no
// rendering: a live GameObject's components get Update, then LateUpdate, once a frame.
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None, HideAndDontSave }

    public class Object
    {
        public HideFlags hideFlags { get; set; }

        // there are no scene loads here, so every object already outlives them.
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>a destroyed GameObject is no longer driven by the frame loop</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) GameObject.Live.Remove(go);
        }
    }

    public class Component : Object { }

    public class MonoBehaviour : Component { }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        // the name only labels the object in the engine's editor, which this stand-in lacks.
        public GameObject(string name) { Live.Add(this); }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            components.Add(c);
            return c;
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static int RoundToInt(float f) { return (int)System.Math.Round(f); }
    }

    /// <summary>the engine's frame loop, which the host calls once per frame</summary>
    public static class Engine
    {
        public static void RunFrame()
        {
            Time.frameCount++;
            Send("Update");
            Send("LateUpdate");
        }

        // by name, as the engine does: Runner's Update and LateUpdate are private.
        static void Send(string message)
        {
            foreach (var go in GameObject.Live.ToArray())
                foreach (var c in go.components)
                    c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
        }
    }
}
