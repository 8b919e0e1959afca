// Stand-in for the rest of the Unity API that the game calls: Time, Debug, Application, PlayerPrefs (in memory,
// with a file the host can load and save), Screen, Input, Animator (parameters kept so they can be read),
// AudioSource, the asset types, Renderer (a blank box of some size in place of a mesh), Camera, ParticleSystem
// and TrailRenderer. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, realtimeSinceStartup;
        public static float timeScale = 1, fixedDeltaTime = 0.02f;

        internal static void Advance(float seconds) {
            unscaledDeltaTime = seconds;
            realtimeSinceStartup += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
        internal static void Reset() {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            timeScale = 1;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
        /// <summary>
        /// Draws nothing in this stub, while Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public static class Application
    {
        public static int loadedLevel;
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
    }

    public static class Input
    {
        static bool held, wasHeld, down, up;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always report false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        internal static void Set(Vector3 position, bool pressed) { mousePosition = position; held = pressed; }
        internal static void BeginFrame() {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static T Get<T>(string key, T fallback) => values.TryGetValue(key, out object v) && v is T t ? t : fallback;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() { values.Clear(); }

        // One line a key: its type (i, f or s), the key and the value, separated by tabs.
        internal static void Load(string path) {
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path)) {
                string[] p = line.Split('\t');
                if (p.Length < 3) continue;
                values[p[1]] = p[0] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture)
                             : p[0] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
            }
        }
        internal static void Save(string path) {
            var lines = new List<string>();
            foreach (var kv in values)
                lines.Add((kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + kv.Key + "\t"
                          + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
            File.WriteAllLines(path, lines);
        }
    }

    public class AudioClip : Object { }
    public class Sprite : Object { }
    public class Texture : Object { }
    public class RenderTexture : Texture
    {
        /// <summary>
        /// Width, height and depth are ignored and not stored here, unlike Unity's RenderTexture,
        /// which keeps them.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        public Vector3 size = Vector3.one;
        [SerializeField] Material[] sharedMaterials = { new Material() };
        bool instanced;

        public Bounds bounds {
            get {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
        // Reading material or materials gives this renderer its own copies, as in Unity.
        public Material material { get { return materials[0]; } set { sharedMaterials[0] = value; } }
        public Material[] materials {
            get {
                if (!instanced) {
                    for (int i = 0; i < sharedMaterials.Length; i++) sharedMaterials[i] = new Material(sharedMaterials[i]);
                    instanced = true;
                }
                return (Material[])sharedMaterials.Clone();
            }
            set { sharedMaterials = (Material[])value.Clone(); }
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>
        /// A name the controller never defined is simply stored and read back here, while Unity
        /// logs that the parameter does not exist.
        /// </summary>
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        // A trigger stays set until reset, as an unconsumed trigger does; GetBool reads it.
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called, while in Unity it turns false once the clip
        /// finishes.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { isPlaying = true; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        public static Camera main {
            get {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class TrailRenderer : Component
    {
        public float time;
    }
}
