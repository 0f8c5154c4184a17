// Stands in for part of the Unity engine: Application, PlayerPrefs (a JSON file), JsonUtility (System.Text.Json over fields), Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Application
    {
        // GAME_DATA_PATH if set, else <app folder>/data; read each time and created when missing.
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                {
                    p = Path.Combine(AppContext.BaseDirectory, "data");
                }
                Directory.CreateDirectory(p);
                return p;
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Data;
        static string s_File;
        static readonly object s_Lock = new object();

        static Dictionary<string, string> Data
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (s_Data == null || f != s_File)
                {
                    s_File = f;
                    s_Data = null;
                    try
                    {
                        if (File.Exists(f))
                        {
                            s_Data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f));
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs: unreadable " + f + ": " + e.Message);
                    }
                    s_Data = s_Data ?? new Dictionary<string, string>();
                }
                return s_Data;
            }
        }

        /// <summary>
        /// Every set writes the whole file at once through Save, unlike Unity, which keeps changes
        /// in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, string value)
        {
            lock (s_Lock)
            {
                Data[key] = value;
                Save();
            }
        }

        static bool Get(string key, char kind, out string value)
        {
            lock (s_Lock)
            {
                value = null;
                if (!Data.TryGetValue(key, out var s) || s.Length == 0 || s[0] != kind)
                {
                    return false;
                }
                value = s.Substring(1);
                return true;
            }
        }

        public static void SetInt(string key, int value) => Set(key, "i" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s" + value);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, 'i', out var s) ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, 'f', out var s) ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's', out var s) ? s : defaultValue;
        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return Data.ContainsKey(key);
            }
        }
        public static void Save()
        {
            lock (s_Lock)
            {
                var d = Data;
                File.WriteAllText(s_File, JsonSerializer.Serialize(d));
            }
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Modify } },
        };

        /// <summary>
        /// Fields that hold a UnityEngine.Object are left out of the JSON here, whereas Unity's
        /// JsonUtility writes such references as instance IDs.
        /// </summary>
        static void Modify(JsonTypeInfo ti)
        {
            if (ti.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            ti.Properties.Clear();
            foreach (var f in Assets.Fields(ti.Type))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                var fi = f;
                p.Get = o => fi.GetValue(o);
                p.Set = (o, v) => fi.SetValue(o, v);
                ti.Properties.Add(p);
            }
            var t = ti.Type;
            ti.CreateObject = () => Assets.Create(t);
        }

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_Options);
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, s_Options);
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output and standard error rather than to the Unity console and
        /// player log.
        /// </summary>
        public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
