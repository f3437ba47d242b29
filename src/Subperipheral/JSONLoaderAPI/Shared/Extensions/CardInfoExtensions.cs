/*
 * Extension methods that the card conversion uses: enum names read from definition files, and the
 * per-language texts and extension properties kept with each CardInfo.
 */
using System.Runtime.CompilerServices;
using DiskCardGame;
using InscryptionAPI.Localizing;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Extensions
{
    public static class CardInfoExtensions
    {
        private static readonly ConditionalWeakTable<CardInfo, Dictionary<(string, Language), string>> translations = new();
        private static readonly ConditionalWeakTable<CardInfo, Dictionary<string, string>> extendedProperties = new();

        /// <summary>
        /// Reads an enum member by name, without regard to case. An unknown name is logged as an
        /// error from source and gives false.
        /// </summary>
        public static bool TryParseEnum<T>(this string name, string source, out T value) where T : struct, Enum
        {
            if (Enum.TryParse(name, true, out value) && Enum.IsDefined(typeof(T), value)) return true;
            JSONLoader3.FormatLogger("Error", source, $"Unknown {typeof(T).Name} '{name}' was skipped.");
            return false;
        }

        /// <summary>
        /// The enum members named in the list, leaving out (and logging) unknown names.
        /// </summary>
        public static List<T> ParseEnums<T>(this IEnumerable<string> names, string source) where T : struct, Enum
            => names.Select(x => (known: x.TryParseEnum(source, out T value), value)).Where(x => x.known).Select(x => x.value).ToList();

        public static void SetTranslation(this CardInfo info, string field, Language language, string text)
            => translations.GetOrCreateValue(info)[(field, language)] = text;

        /// <summary>
        /// The card's text for a field in a language, or null when it has none.
        /// </summary>
        public static string GetTranslation(this CardInfo info, string field, Language language)
            => translations.TryGetValue(info, out var table) && table.TryGetValue((field, language), out var text) ? text : null;

        public static void SetExtendedProperty(this CardInfo info, string key, string value)
            => extendedProperties.GetOrCreateValue(info)[key] = value;

        public static string GetExtendedProperty(this CardInfo info, string key)
            => extendedProperties.TryGetValue(info, out var table) && table.TryGetValue(key, out var value) ? value : null;
    }
}
