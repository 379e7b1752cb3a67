// Stand-in for Unity's PlayerPrefs, Resources and JsonUtility, on the files beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Saved keys, kept in PlayerPrefs.txt in the working directory so they last between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// These keys live in a tab-separated PlayerPrefs.txt in the working directory, unlike
        /// Unity, which keeps them in a per-platform store such as the registry.
        /// </summary>
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, string> _values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    if (File.Exists(FileName))
                    {
                        foreach (var line in File.ReadAllLines(FileName))
                        {
                            var parts = line.Split('\t');
                            _values[parts[0]] = parts[1];
                        }
                    }
                }

                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var value) && int.TryParse(value, out var number) ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Every set rewrites the file at once, unlike Unity, which holds changes in memory
            // until PlayerPrefs.Save or quit.
            Save();
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Save()
        {
            File.WriteAllLines(FileName, Values.Select(pair => pair.Key + "\t" + pair.Value));
        }
    }

    /// <summary>
    /// Loads assets from the Resources folder beside the program, by path without extension.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var folder = Path.GetDirectoryName(full);
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(full) + ".*").FirstOrDefault()
                : null;
            if (file == null)
                return null;
            Object asset = null;
            // Only TextAsset and Sprite are built here, so any other type gives null even when the
            // file exists, unlike Unity, which loads any asset type.
            if (typeof(T) == typeof(TextAsset))
                asset = new TextAsset { text = File.ReadAllText(file) };
            else if (typeof(T) == typeof(Sprite))
                asset = new Sprite();
            if (asset != null)
                asset.name = Path.GetFileName(full);
            return (T)asset;
        }
    }

    /// <summary>
    /// Reads JSON into the public fields of a class.
    /// </summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }
}
