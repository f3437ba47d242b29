/*
 * Turns queued starter deck files into StarterDeckInfos, in the pattern of TribeUtils: HandleDecks
 * writes and loads the Deck schema once, lints each queued file, and sends those that pass to Parse
 * or, when reloading, to ReloadOrParse. Each entry of a file's "decks" array gives one deck; its
 * cards are found by name among the cards loaded so far. TrackDeckInfo keeps one deck per name.
 */
using DiskCardGame;
using InscryptionAPI.Ascension;
using JSONLoader3.Cores.JSONLoaderV2Support.Schemas;
using JSONLoader3.Peripheral.JSON_LINT;
using JSONLoader3.Peripheral.JSON_SCHEMA;
using JSONLoader3.Subperipheral.ImageHandling;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Utils;
using Sirenix.Utilities;
using System.Collections.ObjectModel;
using Deck = JSONLoader3.Cores.JSONLoaderV2Support.Schemas.Deck;

namespace JSONLoader3.Cores.JSONLoaderV2Support.Utilities
{
    public class DeckUtils
    {
        /// <summary>
        /// This prefix is used when an entry has neither modPrefix nor guid.
        /// </summary>
        private const string DefaultPrefix = "ExampleAuthor.Inscryption.JSON.CSVLoader";
        /// <summary>
        /// These are the only fields that ApplyFields handles; a new deck gets all three.
        /// </summary>
        private static readonly string[] DeckFields = { "title", "iconTexture", "cards" };

        /// <summary>
        /// Queue of (plugin name, file) pairs.
        /// </summary>
        internal static List<(string, string)> DecksToLoad = new();
        /// <summary>
        /// Holds one deck per name; a reload replaces an entry in its place.
        /// </summary>
        internal static List<StarterDeckInfo> allJLDR2Decks = new();
        public static ReadOnlyCollection<StarterDeckInfo> allJLDR2DecksPublic => allJLDR2Decks.AsReadOnly();

        /// <summary>
        /// Nothing here clears DecksToLoad, so the same queue can be read again when reloading.
        /// </summary>
        public static void HandleDecks(bool reloading = false)
        {
            // An empty queue returns before the schema is written.
            if (DecksToLoad.Count == 0) return;
            JSONLoader3.FormatLogger("Debug", nameof(DeckUtils), "Writing JSONLoaderV2's " + typeof(Deck).Name + "'s Schema so that we can Lint against it.");
            WriteSchema.WriteJSONSchema<Deck>("JSONLoaderV2");
            List<string> schema = LoadSchema.FindAndLoadSchema<Deck>("JSONLoaderV2");

            foreach ((var pluginName, var file) in DecksToLoad)
            {
                (var JSONDeck, bool isSuccess) = LintingTools.LintAgainstSchema<Deck>(file, schema, "JSONLoaderV2");
                // A file that fails linting is skipped; the rest still load.
                if (!isSuccess) continue;
                if (reloading) ReloadOrParse(JSONDeck, file, pluginName);
                else Parse(JSONDeck, file, pluginName);
            }
        }

        private static void TrackDeckInfo(StarterDeckInfo info)
        {
            if (info is null) return;
            int index = allJLDR2Decks.FindIndex(x => x is not null && x.name == info.name);
            if (index >= 0) { allJLDR2Decks[index] = info; return; }
            allJLDR2Decks.Add(info);
        }

        internal static void ReloadOrParse(List<(int, string, string)> JSONDeck, string file, string pluginName)
        {
            // Each entry is handled on its own, so one file can reload some decks and add others.
            foreach (var entry in GetDeckEntries(JSONDeck))
            {
                string name = Text(entry, "name");
                var existing = allJLDR2Decks.FirstOrDefault(x => x is not null && x.name == name);
                // A tracked deck of that name is reloaded; any other entry goes through
                // ConvertEntry, whose null for a missing edit target TrackDeckInfo ignores.
                TrackDeckInfo(existing is null ? ConvertEntry(entry, file, pluginName) : ReloadEntry(entry, pluginName, existing));
            }
        }

        public static void Parse(List<(int, string, string)> JSONDeck, string file, string pluginName)
            => ParseImmediate(JSONDeck, file, pluginName);

        /// <summary>
        /// Returns the decks made or edited, or null when there are none.
        /// </summary>
        public static List<StarterDeckInfo> ParseImmediate(List<(int, string, string)> JSONDeck, string file, string pluginName)
        {
            // Entries whose edit target was not found are dropped before tracking.
            var decks = GetDeckEntries(JSONDeck).Select(x => ConvertEntry(x, file, pluginName)).Where(x => x is not null).ToList();
            decks.ForEach(TrackDeckInfo);
            // No decks gives null rather than an empty list.
            return decks.Count == 0 ? null : decks;
        }

