// Plain stand-in for the Unity engine's PlayerPrefs, written for this project: int values kept in
// the text file PlayerPrefs.txt ("key=value" lines) under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> s_Values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        /// <summary>Read from the file on first use.</summary>
        private static Dictionary<string, int> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int eq = line.LastIndexOf('=');
                            int v;
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), out v))
                            {
                                s_Values[line.Substring(0, eq)] = v;
                            }
                        }
                    }
                }
                return s_Values;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            int v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            // SetInt only changes memory, and this is the one place the file is written; Unity
            // also writes its preferences to disk when the application quits, which this stub
            // never does.
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in Values)
            {
                lines.Add(kv.Key + "=" + kv.Value);
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>Forgets the cache; the file is read again on next use.</summary>
        internal static void ResetCache()
        {
            s_Values = null;
        }
    }
}
