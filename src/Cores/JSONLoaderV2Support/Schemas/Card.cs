/*
 * The keys of a JSONLoaderV2 card file (*.jldr2), as CardUtils.ParseObject reads them. Each Tooltip
 * is split at top-level "|" into the property's descriptions; a part reading "Required" marks the
 * property as required. Translations use extra keys of the form field_code, e.g. displayedName_fr.
 */
namespace JSONLoader3.Cores.JSONLoaderV2Support.Schemas
{
    /// <summary>
    /// Used for writing and linting the schema; the values themselves are read from the linted key
    /// texts.
    /// </summary>
    public class Card
    {
        /// <summary>
        /// Listed names select ApplyField cases; translation keys such as displayedName_fr may be
        /// listed too.
        /// </summary>
        [Tooltip("Fields of an existing card to change; when empty, a new card is made | [\"baseAttack\", \"abilities\"]")]
        public string[] fieldsToEdit;
        [Tooltip("The card's internal name | Required")]
        public string name;
        [Tooltip("Prefix of the mod that adds the card")]
        public string modPrefix;
        /// <summary>
        /// Listing "guid" in fieldsToEdit applies the modPrefix value, as ApplyField treats both
        /// names alike.
        /// </summary>
        [Tooltip("Same as modPrefix")]
        public string guid;
        [Tooltip("The name shown on the card")]
        public string displayedName;
        [Tooltip("The card's description")]
        public string description;
        [Tooltip("Where the card can appear | [\"ChoiceNode\", \"Rare\"]")]
        public string[] metaCategories;
        [Tooltip("Complexity (Vanilla by default)")]
        public string cardComplexity;
        [Tooltip("Temple (Nature by default)")]
        public string temple;
        [Tooltip("Attack power (0 by default)")]
        public int baseAttack;
        [Tooltip("Health (1 by default)")]
        public int baseHealth;
        [Tooltip("Hides the attack and health")]
        public bool hideAttackAndHealth;
        /// <summary>
        /// Sets the card's cost field.
        /// </summary>
        [Tooltip("Blood cost")]
        public int bloodCost;
        [Tooltip("Bones cost")]
        public int bonesCost;
        [Tooltip("Energy cost")]
        public int energyCost;
        [Tooltip("Gem costs | [\"Green\", \"Blue\"]")]
        public string[] gemsCost;
        /// <summary>
        /// An empty or unknown name gives SpecialStatIcon.None.
        /// </summary>
        [Tooltip("Special stat icon")]
        public string specialStatIcon;
        /// <summary>
        /// Tribe files are matched first by guid_name, then by bare name, then against built-in
        /// tribes; names that match none are dropped.
        /// </summary>
        [Tooltip("Tribes, built in or added by a tribe file (guid_name)")]
        public string[] tribes;
        [Tooltip("Traits")]
        public string[] traits;
        [Tooltip("Abilities | [\"Sharp\", \"Flying\"]")]
        public string[] abilities;
        [Tooltip("Special triggered abilities")]
        public string[] specialAbilities;
        [Tooltip("Name of the card this card evolves into")]
        public string evolveIntoName;
        /// <summary>
        /// Used only when evolveIntoName names a card.
        /// </summary>
        [Tooltip("Turns to evolve (1 by default)")]
        public int evolveTurns;
        [Tooltip("Name of the default evolution")]
        public string defaultEvolutionName;
        [Tooltip("Name of the card left as a tail")]
        public string tailName;
        /// <summary>
        /// Applied only when tailName names a card.
        /// </summary>
        [Tooltip("Portrait once the tail is lost")]
        public string tailLostPortrait;
        [Tooltip("Name of the card inside the ice cube")]
        public string iceCubeName;
        [Tooltip("Flips the portrait when strafing")]
        public bool flipPortraitForStrafe;
        [Tooltip("Only one copy per deck")]
        public bool onePerDeck;
        [Tooltip("Appearance behaviours")]
        public string[] appearanceBehaviour;
        /// <summary>
        /// Images are looked up through ScanImages for the plugin that queued the file.
        /// </summary>
        [Tooltip("Portrait: a PNG file in the mod's folder, or base64 text | portrait.png | base64:iVBORw0...")]
        public string texture;
        [Tooltip("Emission portrait")]
        public string emissionTexture;
        [Tooltip("Alternate portrait")]
        public string altTexture;
        [Tooltip("Alternate emission portrait")]
        public string altEmissionTexture;
        [Tooltip("Pixel portrait")]
        public string pixelTexture;
        [Tooltip("Title graphic")]
        public string titleGraphic;
        /// <summary>
        /// Each entry is read as one image and becomes one decal texture.
        /// </summary>
        [Tooltip("Decal images")]
        public string[] decals;
        /// <summary>
        /// Only the keys given are set on the card; keys not listed are not removed.
        /// </summary>
        [Tooltip("Free key and value pairs kept with the card")]
        public Dictionary<string, string> extensionProperties;
    }
}
