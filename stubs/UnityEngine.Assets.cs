// Stand-in for UnityEngine's assets and storage: Resources (prefabs, text, textures, sprites,
// audio clips, ScriptableObjects), JsonUtility (on Newtonsoft.Json), PlayerPrefs, and the audio,
// animation and sprite components that show them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D white;
        public static Texture2D whiteTexture { get { return white ??= new Texture2D { name = "white", width = 4, height = 4 }; } }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void ClearCache() { cache.Clear(); }

        public static Object Load(string path) { return Load<Object>(path); }

        /// <summary>The asset at the path (no extension) by its file kind, or null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var kind = typeof(T) == typeof(Object) ? null : typeof(T);
            var key = path + "|" + kind;
            if (cache.TryGetValue(key, out var cached)) return cached as T;
            var folder = Path.GetDirectoryName(Path.Combine(Root, path));
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"))
                : null;
            var asset = file == null ? null : LoadFile(file, kind);
            cache[key] = asset;
            return asset as T;
        }

        private static Object LoadFile(string file, Type kind)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".prefab":
                    return new GameObject(name, false) { prefabSpec = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(file)) };
                case ".txt":
                    return new TextAsset { name = name, text = File.ReadAllText(file) };
                case ".png":
                    var png = File.ReadAllBytes(file);
                    return new Texture2D { name = name, width = BigEndian(png, 16), height = BigEndian(png, 20) };
                case ".wav":
                    return LoadWav(file, name);
                case ".json":
                    if (kind == null || !typeof(ScriptableObject).IsAssignableFrom(kind)) return null;
                    var so = (ScriptableObject)Activator.CreateInstance(kind);
                    so.name = name;
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                    return so;
                default:
                    return null;
            }
        }

        private static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        private static AudioClip LoadWav(string file, string name)
        {
            var wav = File.ReadAllBytes(file);
            int byteRate = 1, dataSize = 0;
            for (var at = 12; at + 8 <= wav.Length; at += 8 + BitConverter.ToInt32(wav, at + 4))
            {
                var id = System.Text.Encoding.ASCII.GetString(wav, at, 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, at + 16);
                if (id == "data") dataSize = BitConverter.ToInt32(wav, at + 4);
            }
            return new AudioClip { name = name, length = (float)dataSize / byteRate };
        }

        /// <summary>
        /// Audio clips: every clip in the folder. Sprites: the texture sliced into the grid that its
        /// .meta file gives, named texture_n row-major from the top left.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite))
            {
                var texture = Load<Texture2D>(path);
                var grid = JObject.Parse(File.ReadAllText(Path.Combine(Root, path + ".png.meta")));
                int columns = (int)grid["columns"], rows = (int)grid["rows"];
                float w = texture.width / columns, h = texture.height / rows;
                return Enumerable.Range(0, columns * rows)
                    .Select(n => Sprite.Create(texture, new Rect(n % columns * w, texture.height - (n / columns + 1) * h, w, h), Vector2.zero))
                    .Select((s, n) => { s.name = texture.name + "_" + n; return s; })
                    .Cast<T>().ToArray();
            }
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).ToArray();
        }
    }

    /// <summary>Unity's JSON rules on Newtonsoft.Json: fields only, public or [SerializeField].</summary>
    public static class JsonUtility
    {
        private sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var fields = new List<MemberInfo>();
                for (var t = type; t != null && t.Namespace != "UnityEngine" && t != typeof(object); t = t.BaseType)
                {
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && Serializable(f.FieldType)));
                }
                return fields;
            }

            private static bool Serializable(Type t)
            {
                if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
                if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType) return false;
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.Attributes & TypeAttributes.Serializable) != 0;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (typeof(Object).IsAssignableFrom(objectType)) contract.Converter = new ReferenceConverter();
                return contract;
            }
        }

        /// <summary>A reference to another object is written as its name and left as it is on reading.</summary>
        private sealed class ReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return true; }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { writer.WriteValue(((Object)value).name); }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return existingValue;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj)
        {
            if (!(obj is Object)) return JsonConvert.SerializeObject(obj, Settings);
            var serializer = JsonSerializer.Create(Settings);
            var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(obj.GetType());
            var json = new JObject();
            foreach (var property in contract.Properties)
            {
                var value = property.ValueProvider.GetValue(obj);
                json[property.PropertyName] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
            }
            return json.ToString(Formatting.None);
        }

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, Settings); }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var serializer = JsonSerializer.Create(Settings);
            var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(objectToOverwrite.GetType());
            foreach (var entry in JObject.Parse(json))
            {
                var property = contract.Properties.GetClosestMatchProperty(entry.Key);
                if (property != null) property.ValueProvider.SetValue(objectToOverwrite, entry.Value.ToObject(property.PropertyType, serializer));
            }
        }
    }

    /// <summary>Kept in the JSON file that PLAYERPREFS_PATH names, read at first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> data;

        private static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "PlayerPrefs.json"; } }

        private static Dictionary<string, string> Data
        {
            get
            {
                return data ??= File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();
            }
        }

        internal static void Reload() { data = null; }

        public static string GetString(string key, string defaultValue) { return Data.TryGetValue(key, out var value) ? value : defaultValue; }
        public static void SetString(string key, string value) { Data[key] = value; }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented)); }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        /// <summary>True while looping, else until the delay and the clip's length have passed.</summary>
        public bool isPlaying
        {
            get { return playing && (loop || Time.unscaledTime < startTime + (clip == null ? 0f : clip.length)); }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            playing = true;
            startTime = Time.unscaledTime + delay;
        }

        public void Stop() { playing = false; }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { return isPlaying = true; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
    }
}
