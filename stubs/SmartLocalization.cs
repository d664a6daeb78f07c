// Stand-in for the SmartLocalization library's LanguageManager: the interface strings of each
// language are read from Resources/lang/<code>.txt, one "key=value" a line.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization {
    /// <summary>
    /// ChangeLanguage splits each line at its first '=', so a value may hold '=' and a line
    /// starting with '=' is skipped.
    /// </summary>
    public class LanguageManager {
        static LanguageManager instance;
        Dictionary<string, string> strings = new Dictionary<string, string>();

        public static LanguageManager Instance => instance ?? (instance = new LanguageManager());
        public static bool HasInstance => instance != null;

        public event Action<LanguageManager> OnChangeLanguage;

        public void ChangeLanguage(string code) {
            strings = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(Path.Combine(Resources.Folder, "lang", code + ".txt"))) {
                int eq = line.IndexOf('=');
                if (eq > 0) strings[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            OnChangeLanguage?.Invoke(this);
        }

        public string GetTextValue(string key) => strings.TryGetValue(key, out var v) ? v : null;
    }
}
