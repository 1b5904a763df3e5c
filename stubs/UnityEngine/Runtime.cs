// Stand-in for the Unity engine's runtime services: Time, Screen, Input and Touch, Camera, Debug,
// Application, PlayerPrefs (in a file in the data folder), JsonUtility, SystemInfo, GUI, and the assets
// (Resources, TextAsset, Sprite, AudioClip, AudioSource, Animator, ParticleSystem, Renderer). Resources
// reads the game's Resources folder beside the build, after the assets the host registered; an
// AudioSource that plays prints a line naming its clip, standing in for the speaker.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920, while Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        float? fixedAspect;

        public float aspect { get { return fixedAspect ?? (float)Screen.width / Screen.height; } set { fixedAspect = value; } }

        public static Camera main {
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            // The projection is always orthographic and ignores the camera's rotation, with z
            // simply added to the camera's z. Unity honours perspective cameras and treats z as
            // distance along the view direction.
            return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// The context object is ignored, and LogWarning prints the same way as Log. Unity links
        /// the entry to the context and logs warnings at warning level.
        /// </summary>
        public static void Log(object message, Object context) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogException(Exception exception) { Console.WriteLine(exception); }
    }

    public static class Application
    {
        internal static string dataPath;

        public static string persistentDataPath {
            get { return Directory.CreateDirectory(dataPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData")).FullName; }
        }
    }

    public static class SystemInfo
    {
        // Made once for a data folder and kept in it: one data folder is one device.
        public static string deviceUniqueIdentifier {
            get {
                string path = Path.Combine(Application.persistentDataPath, "DeviceId");
                if (!File.Exists(path)) { File.WriteAllText(path, Guid.NewGuid().ToString("N")); }
                return File.ReadAllText(path);
            }
        }
    }

    // Kept in a file in the data folder, as Unity keeps them on the device across starts.
    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, float> Read()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, float>>(File.ReadAllText(FilePath)) : new Dictionary<string, float>();
        }

        public static float GetFloat(string key, float defaultValue) { return Read().TryGetValue(key, out float v) ? v : defaultValue; }

        public static void SetFloat(string key, float value)
        {
            Dictionary<string, float> values = Read();
            values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    // Public (or [SerializeField]) fields only, nested serializable classes, arrays and lists, as Unity does.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) { return (T)Read(typeof(T), doc.RootElement); }
        }

        static object Read(Type type, JsonElement e)
        {
            if (type == typeof(string)) { return e.ValueKind == JsonValueKind.Null ? null : e.GetString(); }
            if (type == typeof(bool)) { return e.GetBoolean(); }
            if (type.IsEnum) { return Enum.ToObject(type, e.GetInt32()); }
            if (type.IsPrimitive) { return Convert.ChangeType(e.GetDouble(), type); }
            if (type.IsArray) {
                var items = e.EnumerateArray().Select(x => Read(type.GetElementType(), x)).ToList();
                Array a = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) { a.SetValue(items[i], i); }
                return a;
            }
            if (typeof(IList).IsAssignableFrom(type)) {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in e.EnumerateArray()) { list.Add(Read(type.GetGenericArguments()[0], x)); }
                return list;
            }
            object obj = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                if (f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) { continue; }
                if (e.TryGetProperty(f.Name, out JsonElement v)) { f.SetValue(obj, Read(f.FieldType, v)); }
            }
            return obj;
        }
    }

    public enum TextAnchor { UpperLeft }
    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    // Labels drawn in the frame's OnGUI are kept for the host to print.
    public static class GUI
    {
        /// <summary>
        /// The position and style are ignored, and only the text is kept.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Host.GuiLabels.Add(text); }
    }

    public class TextAsset : Object { public string text { get; internal set; } }

    public class Sprite : Object { public Rect rect { get; internal set; } }

    public class AudioClip : Object { }

    public static class Resources
    {
        static readonly string[] extensions = { ".json", ".txt", ".tmx", ".xml", ".png", ".wav" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!Engine.assets.TryGetValue(path, out Object asset) && !Engine.resources.TryGetValue(path, out asset)) {
                string file = extensions.Select(x => Path.Combine(AppContext.BaseDirectory, "Resources", path + x)).FirstOrDefault(File.Exists);
                if (file == null) { return null; }
                asset = Read(file);
                asset.name = Path.GetFileName(path);
                Engine.resources[path] = asset;
            }
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        static Object Read(string file)
        {
            switch (Path.GetExtension(file)) {
                case ".png":
                    byte[] b = File.ReadAllBytes(file);
                    Func<int, int> at = i => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
                    return new Sprite { rect = new Rect(0, 0, at(16), at(20)) };
                case ".wav": return new AudioClip();
                default: return new TextAsset { text = File.ReadAllText(file) };
            }
        }

        public static ResourceRequest LoadAsync(string path)
        {
            var request = new ResourceRequest();
            Engine.nextFrame.Add(() => { request.asset = Load(path); request.isDone = true; });
            return request;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public float spatialBlend;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) { return; }
            // isPlaying stays true until Stop, even for a clip that is not looped. Unity clears it
            // when the clip ends.
            isPlaying = true;
            Debug.Log(string.Format("[sound] {0} (volume {1:0.##}{2})", clip.name, volume, loop ? ", looped" : ""));
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            Debug.Log(string.Format("[sound] {0} (volume {1:0.##})", clip.name, volume * volumeScale));
        }

        public void Stop() { isPlaying = false; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) { return state == name; }
    }

    public class Animator : Behaviour
    {
        string state;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void Play(string stateName) { state = stateName; }
        /// <summary>
        /// Stored bools never drive transitions, so the state changes only through Play. The layer
        /// index passed to GetCurrentAnimatorStateInfo is also ignored. Unity runs its state
        /// machine on these parameters.
        /// </summary>
        public void SetBool(string name, bool value) { bools[name] = value; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, whereas Unity stops a non-looping system after its
        /// duration.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    // A unit cube mesh under the object's transform.
    public class Renderer : Component
    {
        /// <summary>
        /// Rotation is ignored, so the box is the position with lossyScale as size. Unity gives the
        /// box enclosing the rotated mesh.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
}
