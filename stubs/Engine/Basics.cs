// Stand-in for the engine's value types and services (UnityEngine): vectors, colours, Mathf,
// Random, Time, Debug to standard output, blank Sprite/AudioClip/Texture placeholders, a
// SpriteRenderer, an AudioSource that records and prints what plays, an Animator that keeps its
// parameters, PlayerPrefs in a file, Resources from a folder on disk, SystemInfo and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    /// <summary>Kept as its Euler angles, which is all the scripts read and write.</summary>
    [Serializable]
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity { get { return new Quaternion(); } }
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color Lerp(Color x, Color y, float t)
        {
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Abs(float f) { return Math.Abs(f); }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Debug
    {
        public static bool Quiet = Environment.GetEnvironmentVariable("ENGINE_QUIET") == "1";
        private static readonly object s_lock = new object();

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("[warning] ", message); }
        public static void LogWarning(object message, Object context) { Write("[warning] ", message); }
        public static void LogError(object message) { Write("[error] ", message); }

        private static void Write(string prefix, object message)
        {
            if (Quiet) return;
            lock (s_lock) Console.WriteLine("[log] " + prefix + message);
        }
    }

    /// <summary>A blank placeholder that carries only its name.</summary>
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { name = texture != null ? texture.name : "sprite" };
        }
    }

    public class Texture2D : Object
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { }
    }

    /// <summary>A blank placeholder that carries only its name.</summary>
    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public int sortingOrder;
        public Vector2 size = new Vector2(1, 1);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        /// <summary>Not in the engine's API: what played, latest last.</summary>
        public readonly List<string> Played = new List<string>();
        public bool IsPaused { get; private set; }

        public void Play() { Record(clip); }
        public void PlayOneShot(AudioClip oneShot) { Record(oneShot); }
        public void Stop() { }
        public void Pause() { IsPaused = true; }
        public void UnPause() { IsPaused = false; }

        private void Record(AudioClip played)
        {
            string entry = (played != null ? played.name : "(none)") + " @" + volume.ToString("0.##");
            Played.Add(entry);
            Debug.Log("[sound] " + gameObject.name + ": " + entry);
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { _parameters[name] = value; }
    }

    [Serializable]
    public class Keyframe
    {
        public float time, value;
        public Keyframe() { }
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float t = (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * t;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_values;
        private static string s_path;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null || s_path != Engine.PlayerPrefsPath)
                {
                    s_path = Engine.PlayerPrefsPath;
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(s_path))
                    {
                        foreach (var pair in System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_path)))
                            s_values[pair.Key] = pair.Value;
                    }
                }
                return s_values;
            }
        }

        private static void Write(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(s_path, System.Text.Json.JsonSerializer.Serialize(s_values));
        }

        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Write(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Write(key, value.ToString()); }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static void SetFloat(string key, float value) { Write(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null || !typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Engine.DeviceId; } }
    }

    public enum RuntimePlatform
    {
        OSXPlayer, IPhonePlayer, Android, LinuxPlayer, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM, tvOS
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    }
}
