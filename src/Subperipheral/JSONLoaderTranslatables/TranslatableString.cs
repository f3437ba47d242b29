/*
 * Keeps one translation per non-English language for a single property. At construction the table
 * gets an empty entry for every known language except "en". ReplaceTranslation only overwrites
 * those existing entries, and GetTranslation reads them back.
 */
using System.Collections.Generic;
using InscryptionAPI.Localizing;

namespace JSONLoader3.Subperipheral.JSONLoaderTranslatables
{
    public class TranslatableString
    {
        private Dictionary<string, string> TranslationTable { get; } = [];

        public string TiedTo { get; }

        public TranslatableString(string property)
        {
            TiedTo = property;
            InitializeTranslations();
        }

        private void InitializeTranslations()
        {
            // Ensure we start with a clean slate
            TranslationTable.Clear();

            // Add all available languages with empty translations
            foreach (var lang in LocalizationManager.AllLanguages)
            {
                if (lang.LanguageCode != "en")
                {
                    // Languages added to LocalizationManager after construction get no entry.
                    TranslationTable.Add(lang.LanguageCode, "");
                }
            }
        }

        public void ReplaceTranslation(string key, string value)
        {
            // Codes without an entry, including "en", are ignored rather than added.
            if (TranslationTable.ContainsKey(key))
            {
                TranslationTable.Remove(key);
                TranslationTable.Add(key, value);
            }
        }

        public string GetTranslation(string key)
        {
            // Returns "" for a known but untranslated language and null for an unknown code.
            if (TranslationTable.TryGetValue(key, out string result))
                return result;
            return null;
        }

        public Language GetLanguage(string key)
        {
            // Does not consult the table; it only converts the code to a Language.
            return LocalizationManager.CodeToLanguage(key);
        }
    }
}
