/*
 * The keys of an old-format card file (*.jldr). Knowledge maps the keys whose names differ from
 * the V2 format onto the V2 names.
 */
namespace JSONLoader3.Cores.JSONLoaderV1Support.Schemas
{
    /// <summary>
    /// Its fields only give names and Tooltips for the V1 schema; CardUtils reads each file's
    /// linted key texts, not an instance of this class.
    /// </summary>
    public class Card
    {
        /// <summary>
        /// Entries are renamed to V2 names before use, so listing "cost" edits the bloodCost field.
        /// </summary>
        [Tooltip("Fields of an existing card to change; when empty, a new card is made")]
        public string[] fieldsToEdit;
        [Tooltip("The card's internal name | Required")]
        public string name;
        [Tooltip("Prefix of the mod that adds the card")]
        public string modPrefix;
        [Tooltip("The name shown on the card")]
        public string displayedName;
        [Tooltip("The card's description")]
        public string description;
        [Tooltip("Where the card can appear")]
        public string[] metaCategories;
        [Tooltip("Complexity (Vanilla by default)")]
        public string cardComplexity;
        [Tooltip("Temple (Nature by default)")]
        public string temple;
        /// <summary>
        /// A missing key gives the 0 fallback in ParseObject.
        /// </summary>
        [Tooltip("Attack power (0 by default)")]
        public int baseAttack;
        /// <summary>
        /// A missing key gives the 1 fallback in ParseObject.
        /// </summary>
        [Tooltip("Health (1 by default)")]
        public int baseHealth;
        /// <summary>
        /// Renamed to bloodCost, which sets the card's cost.
        /// </summary>
        [Tooltip("Blood cost")]
        public int cost;
        [Tooltip("Bones cost")]
        public int bonesCost;
        [Tooltip("Energy cost")]
        public int energyCost;
        [Tooltip("Gem costs")]
        public string[] gemsCost;
        [Tooltip("Tribes")]
        public string[] tribes;
        [Tooltip("Traits")]
        public string[] traits;
        [Tooltip("Abilities")]
        public string[] abilities;
        /// <summary>
        /// Renamed to evolveIntoName; an empty name leaves the card with no evolution.
        /// </summary>
        [Tooltip("Name of the card this card evolves into")]
        public string evolveInto;
        /// <summary>
        /// Used only when evolveInto names a card.
        /// </summary>
        [Tooltip("Turns to evolve (1 by default)")]
        public int evolveTurns;
        /// <summary>
        /// Renamed to texture; altPortrait and pixelPortrait are renamed to altTexture and
        /// pixelTexture in the same way.
        /// </summary>
        [Tooltip("Portrait: a PNG file in the mod's folder, or base64 text")]
        public string portrait;
        [Tooltip("Alternate portrait")]
        public string altPortrait;
        [Tooltip("Pixel portrait")]
        public string pixelPortrait;
    }
}
