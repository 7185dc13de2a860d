// Stand-in for I2 Localization (I2.Loc: LocalizationManager, ResourceManager), not the asset: the
// terms table is the CSV file Resources/I2Languages.csv beside the game (header `Key,<language>,...`,
// a term keyed "Category/Name"), read once on first use; the current language is kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string PrefsKey = "I2 Language";
        static List<string> languages;
        static Dictionary<string, string[]> terms;
        static List<string> order;

        static readonly Dictionary<string, string> codes = new Dictionary<string, string>
        {
            { "English", "en" }, { "German", "de" }, { "Dutch", "nl" }, { "French", "fr" }, { "Spanish", "es" }, { "Swedish", "sv" }
        };

        public static string CurrentLanguage
        {
            get
            {
                Load();
                string l = PlayerPrefs.GetString(PrefsKey, "English");
                return languages.Contains(l) ? l : languages[0];
            }
            set
            {
                Load();
                // The stub only stores the chosen name, while setting CurrentLanguage in I2
                // Localization also re-localizes the text already on screen.
                if (languages.Contains(value)) PlayerPrefs.SetString(PrefsKey, value);
                else Debug.LogWarning("I2: unknown language " + value);
            }
        }

        public static string CurrentLanguageCode { get { return CodeOf(CurrentLanguage); } }
        static string CodeOf(string language)
        {
            return codes.TryGetValue(language, out var c) ? c : language.Substring(0, Math.Min(2, language.Length)).ToLowerInvariant();
        }

        /// <summary>
        /// Always false in this stub; I2 Localization returns true when the current language is
        /// written right to left, such as Arabic or Hebrew.
        /// </summary>
        public static bool IsRight2Left { get { return false; } }

        /// <summary>The languages of the terms table, in its column order.</summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true) { Load(); return new List<string>(languages); }
        public static string GetLanguageCode(string language) { return CodeOf(language); }

        /// <summary>The term's text in the current language (or overrideLanguage); null when the term is unknown.</summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Load();
            // FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters and
            // localParametersRoot are ignored here, whereas I2 Localization uses them to reshape
            // right-to-left text and to fill in term parameters.
            if (Term == null || !terms.TryGetValue(Term, out var row)) return null;
            int i = languages.IndexOf(overrideLanguage ?? CurrentLanguage);
            string text = i >= 0 && i < row.Length ? row[i] : null;
            return string.IsNullOrEmpty(text) && row.Length > 0 ? row[0] : text;
        }

        public static string GetTranslation(string Term) { return GetTermTranslation(Term); }

        /// <summary>The full keys ("Category/Name") of the terms in the category; every key for null or "".</summary>
        public static List<string> GetTermsList(string Category = null)
        {
            Load();
            if (string.IsNullOrEmpty(Category)) return order.ToList();
            return order.Where(k => k.LastIndexOf('/') > 0 && k.Substring(0, k.LastIndexOf('/')) == Category).ToList();
        }

        static void Load()
        {
            if (terms != null) return;
            languages = new List<string>();
            terms = new Dictionary<string, string[]>();
            order = new List<string>();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
            if (!File.Exists(path))
            {
                Debug.LogWarning("I2: no terms table at " + path);
                languages.Add("English");
                return;
            }
            var rows = ParseCsv(File.ReadAllText(path, Encoding.UTF8));
            if (rows.Count == 0) { languages.Add("English"); return; }
            languages.AddRange(rows[0].Skip(1).Select(l => l.Trim()));
            foreach (var r in rows.Skip(1))
            {
                if (r.Count == 0 || r[0].Length == 0) continue;
                if (!terms.ContainsKey(r[0])) order.Add(r[0]);
                terms[r[0]] = r.Skip(1).ToArray();
            }
        }

        /// <summary>Reads CSV rows: comma-separated fields, quoted fields may hold commas, doubled quotes and newlines.</summary>
        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') { quoted = true; any = true; }
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>(); field.Clear(); any = false;
                }
                else { field.Append(c); any = true; }
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            if (rows.Count > 0 && rows[0].Count > 0) rows[0][0] = rows[0][0].TrimStart('\uFEFF');
            return rows;
        }
    }

    public class ResourceManager
    {
        static readonly ResourceManager instance = new ResourceManager();
        public static ResourceManager pInstance { get { return instance; } }

        /// <summary>What the host registered in Resources under that name.</summary>
        public T GetAsset<T>(string Name) where T : UnityEngine.Object { return Name == null ? null : Resources.Load<T>(Name); }
    }
}
