// Stand-in for Unity: camera, canvas, assets, player prefs, input, time, logging and resources. No renderer.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Screen and world points are the same.</summary>
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            // Any Camera found is returned. Unity returns the first enabled camera tagged
            // MainCamera, or null when no camera has that tag.
            get { return FindObjectOfType<Camera>(); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>A rect spans sizeDelta around its transform's position.</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera and the pivot are ignored: the point is tested against a box centred on the
        /// position. Unity projects through the camera and uses the rect as its pivot places it.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
            return Math.Abs(local.x) <= rect.sizeDelta.x / 2 && Math.Abs(local.y) <= rect.sizeDelta.y / 2;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 offset = (Vector3)screenPoint - rect.position, scale = rect.lossyScale;
            localPoint = new Vector2(scale.x == 0 ? 0 : offset.x / scale.x, scale.y == 0 ? 0 : offset.y / scale.y);
            return true;
        }
    }

    /// <summary>A blank placeholder with a name and a size.</summary>
    public sealed class Sprite : Object
    {
        internal Vector2 size;

        public static Sprite Create(string name, Vector2 size)
        {
            return new Sprite { name = name, size = size };
        }
    }

    /// <summary>Every character has the same advance: half the font size.</summary>
    public sealed class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            // This always succeeds. Unity returns false for a character that is not yet in the
            // font's texture, and it takes the advance from the glyph.
            info = new CharacterInfo { advance = size / 2 };
            return true;
        }
    }

    public struct CharacterInfo
    {
        public int advance;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Clear()
        {
        }

        public void Play()
        {
            isPlaying = true;
        }
    }

    /// <summary>Nothing animates: Play records the state asked for.</summary>
    public sealed class Animator : Behaviour
    {
        internal string state;

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    /// <summary>Kept in memory; Save has nothing to write.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void Save()
        {
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Input
    {
        internal static bool mouseHeld;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseHeld;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }

    /// <summary>Writes to the standard error stream, as the engine's log.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }

        public static float fixedTime
        {
            // This is the same as time here. In Unity it is the time at which the latest
            // FixedUpdate began, which lags behind time.
            get { return time; }
        }
    }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Prefabs registered by the host under their paths; text assets read from Resources/ beside the program.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            registered.TryGetValue(path, out Object found);
            return found;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(TextAsset))
                return Load(path) as T;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } as T : null;
        }
    }
}
