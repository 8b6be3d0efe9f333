// Stand-in for Unity's value types, logging, PlayerPrefs, Application and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        /// <summary>
        /// Compares exactly; Unity's Color == treats colours whose difference is below a tiny
        /// epsilon as equal.
        /// </summary>
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
    }

    public struct Vector3
    {
        public static Vector3 zero;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
        /// <summary>
        /// A fixed value that never changes, whereas Unity reports the device's current
        /// reachability.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class PlayerPrefs
    {
        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> prefs;
        static Dictionary<string, string> all => prefs ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public static int GetInt(string key) => int.TryParse(GetString(key), out int i) ? i : 0;
        public static void SetInt(string key, int value) => all[key] = value.ToString();
        public static string GetString(string key) => all.TryGetValue(key, out string s) ? s : "";
        public static void SetString(string key, string value) => all[key] = value;
        public static bool HasKey(string key) => all.ContainsKey(key);
        public static void DeleteAll() => all.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(all));
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>
        /// Reads raw files from a Resources folder beside the executable: .wav files become empty
        /// AudioClips and every other file becomes a TextAsset, unlike Unity's imported assets.
        /// </summary>
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            List<Object> found = new List<Object>();
            if (!Directory.Exists(dir)) return found.ToArray();
            foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Order())
            {
                Object o = Path.GetExtension(f) == ".wav" ? new AudioClip() : new TextAsset { text = File.ReadAllText(f) };
                o.name = Path.GetFileNameWithoutExtension(f);
                if (type.IsInstanceOfType(o)) found.Add(o);
            }
            return found.ToArray();
        }

        public static T Load<T>(string path) where T : Object =>
            (T)LoadAll(Path.GetDirectoryName(path), typeof(T)).FirstOrDefault(o => o.name == Path.GetFileName(path));
    }
}
