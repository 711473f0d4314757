// Stand-in for the I2 Localization asset (I2.Loc): a table of translated texts per language and
// term, the current language, and term lookup for scripts. The host fills the table (AddTerm,
// AddLanguage); the first language added becomes the current one.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static readonly List<string> languages = new List<string>();
        static readonly Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();
        static string currentLanguage = "";

        static LocalizationManager()
        {
            EngineLoop.OnReset(() => { languages.Clear(); terms.Clear(); currentLanguage = ""; });
        }

        /// <summary>The language whose texts ScriptLocalization.Get returns.</summary>
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set { currentLanguage = value ?? ""; }
        }

        /// <summary>
        /// Whether the table has the language. ignoreCase compares without case; ignoreRegion also
        /// accepts a language whose name differs only by a region in brackets, "English (UK)" for "English".
        /// </summary>
        public static bool HasLanguage(string language, bool ignoreCase = true, bool ignoreRegion = true)
        {
            if (string.IsNullOrEmpty(language)) return false;
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return languages.Any(l => string.Equals(l, language, comparison)
                || (ignoreRegion && string.Equals(WithoutRegion(l), WithoutRegion(language), comparison)));
        }

        static string WithoutRegion(string language)
        {
            int bracket = language.IndexOf('(');
            return (bracket >= 0 ? language.Substring(0, bracket) : language).Trim();
        }

        /// <summary>The languages in the table, in the order they were added.</summary>
        public static List<string> GetAllLanguages()
        {
            return new List<string>(languages);
        }

        /// <summary>Stand-in host call: adds a language to the table (the first one added becomes current).</summary>
        public static void AddLanguage(string language)
        {
            if (string.IsNullOrEmpty(language) || languages.Contains(language)) return;
            languages.Add(language);
            terms[language] = new Dictionary<string, string>();
            if (currentLanguage == "") currentLanguage = language;
        }

        /// <summary>Stand-in host call: sets the text of term in language, adding the language if new.</summary>
        public static void AddTerm(string language, string term, string text)
        {
            AddLanguage(language);
            terms[language][term] = text;
        }

        internal static string GetText(string term)
        {
            if (term != null && terms.TryGetValue(currentLanguage, out var table) && table.TryGetValue(term, out var text)) return text;
            return null;
        }
    }

    public static class ScriptLocalization
    {
        /// <summary>The current language's text for term; null when the table has none.</summary>
        public static string Get(string term)
        {
            return LocalizationManager.GetText(term);
        }
    }

    /// <summary>Marks an object whose texts are localized; it holds nothing more here.</summary>
    public class Localize : MonoBehaviour
    {
    }
}
