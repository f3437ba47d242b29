/*
 * Collects the language code of every language LocalizationManager knows, except "en", into a new
 * list. The TranslationCodes property rebuilds that list on every read, so languages added later
 * are included.
 */
using InscryptionAPI.Localizing;
using System.Collections.Generic;

namespace JSONLoader3.Subperipheral.JSONLoaderTranslatables
{
    public class GetAllLanguageCodesUtil
    {
        public static List<string> TranslationCodes
        {
            get
            {
                return GetAllLanguageCodes();
            }
        }
        public static List<string> GetAllLanguageCodes()
        {
            List<string> ListOfLanguageCodes = [];
            foreach (LocalizationManager.CustomLanguage lang in LocalizationManager.AllLanguages)
            {
                if (lang.LanguageCode != "en")
                {
                    ListOfLanguageCodes.Add(lang.LanguageCode);
                }
            }

            return ListOfLanguageCodes;
        }
    }
}
