// Stand-in for the Unity engine: assets (Sprite, Material), renderers, Resources.Load, JsonUtility and the Inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped in this stub, while Unity's HeaderAttribute keeps it in its
        /// public header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped in this stub, while Unity's RangeAttribute keeps them in its
        /// public min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    /// <summary> A placeholder image: it has a name and nothing to draw. </summary>
    public class Sprite : Object
    {
        /// <summary>
        /// This stub lets a Sprite be made with a public constructor from a name alone, while Unity
        /// makes sprites through Sprite.Create or from imported assets.
        /// </summary>
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material m_Material;
        public Material material
        {
            // With no material set, this stub makes a fresh white Material named after the
            // renderer, while Unity copies the renderer's shared material and names the copy after
            // that material.
            get { return m_Material ?? (m_Material = new Material { name = name + " (Instance)" }); }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    /// <summary> Loads placeholder images from &lt;dataPath&gt;/Resources/&lt;path&gt;.&lt;image extension&gt; as Sprites; null when missing. </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static readonly string[] s_Images = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".bmp", ".gif" };

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(Engine.DataPath, "Resources", Path.GetDirectoryName(path) ?? ""), stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, stem + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != stem || Array.IndexOf(s_Images, Path.GetExtension(file).ToLowerInvariant()) < 0) continue;
                if (!s_Loaded.TryGetValue(file, out Object asset)) s_Loaded[file] = asset = new Sprite(stem);
                if (asset is T found) return found;
            }
            return null;
        }
    }

    /// <summary> Unity's JSON rules: public and [SerializeField] fields of [Serializable] types, keys matched by exact name, no properties, no dictionaries, enums as numbers. </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            StringWriter sw = new StringWriter();
            using (JsonTextWriter writer = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                Write(obj, obj.GetType(), 0).WriteTo(writer);
            return sw.ToString();
        }

        static JToken Write(object value, Type type, int depth)
        {
            if (type == typeof(string)) return new JValue((string)value ?? "");
            if (type.IsEnum) return new JValue(Convert.ToInt64(value));
            if (type.IsPrimitive) return new JValue(value);
            Type item = Serialization.ElementType(type);
            JArray array = new JArray();
            if (item != null)
            {
                if (value != null) foreach (object v in (IList)value) array.Add(Write(v, item, depth));
                return array;
            }
            JObject json = new JObject();
            if (value == null && depth < 10) value = Activator.CreateInstance(type, true);
            if (value != null)
                foreach (FieldInfo f in Serialization.Fields(type))
                    if (!typeof(Object).IsAssignableFrom(Serialization.ElementType(f.FieldType) ?? f.FieldType))
                        json.Add(f.Name, Write(f.GetValue(value), f.FieldType, depth + 1));
            return json;
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            object obj = Activator.CreateInstance(typeof(T), true);
            JToken token;
            try { token = JToken.Parse(json); }
            catch (JsonException) { throw new ArgumentException("JSON parse error: Invalid value."); }
            if (!(token is JObject)) throw new ArgumentException("JSON must represent an object type.");
            Read(token, typeof(T), obj);
            return (T)obj;
        }

        static object Read(JToken token, Type type, object existing)
        {
            if (type.IsEnum) return Enum.ToObject(type, token.Value<long>());
            if (type.IsPrimitive || type == typeof(string)) return token.ToObject(type);
            Type item = Serialization.ElementType(type);
            if (item != null)
            {
                if (!(token is JArray array)) return existing;
                IList list = type.IsArray ? Array.CreateInstance(item, array.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < array.Count; i++)
                {
                    object v = Read(array[i], item, null);
                    if (type.IsArray) list[i] = v; else list.Add(v);
                }
                return list;
            }
            if (!(token is JObject json) || typeof(Object).IsAssignableFrom(type)) return existing;
            // as Unity's serializer, a class without a parameterless constructor is made without calling one
            object obj = existing ?? (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
            foreach (FieldInfo f in Serialization.Fields(type))
            {
                JProperty p = json.Property(f.Name, StringComparison.Ordinal);
                if (p != null && p.Value.Type != JTokenType.Null) f.SetValue(obj, Read(p.Value, f.FieldType, f.GetValue(obj)));
            }
            return obj;
        }
    }
}
