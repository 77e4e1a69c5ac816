// Stand-in for Unity's runtime services (UnityEngine): Time, Input, Screen, Debug, PlayerPrefs kept
// in a JSON file, Application.CaptureScreenshot, WWW/WWWForm as a real HTTP POST, and the plain
// component holders the game reads and writes (lights, audio, animation, bodies, meshes, UI).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        internal static int frameCount;
    }

    public enum KeyCode
    {
        LeftArrow,
        RightArrow
    }

    /// <summary>Set by the host for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static bool mouseDown;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static void PressKey(KeyCode key) => keys.Add(key);

        public static void PressMouse(Vector3 position)
        {
            mouseDown = true;
            mousePosition = position;
        }

        internal static void Clear()
        {
            keys.Clear();
            mouseDown = false;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("warning: " + message);

        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    /// <summary>Kept in a JSON file whose path is PLAYERPREFS_PATH (default playerprefs.json).</summary>
    public static class PlayerPrefs
    {
        static string loadedPath;
        static Dictionary<string, JsonElement> values;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (loadedPath != Path)
                {
                    loadedPath = Path;
                    values = File.Exists(Path)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() => File.WriteAllText(Path, JsonSerializer.Serialize(Values));
    }

    public static class Application
    {
        // A 1x1 grey PNG: the stand-in renders nothing.
        static readonly byte[] blank = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==");

        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(filename, blank);
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    /// <summary>Posts the form at once and is done before the next frame.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };

        public string error;
        public string text = "";

        public WWW(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public override bool keepWaiting => false;

        /// <summary>Holds nothing native here: the response is read in the constructor.</summary>
        public void Dispose()
        {
        }
    }

    public class Light : Behaviour
    {
        public int cullingMask = -1;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public AudioClip lastPlayed;

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip) => lastPlayed = clip;
    }

    /// <summary>Records the clip asked for; nothing plays, so isPlaying stays false.</summary>
    public class Animation : Behaviour
    {
        public string lastPlayed;
        public bool isPlaying => false;

        public bool Play(string animation)
        {
            lastPlayed = animation;
            return true;
        }

        public void PlayQueued(string animation) => lastPlayed = animation;
    }

    public enum ForceMode
    {
        Force,
        Impulse
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous,
        ContinuousDynamic
    }

    /// <summary>Only holds values: an impulse adds to the velocity, nothing moves.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic = true;
        public CollisionDetectionMode collisionDetectionMode;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

        public void AddTorque(float x, float y, float z, ForceMode mode) => angularVelocity += new Vector3(x, y, z);
    }

    public class Collider : Component
    {
        public bool isTrigger = true;
    }

    public class BoxCollider : Collider
    {
    }

    public class PhysicMaterial : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
    }

    public class Texture2D : Object
    {
    }

    public class GUISkin : Object
    {
    }

    /// <summary>Draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}
