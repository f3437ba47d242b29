/*
 * Loads old-format card files (*.jldr). Each file is linted against the V1 card schema, and its
 * keys, renamed to the V2 names through Knowledge, fill a CardObject, whose conversion makes or
 * edits the CardInfo. Keys left out take the same defaults as a V2 card. allJLDRCards keeps one
 * card per name.
 */
using DiskCardGame;
using JSONLoader3.Cores.JSONLoaderV1Support.Knowledge;
using JSONLoader3.Cores.JSONLoaderV2Support.Objects;
using JSONLoader3.Peripheral.JSON_LINT;
using JSONLoader3.Peripheral.JSON_SCHEMA;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Utils;
using JSONLoader3.Subperipheral.JSONLoaderTranslatables;
using Sirenix.Utilities;
using System.Collections.ObjectModel;

namespace JSONLoader3.Cores.JSONLoaderV1Support.Utilities
{
    public class CardUtils
    {
        /// <summary>
        /// This prefix is used when the file's modPrefix is missing or only whitespace.
        /// </summary>
        private const string DefaultPrefix = "ExampleAuthor.Inscryption.JSON.CSVLoader";

        /// <summary>
        /// Queue of (plugin name, file) pairs.
        /// </summary>
        internal static List<(string, string)> CardsToLoad = new();
        /// <summary>
        /// Holds one entry per card name; a reload replaces an entry in its place, so the order
        /// stays as first loaded.
        /// </summary>
        internal static List<CardInfo> allJLDRCards = new();
        public static ReadOnlyCollection<CardInfo> allJLDRCardsPublic => allJLDRCards.AsReadOnly();

        /// <summary>
        /// Nothing here clears CardsToLoad, so the same queue can be read again when reloading.
        /// </summary>
        public static void HandleCards(bool reloading = false)
        {
            // An empty queue returns before the schema is written.
            if (CardsToLoad.Count == 0) return;
            // The schema is written out and then loaded back, and every queued file is linted
            // against that loaded copy.
            WriteSchema.WriteJSONSchema<Schemas.Card>("JSONLoaderV1");
            List<string> schema = LoadSchema.FindAndLoadSchema<Schemas.Card>("JSONLoaderV1");

            foreach ((var pluginName, var file) in CardsToLoad)
            {
                (var JSONCard, bool isSuccess) = LintingTools.LintAgainstSchema<Schemas.Card>(file, schema, "JSONLoaderV1");
                // A file that fails linting is skipped and the others still load.
                if (!isSuccess) continue;

                // The name comes from the last top-level "name" key with its quotes trimmed; a
                // file without one gives null, which matches no tracked card.
                string name = JSONCard.LastOrDefault(x => x.Item1 == 1 && x.Item2 == "name").Item3?.Trim('"');
                // Only a reload looks for an existing card; a first load always parses, even when
                // a card of that name is already tracked.
                var existing = reloading ? allJLDRCards.FirstOrDefault(x => x.name == name) : null;
                if (existing is null) ParseImmediate(JSONCard, file, pluginName);
                else TrackCardInfo(ReloadImmediate(JSONCard, file, pluginName, existing));
            }
        }

        private static void TrackCardInfo(CardInfo info)
        {
            if (info is null) return;
            // Matching is by name, so reloading Sample_Wolf puts the new CardInfo into
            // Sample_Wolf's old slot instead of adding a second entry.
            int index = allJLDRCards.FindIndex(x => x is not null && x.name == info.name);
            if (index >= 0) allJLDRCards[index] = info;
            else allJLDRCards.Add(info);
        }

        public static CardInfo ParseImmediate(List<(int, string, string)> JSONCard, string file, string pluginName)
        {
            // The conversion gives null when an edit's target card is not found; TrackCardInfo
            // then ignores it, but the null is still returned.
            CardInfo info = ParseObject(JSONCard, file, pluginName).ConvertCardObjectToCardInfo();
            TrackCardInfo(info);
            return info;
        }

        internal static CardInfo ReloadImmediate(List<(int, string, string)> JSONCard, string file, string pluginName, CardInfo existingInfo)
        {
            if (existingInfo is null) return null;

            CardObject objectCard = ParseObject(JSONCard, file, pluginName);
            // A file whose name no longer matches the card being reloaded is refused, so one card
            // is never overwritten with another card's fields.
            if (objectCard.name != existingInfo.name)
            {
                JSONLoader3.FormatLogger("Error", nameof(CardUtils), $"Attempted to reload '{existingInfo.name}' using a JSON definition associated with '{objectCard.name}'.");
                return null;
            }
            // With no fieldsToEdit, the fields come from the file's own keys, renamed to V2 names
            // so that a V1 "cost" reaches the bloodCost case of ApplyField.
            if (objectCard.fieldsToEdit.Count == 0)
                objectCard.fieldsToEdit = ReloadableFieldResolver.GetReloadFields(JSONCard).Select(FieldNames.ToV2).ToList();

            // Passing the existing card makes the conversion an edit in place, so the card is not
            // added to CardManager again.
            return objectCard.ConvertCardObjectToCardInfo(existingInfo);
        }

        private static CardObject ParseObject(List<(int, string, string)> JSONCard, string file, string pluginName)
        {
            // Top-level keys only; a repeated key keeps its later value.
            var values = JSONCard.Where(x => x.Item1 == 1).GroupBy(x => FieldNames.ToV2(x.Item2)).ToDictionary(x => x.Key, x => x.Last().Item3);

            // Surrounding quotes are trimmed; a missing key gives the fallback, which is empty
            // text unless one is passed.
            string Text(string key, string fallback = "") => values.TryGetValue(key, out var value) ? value.Trim('"') : fallback;
            // The raw value goes to int.Parse, so text that is not a whole number throws here.
            int Number(string key, int fallback) => values.TryGetValue(key, out var value) ? int.Parse(value) : fallback;
            List<string> Items(string key) => values.TryGetValue(key, out var value) ? LintingTools.GetArrayStrings(value) : new();

            string modPrefix = Text("modPrefix");
            // The order matters: ApplyField reads entries 0, 1 and 2 as the displayedName,
            // description and defaultEvolutionName translations.
            var translatableStrings = new List<TranslatableString> { new("displayedName"), new("description"), new("defaultEvolutionName") };

            // Arguments follow the CardObject constructor's order; the keys that V1 lacks, such as
            // hideAttackAndHealth, specialStatIcon, tails, ice cubes and decals, get false, empty
            // text or empty collections.
            return new CardObject(Items("fieldsToEdit").Select(FieldNames.ToV2).ToList(), Text("name"), modPrefix.IsNullOrWhitespace() ? DefaultPrefix : modPrefix,
                Text("displayedName"), Text("description"), Items("metaCategories"), Text("cardComplexity", "Vanilla"), Text("temple", "Nature"),
                Number("baseAttack", 0), Number("baseHealth", 1), false, Number("bloodCost", 0), Number("bonesCost", 0), Number("energyCost", 0),
                Items("gemsCost"), "", Items("tribes"), Items("traits"), Items("abilities"), new(), Text("evolveIntoName"), Number("evolveTurns", 1),
                "", "", "", "", false, false, new(), Text("texture"), "", Text("altTexture"), "", Text("pixelTexture"), "", new(), new(),
                translatableStrings, file, pluginName);
        }
    }
}
