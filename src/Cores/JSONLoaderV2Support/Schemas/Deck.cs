/*
 * The keys of a JSONLoaderV2 starter deck file (*_deck.jldr2): a "decks" array of DeckData entries,
 * as DeckUtils reads them.
 */
namespace JSONLoader3.Cores.JSONLoaderV2Support.Schemas
{
    /// <summary>
    /// One file may hold many decks; DeckUtils reads each item of the top-level "decks" array as a
    /// single deck.
    /// </summary>
    public class Deck
    {
        [Tooltip("The starter decks that this file adds or edits | Required")]
        public DeckData[] decks;
    }

    public class DeckData
    {
        /// <summary>
        /// ApplyFields acts only on title, iconTexture and cards; other names change nothing.
        /// </summary>
        [Tooltip("Fields of an existing deck to change; when empty, a new deck is added")]
        public string[] fieldsToEdit;
        [Tooltip("The deck's name | Required")]
        public string name;
        [Tooltip("Prefix of the mod that adds the deck")]
        public string modPrefix;
        /// <summary>
        /// Used for the prefix only when modPrefix is missing or only whitespace.
        /// </summary>
        [Tooltip("Same as modPrefix")]
        public string guid;
        [Tooltip("The title shown for the deck")]
        public string title;
        [Tooltip("Icon: a PNG file in the mod's folder, or base64 text")]
        public string iconTexture;
        /// <summary>
        /// Names that match no loaded card are logged and left out.
        /// </summary>
        [Tooltip("Names of the deck's cards, loaded by this plugin or the base game | [\"Squirrel\", \"Stoat\"]")]
        public string[] cards;
    }
}
