// Stands in for the Unity engine's API: PlayerPrefs and JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Kept in one JSON file that the start names; every change is written at once.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values = new Dictionary<string, string>();
        private static string _path;

        public static void Open(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public static string GetString(string key) => _values.TryGetValue(key, out var value) ? value : "";
        public static float GetFloat(string key, float defaultValue) => _values.TryGetValue(key, out var value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        public static int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetString(string key, string value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        private static void Set(string key, string value)
        {
            _values[key] = value;
            if (_path != null)
            {
                File.WriteAllText(_path, JsonSerializer.Serialize(_values));
            }
        }
    }

    /// <summary>
    /// Public and [SerializeField] fields; enums as numbers. Objects are made without their
    /// constructor, as the engine makes them.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(Fields(obj.GetType()).ToDictionary(f => f.Name, f => f.GetValue(obj)));
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            var obj = RuntimeHelpers.GetUninitializedObject(typeof(T));
            using var document = JsonDocument.Parse(json);
            foreach (var field in Fields(typeof(T)))
            {
                if (document.RootElement.TryGetProperty(field.Name, out var value))
                {
                    field.SetValue(obj, value.Deserialize(field.FieldType));
                }
            }
            return (T)obj;
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            // Public fields marked [NonSerialized] are still written and read here, and private
            // [SerializeField] fields declared in a base class are not returned by GetFields.
            // Unity does the opposite on both: it skips the first and serializes the second.
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }
    }
}
