/*
 * Stand-in for the Unity engine: time, logging, saved preferences, input, the camera, layers and
 * tags (read from ProjectSettings/TagManager.asset), random numbers and the drawing calls, which
 * draw nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledTime;
        internal static float fixedTime;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float deltaTime => Engine.inFixedStep ? fixedDeltaTime : unscaledDeltaTime * timeScale;
        public static float time => Engine.inFixedStep ? fixedTime : scaledTime;

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            unscaledDeltaTime = unscaledDelta;
            scaledTime += unscaledDelta * timeScale;
        }

        internal static void Reset()
        {
            scaledTime = fixedTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => LogError($"{exception.GetType().Name}: {exception.Message}");
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
        public static void Save() { }
    }

    public static class Application
    {
        public static void Quit() => Engine.quitRequested = true;
    }

    /// <summary>
    /// A keyboard whose keys the host presses and releases (w, a, s, d, up, down, left, right,
    /// space), and a mouse position the host sets, in screen pixels.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<string> keysDown = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(string key, bool down)
        {
            if (down) keysDown.Add(key);
            else keysDown.Remove(key);
        }

        internal static bool IsDown(string key) => keysDown.Contains(key);

        // Unity's default axes: a/left and d/right, s/down and w/up.
        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Horizontal" => Axis("d", "right") - Axis("a", "left"),
            "Vertical" => Axis("w", "up") - Axis("s", "down"),
            _ => throw new ArgumentException($"Input Axis {axisName} is not setup.")
        };

        private static float Axis(string key, string arrow) => IsDown(key) || IsDown(arrow) ? 1f : 0f;

        internal static void Reset()
        {
            keysDown.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>An orthographic camera looking down the z axis.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(
                Screen.width * (0.5f + offset.x / (2f * orthographicSize * aspect)),
                Screen.height * (0.5f + offset.y / (2f * orthographicSize)),
                offset.z);
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(TagManager.Layers, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    /// <summary>Reads the tags and layers from ProjectSettings/TagManager.asset, as Unity does.</summary>
    internal static class TagManager
    {
        private static readonly string[] builtInTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
        private static string[] tags;
        private static string[] layers;

        internal static string[] Layers { get { Load(); return layers; } }

        internal static string CheckTag(string tag)
        {
            Load();
            if (!builtInTags.Contains(tag) && !tags.Contains(tag)) throw new UnityException($"Tag: {tag} is not defined.");
            return tag;
        }

        private static void Load()
        {
            if (tags != null) return;
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ProjectSettings", "TagManager.asset"))) dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
            string[] lines = File.ReadAllLines(Path.Combine(dir, "ProjectSettings", "TagManager.asset"));
            tags = List(lines, "  tags:");
            layers = List(lines, "  layers:");
        }

        // The "- name" entries under a heading; an empty entry is an unnamed layer.
        private static string[] List(string[] lines, string heading) =>
            lines.SkipWhile(l => l != heading).Skip(1).TakeWhile(l => l.StartsWith("  -")).Select(l => l.Substring(3).Trim()).ToArray();
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => minInclusive < maxExclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
        public static float value => (float)generator.NextDouble();
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    /// <summary>Editor drawing: the stand-in draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
