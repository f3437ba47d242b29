/*
 * A card definition as CardUtils.ParseObject reads it, and its conversion into the game's CardInfo.
 * With no fieldsToEdit the conversion builds a new CardInfo, applies every field and adds it
 * through CardManager. With fieldsToEdit, or with a CardInfo to reload, it changes only the listed
 * fields of that existing card. Names of enums that the game does not know are logged and skipped;
 * cards named by evolve, tail and ice cube fields are resolved through ReferenceResolver.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using JSONLoader3.Subperipheral.ImageHandling;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Extensions;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Utils;
using JSONLoader3.Subperipheral.JSONLoaderTranslatables;
using Sirenix.Utilities;
using static JSONLoader3.Subperipheral.JSONLoaderTranslatables.GetAllLanguageCodesUtil;

namespace JSONLoader3.Cores.JSONLoaderV2Support.Objects
{
    /// <summary>
    /// The fields hold one card's parsed values; ApplyField copies them onto a CardInfo one field
    /// name at a time.
    /// </summary>
    public class CardObject
    {
        /// <summary>
        /// The fields that a new card gets. The evolve, tail and translation keys ride along with
        /// evolveIntoName, tailName and the three translatable fields.
        /// </summary>
        private static readonly string[] AllFields =
        {
            "name", "modPrefix", "displayedName", "description", "metaCategories", "cardComplexity", "temple",
            "baseAttack", "baseHealth", "hideAttackAndHealth", "bloodCost", "bonesCost", "energyCost", "gemsCost",
            "specialStatIcon", "tribes", "traits", "abilities", "specialAbilities", "evolveIntoName",
            "defaultEvolutionName", "tailName", "iceCubeName", "flipPortraitForStrafe", "onePerDeck",
            "appearanceBehaviour", "texture", "emissionTexture", "altTexture", "altEmissionTexture", "pixelTexture",
            "titleGraphic", "decals", "extensionProperties"
        };

        /// <summary>
        /// Null and empty both mean a new card, since the conversions test it with IsNullOrEmpty.
        /// </summary>
        public List<string> fieldsToEdit;
        public string name;
        public string modPrefix;
        public string displayedName;
        public string description;
        public List<string> metaCategories;
        public string cardComplexity;
        public string temple;
        public int baseAttack;
        public int baseHealth;
        public bool hideAttackAndHealth;
        public int bloodCost;
        public int bonesCost;
        public int energyCost;
        public List<string> gemsCost;
        public string specialStatIcon;
        public List<string> tribes;
        public List<string> traits;
        public List<string> abilities;
        public List<string> specialAbilities;
        public string evolveIntoName;
        /// <summary>
        /// Read only inside the evolve callback, so it has no effect unless evolveIntoName names a
        /// card.
        /// </summary>
        public int evolveTurns;
        public string defaultEvolutionName;
        public string tailName;
        /// <summary>
        /// Read only when tailName is set, inside the tail callback.
        /// </summary>
        public string tailLostPortrait;
        public string iceCubeName;
        public bool flipPortraitForStrafe;
        public bool onePerDeck;
        public List<string> appearanceBehaviour;
        public string texture;
        public string emissionTexture;
        public string altTexture;
        public string altEmissionTexture;
        public string pixelTexture;
        public string titleGraphic;
        public List<string> decals;
        /// <summary>
        /// Each pair is set on the card as an extended property; keys not listed here are left as
        /// they are.
        /// </summary>
        public Dictionary<string, string> extensionProperties;
        /// <summary>
        /// A list with fewer than three entries makes the displayedName, description or
        /// defaultEvolutionName case throw, since those cases index it directly.
        /// </summary>
        public List<TranslatableString> translatableStrings;
        /// <summary>
        /// Used only in log messages that name the file.
        /// </summary>
        internal string file;
        /// <summary>
        /// Passed to ScanImages.ParseImage so that image names are looked up for this plugin.
        /// </summary>
        internal string pluginName;

        /// <summary>
        /// Each argument is stored as given; the lists and the dictionary are kept by reference.
        /// </summary>
        public CardObject(List<string> fieldsToEdit, string name, string modPrefix, string displayedName, string description, List<string> metaCategories, string cardComplexity, string temple, int baseAttack, int baseHealth, bool hideAttackAndHealth, int bloodCost, int bonesCost, int energyCost, List<string> gemsCost, string specialStatIcon, List<string> tribes, List<string> traits, List<string> abilities, List<string> specialAbilities, string evolveIntoName, int evolveTurns, string defaultEvolutionName, string tailName, string tailLostPortrait, string iceCubeName, bool flipPortraitForStrafe, bool onePerDeck, List<string> appearanceBehaviour, string texture, string emissionTexture, string altTexture, string altEmissionTexture, string pixelTexture, string titleGraphic, List<string> decals, Dictionary<string, string> extensionProperties, List<TranslatableString> translatableStrings, string file = "", string pluginName = "")
        {
            this.fieldsToEdit = fieldsToEdit;
            this.name = name;
            this.modPrefix = modPrefix;
            this.displayedName = displayedName;
            this.description = description;
            this.metaCategories = metaCategories;
            this.cardComplexity = cardComplexity;
            this.temple = temple;
            this.baseAttack = baseAttack;
            this.baseHealth = baseHealth;
            this.hideAttackAndHealth = hideAttackAndHealth;
            this.bloodCost = bloodCost;
            this.bonesCost = bonesCost;
            this.energyCost = energyCost;
            this.gemsCost = gemsCost;
            this.specialStatIcon = specialStatIcon;
            this.tribes = tribes;
            this.traits = traits;
            this.abilities = abilities;
            this.specialAbilities = specialAbilities;
            this.evolveIntoName = evolveIntoName;
            this.evolveTurns = evolveTurns;
            this.defaultEvolutionName = defaultEvolutionName;
            this.tailName = tailName;
            this.tailLostPortrait = tailLostPortrait;
            this.iceCubeName = iceCubeName;
            this.flipPortraitForStrafe = flipPortraitForStrafe;
            this.onePerDeck = onePerDeck;
            this.appearanceBehaviour = appearanceBehaviour;
            this.texture = texture;
            this.emissionTexture = emissionTexture;
            this.altTexture = altTexture;
            this.altEmissionTexture = altEmissionTexture;
            this.pixelTexture = pixelTexture;
            this.titleGraphic = titleGraphic;
            this.decals = decals;
            this.extensionProperties = extensionProperties;
            this.translatableStrings = translatableStrings;
            this.file = file;
            this.pluginName = pluginName;
        }

        /// <summary>
        /// Gives the result at once. An edit whose target card does not exist yet logs an error and
        /// gives null.
        /// </summary>
        public CardInfo ConvertCardObjectToCardInfo(CardInfo existing = null)
        {
            // An edit is either a reload of a given card or a definition with fieldsToEdit.
            bool isEdit = existing != null || !fieldsToEdit.IsNullOrEmpty();
            // Three cases: a given card is edited; fieldsToEdit without a given card edits the
            // card found by name; otherwise a new CardInfo is made.
            CardInfo info = existing ?? (isEdit ? ReferenceResolver.FindCard(name) : new CardInfo());
            if (info == null)
            {
                JSONLoader3.FormatLogger("Error", nameof(CardObject), $"Failed to find the card '{name}' to modify from {Path.GetFileName(file)}.");
                return null;
            }

            // An edit applies only its listed names, in list order; a name with no case applies
            // nothing unless it is a translation key.
            foreach (string field in isEdit ? (IEnumerable<string>)(fieldsToEdit ?? new()) : AllFields) ApplyField(info, field);
            // Only new cards are registered, under the object's modPrefix; edits change the card
            // in place.
            if (!isEdit) CardManager.Add(modPrefix, info);
            return info;
        }

        /// <summary>
        /// A new card is handed on at once; an edit waits, through ReferenceResolver, until its
        /// target card exists.
        /// </summary>
        public void ConvertCardObjectToCardInfo(Action<CardInfo> onConverted, int priority = -1)
        {
            // A new card needs no other card to exist, so it is converted and handed on before
            // this returns.
            if (fieldsToEdit.IsNullOrEmpty())
            {
                onConverted(ConvertCardObjectToCardInfo());
                return;
            }
            // For an edit, onConverted runs only once ReferenceResolver has the target card, and
            // the priority given is passed on to it.
            ReferenceResolver.ResolveCardReference(name, target => onConverted(ConvertCardObjectToCardInfo(target)), priority, $"Card '{name}' [Modification Target] from the following file: {file}");
        }

        private void ApplyField(CardInfo info, string field)
        {
            switch (field)
            {
                case "name": info.name = name; break;
                // Listing "guid" applies the modPrefix value, the same as "modPrefix".
                case "modPrefix": case "guid": info.modPrefix = modPrefix; break;
                // A null code sets every language's non-empty text of displayedName.
                case "displayedName": info.displayedName = displayedName; ApplyTranslations(info, translatableStrings[0], null); break;
                case "description": info.description = description; ApplyTranslations(info, translatableStrings[1], null); break;
                // Names the game does not know are logged and left out of the list.
                case "metaCategories": info.metaCategories = metaCategories.ParseEnums<CardMetaCategory>(nameof(CardObject)); break;
                // An unknown complexity leaves the card's current value, which for a new card is
                // the CardInfo default.
                case "cardComplexity": if (cardComplexity.TryParseEnum(nameof(CardObject), out CardComplexity complexity)) info.cardComplexity = complexity; break;
                case "temple": if (temple.TryParseEnum(nameof(CardObject), out CardTemple cardTemple)) info.temple = cardTemple; break;
                case "baseAttack": info.baseAttack = baseAttack; break;
                case "baseHealth": info.baseHealth = baseHealth; break;
                case "hideAttackAndHealth": info.hideAttackAndHealth = hideAttackAndHealth; break;
                case "bloodCost": info.cost = bloodCost; break;
                case "bonesCost": info.bonesCost = bonesCost; break;
                case "energyCost": info.energyCost = energyCost; break;
                case "gemsCost": info.gemsCost = gemsCost.ParseEnums<GemType>(nameof(CardObject)); break;
                case "specialStatIcon":
                    // Unlike complexity, an empty or unknown icon name resets the card to None.
                    info.specialStatIcon = specialStatIcon.IsNullOrWhitespace() || !specialStatIcon.TryParseEnum(nameof(CardObject), out SpecialStatIcon icon) ? SpecialStatIcon.None : icon;
                    break;
                // Tribes that ParseTribe cannot resolve are dropped, so the card may end with
                // fewer tribes than listed.
                case "tribes": info.tribes = tribes.Select(ParseTribe).Where(x => x.HasValue).Select(x => x.Value).ToList(); break;
                case "traits": info.traits = traits.ParseEnums<Trait>(nameof(CardObject)); break;
                case "abilities": info.abilities = abilities.ParseEnums<Ability>(nameof(CardObject)); break;
                case "specialAbilities": info.specialAbilities = specialAbilities.ParseEnums<SpecialTriggeredAbility>(nameof(CardObject)); break;
                // Both keys rebuild the whole EvolveParams from both fields, so an edit listing
                // only evolveTurns still needs evolveIntoName, or nothing is set.
                case "evolveIntoName": case "evolveTurns":
                    // evolveParams is set only when the named card resolves, which may be after
                    // this method has returned.
                    ResolveCard(evolveIntoName, "evolution", card => info.evolveParams = new EvolveParams { evolution = card, turnsToEvolve = evolveTurns });
                    break;
                case "defaultEvolutionName": info.defaultEvolutionName = defaultEvolutionName; ApplyTranslations(info, translatableStrings[2], null); break;
                case "tailName": case "tailLostPortrait":
                    // An empty tailLostPortrait gives a null texture, as Art returns null for
                    // empty text.
                    ResolveCard(tailName, "tail", card => info.tailParams = new TailParams { tail = card, tailLostPortrait = Art(tailLostPortrait)?.texture });
                    break;
                case "iceCubeName": ResolveCard(iceCubeName, "ice cube", card => info.iceCubeParams = new IceCubeParams { creatureWithin = card }); break;
                case "flipPortraitForStrafe": info.flipPortraitForStrafe = flipPortraitForStrafe; break;
                case "onePerDeck": info.onePerDeck = onePerDeck; break;
                case "appearanceBehaviour": info.appearanceBehaviour = appearanceBehaviour.ParseEnums<CardAppearanceBehaviour.Appearance>(nameof(CardObject)); break;
                // An empty image name sets null, so an edit that lists texture with no value
                // clears the portrait.
                case "texture": info.portraitTex = Art(texture); break;
                case "emissionTexture": info.emissivePortrait = Art(emissionTexture); break;
                case "altTexture": info.alternatePortrait = Art(altTexture); break;
                case "altEmissionTexture": info.alternateEmissivePortrait = Art(altEmissionTexture); break;
                case "pixelTexture": info.pixelPortrait = Art(pixelTexture); break;
                case "titleGraphic": info.titleGraphic = Art(titleGraphic)?.texture; break;
                // Each decal name becomes one texture, in list order.
                case "decals": info.decals = decals.Select(x => (Texture)Art(x).texture).ToList(); break;
                case "extensionProperties":
                    foreach (var property in extensionProperties) info.SetExtendedProperty(property.Key, property.Value);
                    break;
                // For example, the key "description_fr" matches the translatable tied to
                // "description" and sets only the "fr" text; the "_" keeps one field's keys from
                // matching a field whose name merely begins the same way.
                default:
                    // A translation key, such as displayedName_fr, sets only that language.
                    foreach (TranslatableString translatable in translatableStrings)
                        if (field.StartsWith(translatable.TiedTo + "_")) ApplyTranslations(info, translatable, field.Substring(translatable.TiedTo.Length + 1));
                    break;
            }
        }

        /// <summary>
        /// Sets the card's non-empty texts of one translatable field, for every language or for the
        /// one code given.
        /// </summary>
        private static void ApplyTranslations(CardInfo info, TranslatableString translatable, string onlyCode)
        {
            // With no code given, every code in TranslationCodes is tried.
            foreach (string code in onlyCode == null ? TranslationCodes : new List<string> { onlyCode })
            {
                string text = translatable.GetTranslation(code);
                // Empty texts are skipped, so a language the file leaves out keeps whatever
                // translation the card already had.
                if (!string.IsNullOrEmpty(text)) info.SetTranslation(translatable.TiedTo, translatable.GetLanguage(code), text);
            }
        }

        /// <summary>
        /// A built-in tribe by name, or a tribe added through TribeManager, named as guid_name or name.
        /// </summary>
        private Tribe? ParseTribe(string tribe)
        {
            // Added tribes are searched before built-in ones, so an added tribe whose name matches
            // a built-in one takes its place; the first one that matches wins.
            var custom = TribeManager.NewTribes.FirstOrDefault(x => x.guid + "_" + x.name == tribe || x.name == tribe);
            if (custom != null) return custom.tribe;
            // Null means the name matched nothing, and the tribes case drops it.
            return tribe.TryParseEnum(nameof(CardObject), out Tribe builtIn) ? builtIn : null;
        }

        private void ResolveCard(string cardName, string role, Action<CardInfo> onResolved)
        {
            // An empty name registers no reference, so the card's params stay as they were.
            if (cardName.IsNullOrWhitespace()) return;
            // These references use priority 0, unlike the -1 default of the callback conversion.
            ReferenceResolver.ResolveCardReference(cardName, onResolved, 0, $"Card '{name}' [{role} '{cardName}'] from the following file: {file}");
        }

        /// <summary>
        /// Empty or null text gives null without calling ParseImage.
        /// </summary>
        private Sprite Art(string image) => string.IsNullOrEmpty(image) ? null : ScanImages.ParseImage(pluginName, image);
    }
}
