// Stand-in for PreviewLabs.PlayerPrefs (PreviewLabs' file-based PlayerPrefs): keys and values kept in memory and written to a file in Application.persistentDataPath by Flush or Save.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace PreviewLabs
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";

        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        // The file the values were read from; read again when persistentDataPath changes.
        private static string _loadedPath;

        // The value, or null when the key is missing.
        public static string GetString(string key)
        {
            string value;
            return Values().TryGetValue(key, out value) ? value : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string text = GetString(key);
            int value;
            return text != null && int.TryParse(text, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values()[key] = value;
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value.ToString();
        }

        public static void Flush()
        {
            Dictionary<string, string> values = Values();
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (pair.Value != null)
                {
                    text.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_loadedPath));
            File.WriteAllText(_loadedPath, text.ToString());
        }

        public static void Save()
        {
            Flush();
        }

        private static Dictionary<string, string> Values()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (path != _loadedPath)
            {
                _loadedPath = path;
                _values.Clear();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0)
                        {
                            _values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
            }
            return _values;
        }

        // One entry a line: key, a tab, value; backslash, tab and line breaks are escaped.
        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder result = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    c = s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i];
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
