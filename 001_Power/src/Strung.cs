using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Power
{
    /// <summary>
    /// The game's text in every language it has a language file for. Code asks for text by key
    /// (Strung.Get("menu_confirm")) and gets it in the current Culture.
    ///
    /// A language file is plain UTF-8 text. Its first line is the culture name (such as "en"); after it
    /// comes one entry per line, key=text, where \n inside the text stands for a new line. Blank lines and
    /// lines starting with # are skipped. Several files may give text for the same culture.
    /// </summary>
    public static class Strung
    {
        /// <summary>
        /// The text of each culture, by culture name, then by key
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The cultures with a language file, in the order they were first read
        /// </summary>
        private static List<CultureInfo> cultures = new List<CultureInfo>();

        /// <summary>
        /// This is English even when no file for "en" was read. In that case Get returns every key
        /// unchanged.
        /// </summary>
        private static CultureInfo culture = CultureInfo.GetCultureInfo("en");

        /// <summary>
        /// The language Get returns text in. English until another is chosen.
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                return culture;
            }
            set
            {
                culture = value;
            }
        }

        /// <summary>
        /// True once at least one language file has been read
        /// </summary>
        public static bool HasALanguageFile
        {
            get
            {
                return cultures.Count > 0;
            }
        }

        /// <summary>
        /// Reads a language file, adding its text to its culture.
        /// </summary>
        /// <param name="path">The path of the file</param>
        public static void AddLanguageFile(string path)
        {
            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            if (lines.Length == 0)
                throw new FormatException("Language file " + path + " is empty: its first line must name its culture");

            // Unknown culture names make GetCultureInfo throw CultureNotFoundException, so the
            // file adds nothing.
            CultureInfo fileCulture = CultureInfo.GetCultureInfo(lines[0].Trim());

            Dictionary<string, string> strings;
            // Keyed by the culture's Name, not the raw first line, so every file for one culture
            // feeds one dictionary.
            if (!languages.TryGetValue(fileCulture.Name, out strings))
            {
                strings = new Dictionary<string, string>(600);
                languages.Add(fileCulture.Name, strings);
                cultures.Add(fileCulture);
            }

            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i];
                // Only a '#' in the first column marks a comment. "  # note" is read as an entry
                // and needs an '='.
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;

                // The split is at the first '=', so the text may contain '='. The key is trimmed
                // and the text is not: "title = Hi=x" gives key "title", text " Hi=x".
                int equals = line.IndexOf('=');
                if (equals < 0)
                    throw new FormatException("Language file " + path + ", line " + (i + 1) + ": expected key=text");

                // A later entry for the same key replaces the earlier one, in this file or an
                // earlier file of the same culture.
                strings[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Replace("\\n", "\n");
            }
        }

        /// <summary>
        /// The cultures that have a language file, in the order their files were read
        /// </summary>
        public static List<CultureInfo> GetAllCultures()
        {
            // A copy, so callers cannot change the list Strung keeps.
            return new List<CultureInfo>(cultures);
        }

        /// <summary>
        /// Makes the language with the given two letter name (such as "en") current, if a file for it was read.
        /// </summary>
        /// <returns>True if the language was found and set, false if the current one stays</returns>
        public static bool TrySetLanguageFromTwoLetterName(string twoLetterName)
        {
            for (int i = 0; i < cultures.Count; i++)
            {
                // This is an exact string comparison. If "en-US" and "en-GB" were both read, the
                // one read first wins.
                if (cultures[i].TwoLetterISOLanguageName == twoLetterName)
                {
                    culture = cultures[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The text of a key in the current culture. A key the current culture has no text for
        /// (or every key, when no language file was read) comes back as the key itself, so that the
        /// missing text shows where it is needed.
        /// </summary>
        public static string Get(string key)
        {
            Dictionary<string, string> strings;
            string text;
            // There is no fallback to a parent culture: a key missing in "en-GB" is not looked up
            // in "en".
            if (languages.TryGetValue(culture.Name, out strings) && strings.TryGetValue(key, out text))
                return text;
            return key;
        }
    }
}
