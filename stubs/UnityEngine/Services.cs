// Stand-in for the Unity engine (not Unity's code): logging, saved settings, resources, textures,
// sounds and renderers. There is no renderer and no sound: pictures and clips are only kept and named.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Application
    {
        static string path = Path.Combine(Directory.GetCurrentDirectory(), "persistentData");
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(path); return path; }
            // Unity's persistentDataPath is read-only; this one can be set to another folder,
            // which is then created on the next read.
            set => path = value;
        }
    }

    // Kept in a file in persistentDataPath, so that a second run finds what the first one saved.
    public static class PlayerPrefs
    {
        static string loaded;
        static Dictionary<string, JsonElement> values;

        static Dictionary<string, JsonElement> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (loaded != file)
            {
                loaded = file;
                values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
            }
            return values;
        }

        static void Set(string key, object value)
        {
            Values()[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(loaded, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) => Values().ContainsKey(key);
        public static string GetString(string key) =>
            Values().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty;
        public static int GetInt(string key) =>
            Values().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
    }

    // Reads the copy of Assets/Resources beside the program: pictures, sounds and texts by name, without extension.
    public static class Resources
    {
        static readonly string[] pictures = { ".png", ".jpg" }, sounds = { ".wav", ".mp3", ".ogg" };

        public static T Load<T>(string path) where T : Object =>
            Files(Path.GetDirectoryName(path), Path.GetFileName(path)).Select(Make<T>).FirstOrDefault(o => o != null);

        public static T[] LoadAll<T>(string folder) where T : Object =>
            Files(folder, "*").OrderBy(f => f, StringComparer.Ordinal).Select(Make<T>).Where(o => o != null).ToArray();

        static IEnumerable<string> Files(string folder, string name)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", folder ?? string.Empty);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*") : new string[0];
        }

        static T Make<T>(string file) where T : Object
        {
            string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            object made = null;
            if (pictures.Contains(ext) && (typeof(T) == typeof(Sprite) || typeof(T) == typeof(Texture2D)))
            {
                var texture = new Texture2D(1, 1) { name = name };
                texture.LoadImage(File.ReadAllBytes(file));
                made = typeof(T) == typeof(Texture2D) ? texture : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else if (sounds.Contains(ext) && typeof(T) == typeof(AudioClip)) made = new AudioClip { name = name };
            else if (!pictures.Contains(ext) && !sounds.Contains(ext) && typeof(T) == typeof(TextAsset))
                made = new TextAsset { name = name, text = File.ReadAllText(file) };
            if (made is Sprite sprite) sprite.name = name;
            return (T)made;
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Keeps the bytes; a PNG's header gives the size.
        public bool LoadImage(byte[] bytes)
        {
            data = bytes;
            // A JPG, or anything but a PNG, gives false and leaves the size unchanged, though its
            // bytes are still kept; Unity decodes JPG too and returns true.
            if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') return false;
            width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
            height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
            return true;
        }

        public byte[] EncodeToPNG() => data;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// Ignores rect and pivot and always keeps the whole texture, whereas Unity's Sprite.Create
        /// cuts the sprite to rect and places its pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = string.Empty };
    }

    public class Material
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [NonSerialized] Material own;
        public Material material => own ??= new Material();
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true once set, because nothing is played; in Unity it turns false when
        /// the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Gives the first enabled camera of any tag, whereas Unity's Camera.main looks for an
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIStyle
    {
        public RectOffset border;
        public int fontSize;
        public FontStyle fontStyle;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
