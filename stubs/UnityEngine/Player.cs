// A plain stand-in for the Unity engine: input, screen, camera, art, Application, Debug and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { None, Escape }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    // The host sets the input for one frame; the frame clears it.
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static Vector3 mousePosition;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void SetTouches(params Touch[] value) => touches = value;
        internal static void Clear()
        {
            keysDown.Clear();
            touches = new Touch[0];
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 720 here, while Unity reports the real window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public float aspect => (float)Screen.width / Screen.height;
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.tag == "MainCamera");

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            // This assumes an orthographic camera with no rotation; Unity also applies the
            // camera's rotation and its perspective projection.
            return new Vector3((world.x - p.x) / (2 * orthographicSize * aspect) + 0.5f, (world.y - p.y) / (2 * orthographicSize) + 0.5f, world.z - p.z);
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Sprite(string name, Rect rect = default) { this.name = name; this.rect = rect; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
        public Vector2 size;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize = 13;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
        /// <summary>
        /// This stub only prints the address, where Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Opening " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
    }

    // Strings kept in memory and in a file in the working folder, read on first use.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.json";
        static Dictionary<string, string> prefs;
        /// <summary>
        /// Values are kept in a JSON file in the working folder, where Unity uses platform storage.
        /// </summary>
        static Dictionary<string, string> Prefs => prefs ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        internal static void Reload() => prefs = null;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(Prefs));
        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }
    }
}
