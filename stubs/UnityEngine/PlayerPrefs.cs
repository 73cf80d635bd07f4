// Stand-in for the Unity engine's PlayerPrefs: in memory, loaded from and saved to a file in persistentDataPath; thread-safe (stubs/UnityEngine, engine core).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity's PlayerPrefs also has DeleteAll, and this stub does not.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";

        private static readonly object s_lock = new object();
        private static Dictionary<string, object> s_values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    string path = FilePath;
                    if (File.Exists(path))
                    {
                        Dictionary<string, object> loaded = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path));
                        if (loaded != null)
                        {
                            s_values = loaded;
                        }
                    }
                }
                return s_values;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_lock)
            {
                object value;
                if (Values.TryGetValue(key, out value) && value is long)
                {
                    return (int)(long)value;
                }
                return defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (s_lock)
            {
                Values[key] = (long)value;
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_lock)
            {
                object value;
                if (Values.TryGetValue(key, out value) && value is double)
                {
                    return (float)(double)value;
                }
                return defaultValue;
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_lock)
            {
                Values[key] = (double)value;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (s_lock)
            {
                object value;
                if (Values.TryGetValue(key, out value) && value is string)
                {
                    return (string)value;
                }
                return defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_lock)
            {
                Values[key] = value ?? string.Empty;
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_lock)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_lock)
            {
                Values.Remove(key);
            }
        }

        /// <summary>
        /// The file is written only when Save is called. Unity also writes its preferences to disk
        /// when the application quits, but values this stub has not saved are lost at exit.
        /// </summary>
        public static void Save()
        {
            lock (s_lock)
            {
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
            }
        }
    }
}
