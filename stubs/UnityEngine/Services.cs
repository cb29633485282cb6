// Stand-in of the Unity engine: time, logging, application, screen, PlayerPrefs (kept in a file),
// Resources (blank placeholder prefabs, clips from the Resources folder), clipboard, random, and
// the asset and component types the scripts use (sprites, textures, audio, animation, camera,
// polygon collider).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Supplies the clock, console logging, settings and asset loading that scripts use outside
    /// Unity. Time has internal setters, PlayerPrefs reads its file on first access and holds
    /// changes in memory until Save, and Resources caches each load by type and path. Media types
    /// only record sizes, lengths and flags, and log what would play.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        static readonly object gate = new object();

        static void Write(string line)
        {
            lock (gate)
                Console.WriteLine(line);
        }

        public static void Log(object message) { Write(message?.ToString() ?? "Null"); }
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogException(Exception e) { Write("Exception: " + e); }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>Reachable unless a test sets it.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The browser's stand-in: prints the address.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>Settings of the stand-in (a phone in landscape by default).</summary>
        public static int width = 1334;
        public static int height = 750;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) { return minInclusive >= maxExclusive ? minInclusive : random.Next(minInclusive, maxExclusive); }
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive); }
    }

    /// <summary>Player preferences, kept in a JSON file whose path is a setting of the stand-in;
    /// Save writes it.</summary>
    public static class PlayerPrefs
    {
        static string path = Path.Combine(Path.GetTempPath(), "garden-playerprefs.json");
        static Dictionary<string, JsonElement> values;

        public static string FilePath
        {
            get { return path; }
            set { path = value; values = null; }
        }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Loads from the Resources folder (its path a setting): a prefab is a blank
    /// placeholder object; audio clips are the files of a folder.</summary>
    public static class Resources
    {
        public static string Root = "Resources";
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Clear() { loaded.Clear(); }

        public static Object Load(string path) { return Load<GameObject>(path); }

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            // Unity returns null for a path with no asset; here a non-audio load yields a blank
            // GameObject, so the result is null only when T is not GameObject.
            if (!loaded.TryGetValue(key, out Object o))
            {
                if (typeof(T) == typeof(AudioClip))
                {
                    string[] files = Directory.Exists(Path.Combine(Root, Path.GetDirectoryName(path)))
                        ? Directory.GetFiles(Path.Combine(Root, Path.GetDirectoryName(path)), Path.GetFileName(path) + ".*") : new string[0];
                    o = files.Length > 0 ? AudioClip.FromFile(files[0]) : null;
                }
                else
                    o = new GameObject(Path.GetFileName(path), false) { isAsset = true };
                loaded[key] = o;
            }
            return o as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    T item = Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)));
                    if (item != null)
                        list.Add(item);
                }
            }
            return list.ToArray();
        }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        internal bool Decode(byte[] data)
        {
            // PNG: the size stands in the IHDR chunk; JPEG: in the first SOFn segment.
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16);
                height = BigEndian(data, 20);
                return true;
            }
            for (int i = 2; data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                int marker = data[i + 1], length = data[i + 2] << 8 | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = data[i + 5] << 8 | data[i + 6];
                    width = data[i + 7] << 8 | data[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
    }

    public static class ImageConversion
    {
        /// <summary>
        /// Unity decodes the pixels; here only width and height change.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data) { return data != null && tex.Decode(data); }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // rect and pivot are ignored, unlike Unity.
            return new Sprite { texture = texture, name = texture != null ? texture.name : "" };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A clip from a WAV file: its length from the header.</summary>
        internal static AudioClip FromFile(string file)
        {
            byte[] d = File.ReadAllBytes(file);
            float seconds = 0;
            if (d.Length >= 44 && d[0] == 'R' && d[8] == 'W')
            {
                int channels = BitConverter.ToInt16(d, 22), rate = BitConverter.ToInt32(d, 24), bits = BitConverter.ToInt16(d, 34);
                for (int i = 12; i + 8 <= d.Length; i += 8 + BitConverter.ToInt32(d, i + 4))
                    if (d[i] == 'd' && d[i + 1] == 'a' && d[i + 2] == 't' && d[i + 3] == 'a')
                        seconds = BitConverter.ToInt32(d, i + 4) / (float)(channels * rate * bits / 8);
            }
            return new AudioClip { name = Path.GetFileNameWithoutExtension(file), length = seconds };
        }
    }

    /// <summary>Keeps clip, volume, loop and playing state and logs what plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        /// <summary>
        /// playOnAwake is only stored: nothing plays on wake, as Unity would.
        /// </summary>
        public bool playOnAwake = true;
        bool playing;
        float endsAt;

        public bool isPlaying { get { return playing && (loop && clip != null || Time.time < endsAt); } }

        public void Play()
        {
            if (clip == null)
                return;
            playing = true;
            endsAt = Time.time + clip.length;
            Debug.Log("Audio: play " + clip.name + (loop ? " (loop)" : "") + " volume " + volume);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            playing = true;
            endsAt = Math.Max(endsAt, Time.time + oneShot.length);
            Debug.Log("Audio: one shot " + oneShot.name + " volume " + volume);
        }

        public void Stop() { playing = false; }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// The flag stays true until Stop, where Unity's turns false at the clip's end.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>An orthographic camera looking at the canvas: screen pixels to world units.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = orthographicSize / (Screen.height / 2f);
            Vector3 origin = transform.position;
            return new Vector3(origin.x + (position.x - Screen.width / 2f) * unit, origin.y + (position.y - Screen.height / 2f) * unit, position.z);
        }
    }

    public class PolygonCollider2D : Behaviour
    {
        public Vector2[] points = new Vector2[0];

        /// <summary>Whether a world point lies inside the polygon (points are relative to the object).</summary>
        public bool OverlapPoint(Vector2 point)
        {
            // Only the position is subtracted; Unity also applies rotation, scale and the
            // collider's offset.
            Vector2 p = point - (Vector2)transform.position;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > p.y) != (points[j].y > p.y)
                    && p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }
    }
}