        internal static StarterDeckInfo ReloadImmediate(List<(int, string, string)> JSONDeck, string file, string pluginName, StarterDeckInfo existingInfo)
        {
            if (existingInfo is null) return null;

            var entries = GetDeckEntries(JSONDeck);
            // A file with two decks, or none, is refused here even when one of them matches.
            if (entries.Count != 1)
            {
                JSONLoader3.FormatLogger("Error", nameof(DeckUtils), "An individual Reload Operation must contain exactly one Deck.");
                return null;
            }
            // A name mismatch is refused, so one deck is never overwritten with another deck's
            // fields.
            if (Text(entries[0], "name") != existingInfo.name)
            {
                JSONLoader3.FormatLogger("Error", nameof(DeckUtils), $"Attempted to reload '{existingInfo.name}' using a JSON definition associated with '{Text(entries[0], "name")}'.");
                return null;
            }
            return ReloadEntry(entries[0], pluginName, existingInfo);
        }

        /// <summary>
        /// A reload changes the listed fields, or, with no list, the fields that the entry holds.
        /// </summary>
        private static StarterDeckInfo ReloadEntry(List<(int, string, string)> entry, string pluginName, StarterDeckInfo existing)
        {
            var fields = Items(entry, "fieldsToEdit");
            // With no fieldsToEdit, the fields come from the keys that the entry holds.
            if (fields.Count == 0) fields = ReloadableFieldResolver.GetReloadFields(entry, 2);
            return ApplyFields(entry, fields, pluginName, existing);
        }

        /// <summary>
        /// An entry with fieldsToEdit edits the deck of that name; otherwise a new deck is added.
        /// </summary>
        private static StarterDeckInfo ConvertEntry(List<(int, string, string)> entry, string file, string pluginName)
        {
            string name = Text(entry, "name");
            var fieldsToEdit = Items(entry, "fieldsToEdit");
            if (fieldsToEdit.Count == 0)
            {
                // modPrefix is preferred; guid is used only when modPrefix is blank, and the
                // default prefix when both are.
                string modPrefix = Text(entry, "modPrefix").IsNullOrWhitespace() ? Text(entry, "guid") : Text(entry, "modPrefix");
                // The name is set before the fields so that a missing-card message can name the
                // deck.
                var info = ApplyFields(entry, DeckFields.ToList(), pluginName, new StarterDeckInfo { name = name });
                StarterDeckManager.Add(modPrefix.IsNullOrWhitespace() ? DefaultPrefix : modPrefix, info);
                return info;
            }

            // Decks tracked here are searched before the manager's added decks, and the first with
            // the name is edited in place.
            var target = allJLDR2Decks.Concat(StarterDeckManager.NewDecks).FirstOrDefault(x => x is not null && x.name == name);
            if (target is null)
            {
                JSONLoader3.FormatLogger("Error", nameof(DeckUtils), $"Failed to find the Deck '{name}' to modify from {Path.GetFileName(file)}.");
                return null;
            }
            return ApplyFields(entry, fieldsToEdit, pluginName, target);
        }

        private static StarterDeckInfo ApplyFields(List<(int, string, string)> entry, List<string> fields, string pluginName, StarterDeckInfo info)
        {
            // Only listed fields change; a listed key missing from the entry gives empty text, or
            // an empty card list.
            if (fields.Contains("title")) info.title = Text(entry, "title");
            if (fields.Contains("iconTexture")) info.iconSprite = ScanImages.ParseImage(pluginName, Text(entry, "iconTexture"));
            // The whole card list is replaced; names are kept in order, repeats are kept, and
            // unknown cards are left out.
            if (fields.Contains("cards")) info.cards = Items(entry, "cards").Select(x => FindCard(x, info.name)).Where(x => x is not null).ToList();
            return info;
        }

        private static CardInfo FindCard(string cardName, string deckName)
        {
            // Cards are looked up by name when the deck is built, so a card that is not yet loaded
            // at that point is logged and skipped.
            var card = ReferenceResolver.FindCard(cardName);
            if (card is null) JSONLoader3.FormatLogger("Error", nameof(DeckUtils), $"Deck '{deckName}' names the unknown card '{cardName}', which was skipped.");
            return card;
        }

        /// <summary>
        /// The properties of each item of the top-level "decks" array.
        /// </summary>
        private static List<List<(int, string, string)>> GetDeckEntries(List<(int, string, string)> JSONDeck)
            => JSONDeck.Where(x => x.Item1 == 1 && x.Item2 == "decks")
                .SelectMany(x => LintingTools.GetArrayItems(x.Item3))
                .Select(LintingTools.GetObjectProperties).ToList();

        /// <summary>
        /// The last tuple with that key wins, with its quotes trimmed; a missing key gives empty
        /// text.
        /// </summary>
        private static string Text(List<(int, string, string)> entry, string key)
            => entry.LastOrDefault(x => x.Item2 == key).Item3?.Trim('"') ?? "";

        /// <summary>
        /// A missing key is read as "[]", which gives an empty list.
        /// </summary>
        private static List<string> Items(List<(int, string, string)> entry, string key)
            => LintingTools.GetArrayStrings(entry.LastOrDefault(x => x.Item2 == key).Item3 ?? "[]");
    }
}
