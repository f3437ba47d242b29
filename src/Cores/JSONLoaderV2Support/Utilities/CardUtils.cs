/*
 * Turns queued card definition files into CardInfo objects and keeps a list of them with one entry
 * per card name. HandleCards writes and loads the card schema once, lints each queued file against
 * it, and sends every file that passes either to Parse or, when reloading, to ReloadOrParse. Every
 * route first calls ParseObject, which reads the linter's (level, key, value) tuples into a
 * CardObject and fills defaults for missing fields. The CardObject then builds a new CardInfo or
 * updates an existing one. Within this class, only TrackCardInfo writes to allJLDR2Cards, and it
 * replaces any entry with the same name.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using JSONLoader3.Cores.JSONLoaderV2Support.Objects;
using JSONLoader3.Cores.JSONLoaderV2Support.Schemas;
using JSONLoader3.Peripheral.JSON_LINT;
using JSONLoader3.Peripheral.JSON_SCHEMA;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Extensions;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Utils;
using JSONLoader3.Subperipheral.JSONLoaderTranslatables;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using static JSONLoader3.Subperipheral.JSONLoaderTranslatables.GetAllLanguageCodesUtil;
using static JSONLoader3.JSONLoader3;
using static JSONLoader3.Peripheral.JSON_SCHEMA.WriteSchema;

namespace JSONLoader3.Cores.JSONLoaderV2Support.Utilities
{
    /// <summary>
    /// Static state shared by every caller. Each CardsToLoad entry is a (mod GUID, file path) pair,
    /// and the GUID is passed on as pluginName. HandleCards returns before writing the schema when
    /// the queue is empty. It loads the schema once and reuses it for every file, and it skips any
    /// file whose lint fails. Nothing here clears CardsToLoad, so a later HandleCards(true) walks
    /// the same list again. On that pass ReloadOrParse parses a file as new when no tracked card
    /// has its parsed name; otherwise it passes the tracked CardInfo to ReloadImmediate and tracks
    /// the result.
    /// </summary>
    public class CardUtils
    {
        //list to store the file paths of cards
        internal static List<(string, string)> CardsToLoad = new List<(string, string)>();

        //list to store tracked CardInfo objects
        internal static List<CardInfo> allJLDR2Cards = new List<CardInfo>();

        //read-only public accessor for allJLDR2Cards
        public static System.Collections.ObjectModel.ReadOnlyCollection<CardInfo> allJLDR2CardsPublic
        {
            // Wraps the live list instead of copying it, so callers see later additions and
            // in-place replacements but cannot change the list. Each get creates a new wrapper.
            get => allJLDR2Cards.AsReadOnly();
        }

        //call this to handle any cards from JSONLoaderV2 cards directory
        public static void HandleCards(bool reloading = false)
        {
            //stop if there are no files to parse
            if (CardsToLoad.Count.Equals(0))
            {
                //return
                return;
            }

            //debug logging
            FormatLogger("Debug", nameof(CardUtils), $"Writing JSONLoaderV2's {typeof(Schemas.Card).Name}'s Schema so that we can Lint against it.");

            //write schema
            WriteJSONSchema<Schemas.Card>("JSONLoaderV2");

            //debug logging
            FormatLogger("Debug", nameof(CardUtils), $"Loading JSONLoaderV2's {typeof(Schemas.Card).Name}'s Schema so that we can Lint against it.");

            //grab schema but only once
            List<string> schema = LoadSchema.FindAndLoadSchema<Schemas.Card>("JSONLoaderV2");

            //for each card json located in 'card' directory
            foreach ((string, string) file in CardsToLoad)
            {
                //obtain the modGUID
                string modGUID = file.Item1;

                //obtain the file path
                string fullFilePath = file.Item2;

                //debug logging
                FormatLogger("Debug", nameof(CardUtils), $"Linting {fullFilePath} against Schema.");

                //lint the JSON against the schema
                var (JSONCard, LintSuccess) = LintingTools.LintAgainstSchema<Schemas.Card>(fullFilePath, schema, SCHEMA_NAME: "JSONLoaderV2");

                //if the file failed to lint
                if (!LintSuccess)
                {
                    //skip the file
                    continue;
                }

                //debug logging
                FormatLogger("Debug", nameof(CardUtils), $"Linting {fullFilePath} against Schema was Successful, attempting to Parse into a JSONLoaderV2's {typeof(Schemas.Card).Name}.");

                //parse!
                if (reloading) ReloadOrParse(JSONCard, fullFilePath, modGUID);
                else Parse(JSONCard, fullFilePath, modGUID);
            }
        }
        #region tracking and parsing

        //Tracking CardInfo objects
        private static void TrackCardInfo(CardInfo info)
        {
            //if the info is null, return
            if (info == null) return;

            //check if a card with the same name already exists in the list
            int existingIndex = allJLDR2Cards.FindIndex(x => x != null && x.name == info.name);

            //if a card with the same name exists, replace it with the new info, preventing duplicates
            if (existingIndex >= 0)
            {
                // Replacing at the found index keeps the card's position and prevents a second
                // entry for the same name. Example: the list holds [Wolf, Bat] and a new info
                // named Bat arrives; the list stays two long with the new Bat at index 1. A new
                // info named Mole is appended at index 2. The lookup skips null list entries, and
                // ReloadOrParse relies on the same name match to decide between a reload and a
                // fresh parse.
                allJLDR2Cards[existingIndex] = info;
            }
            
            //otherwise, add the new info to the list
            else allJLDR2Cards.Add(info);
        }

        //handle reloading/parsing CardObject
        internal static void ReloadOrParse(List<(int, string, string)> JSONCard, string file, string pluginName)
        {
            //try to get CardObject for this file
            CardObject objectCard = ParseObject(JSONCard, file, pluginName);

            //find if a card with the same name already exists in the list
            CardInfo? existingCard = (from x in CardUtils.allJLDR2Cards where x.name == objectCard.name select x).FirstOrDefault();

            //if a card with the same name doesn't exist, parse as normal
            if (existingCard == null)
            {
                //parse as normal
                Parse(JSONCard, file, pluginName);
            }
            else
            {
                //re-parse the CardObject immediately to generate a new CardInfo for reloading, then track it
                TrackCardInfo(ReloadImmediate(JSONCard, file, pluginName, existingCard));
            }
        }

        //parse CardObject
        public static void Parse(List<(int, string, string)> JSONCard, string file, string pluginName)
        {
            //parse!
            CardObject objectCard = ParseObject(JSONCard, file, pluginName);

            //convert CardObject to CardInfo
            objectCard.ConvertCardObjectToCardInfo((info) =>
            {
                //if the info is null, log it properly and return
                if (info == null)
                {
                    // ConvertCardObjectToCardInfo hands its result to this callback, whereas
                    // ParseImmediate takes it as a return value. A null result is logged and
                    // nothing is tracked, so any earlier entry with the same name stays as it was.
                    FormatLogger("Error", nameof(CardUtils), $"Returning early because the resultant info was null. The error that caused this is on the previous line from the CardObject class.");
                    // This return leaves only the callback, not Parse itself.
                    return;
                }

                //track card info if not found by name already
                TrackCardInfo(info);
            });
        }

        //for if you want to parse CardObject and get the CardInfo immediately
        public static CardInfo? ParseImmediate(List<(int, string, string)> JSONCard, string file, string pluginName)
        {
            //parse!
            CardObject objectCard = ParseObject(JSONCard, file, pluginName);

            //convert CardObject to CardInfo
            var info = objectCard.ConvertCardObjectToCardInfo();

            //track card info if not found by name already, null will just return
            if (info != null) TrackCardInfo(info);

            //return info
            return info;
        }

        //for if you want to reload a CardObject (used during reloading, overloaded to allow existing CardInfo to be passed in)
        internal static CardInfo? ReloadImmediate(List<(int, string, string)> JSONCard, string file, string pluginName, CardInfo? existingInfo)
        {
            //if the info is null, return null
            if (existingInfo == null) return null;

            //parse!
            CardObject objectCard = ParseObject(JSONCard, file, pluginName);

            //if the objectCard name does not match the existingCard name, log it properly and return null
            if (objectCard.name != existingInfo.name)
            {
                // A reload writes into an existing CardInfo, so the definition must carry that
                // card's name. Example: reloading 'Wolf' from a file whose name field is 'Wolf2'
                // lands here and gives null. On the ReloadOrParse route the existing card was
                // found by this same parsed name, so only other callers can reach this branch.
                // Past this check, an absent or empty fieldsToEdit is filled from
                // ReloadableFieldResolver using the same tuples, so a file without that key still
                // has a field list for the update.
                FormatLogger("Error", nameof(CardUtils), $"Attempted to reload '{existingInfo.name}' using a JSON definition associated with '{objectCard.name}'.");
                // ReloadOrParse passes this null to TrackCardInfo, which ignores null, so the
                // tracked card is left unchanged.
                return null;
            }
            //this is just a fail safe thing, so that even if the json had no "fieldsToEdit" it will default to the reloadable fields resolved from the json
            if (objectCard.fieldsToEdit == null || objectCard.fieldsToEdit.Count == 0) objectCard.fieldsToEdit = ReloadableFieldResolver.GetReloadFields(JSONCard);

            //convert CardObject to CardInfo
            var info = objectCard.ConvertCardObjectToCardInfo(existingInfo);

            //return info
            return info;
        }

        //private method for parsing the CardObject from JSON
        private static CardObject ParseObject(List<(int, string, string)> JSONCard, string file, string pluginName)
        {
            //declare variables

            //[REQUIRED]
            List<string> fieldsToEdit = new();
            // ParseObject gives every field a default and overwrites it only when a tuple with
            // level 1 has the matching key. Tuples at any other level are ignored. The checks
            // below are separate ifs rather than else-ifs, so each tuple is tested against every
            // key. If a key appears twice, the field ends with the later value.
            string name = "";

            //[REQUIRED FOR MULTIMOD]
            string modPrefix = ""; //'guid' for JSONLoaderV2 cards

            //[REQUIRED]
            string displayedName = "";
            // String fields are stored after value.Trim('"'), which strips every leading and
            // trailing double quote. Example: "\"Wolf\"" becomes Wolf. An absent key leaves the
            // empty default.
            string description = "";
            // List fields go through LintingTools.GetArrayItems. Each item is then trimmed of
            // whitespace and quotes, and items left empty are dropped. Example: an array text with
            // items "Rare" and "" gives a one-item list [Rare]. An absent key leaves an empty
            // list.
            List<string> metaCategories = new();
            // Used when the file has no cardComplexity key. It is passed to CardObject as raw
            // text, like temple below.
            string cardComplexity = "Vanilla";
            // Used when the file has no temple key.
            string temple = "Nature";
            // Integer fields use int.Parse. It throws FormatException on non-integer text and
            // OverflowException outside the Int32 range. Nothing in ParseObject catches either
            // exception, so it ends the parse of that file.
            int baseAttack = 0;
            // Health starts at 1 while attack starts at 0, so a file that sets neither gives a 0/1
            // card.
            int baseHealth = 1;
            // Boolean fields use bool.Parse, which accepts "true" or "false" in any letter case
            // and throws on anything else.
            bool hideAttackAndHealth = false;
            // The blood, bones and energy costs all start at 0, so an absent cost key means that
            // cost is not charged.
            int bloodCost = 0;
            int bonesCost = 0;
            int energyCost = 0;
            // Gem costs are kept as a list of names taken from the array items.
            List<string> gemsCost = new();
            // Stays empty when the file sets no special stat icon.
            string specialStatIcon = "";
            List<string> tribes = new();
            List<string> traits = new();
            List<string> abilities = new();
            List<string> specialAbilities = new();
            string evolveIntoName = "";
            // Starts at 1, so a card that names evolveIntoName but sets no evolveTurns gets a
            // one-turn value.
            int evolveTurns = 1;
            // defaultEvolutionName has a translatable counterpart filled below, stored at index 2
            // of translatableStrings.
            string defaultEvolutionName = "";
            string tailName = "";
            string tailLostPortrait = "";
            string iceCubeName = "";
            // Stays false unless the file sets flipPortraitForStrafe to true.
            bool flipPortraitForStrafe = false;
            bool onePerDeck = false;
            // Appearance behaviours follow the same array rules as the other list fields.
            List<string> appearanceBehaviour = new();
            // Art fields hold the raw text from the file. Each stays an empty string when its key
            // is absent.
            string texture = "";
            string emissionTexture = "";
            string altTexture = "";
            string altEmissionTexture = "";
            string pixelTexture = "";
            string titleGraphic = "";
            // Decals are read with the same array parsing as the other lists.
            List<string> decals = new();
            //END OF CardObject VARIABLES

            Dictionary<string, string> extensionProperties = new();
            // Just above, extensionProperties stays empty unless the file has that key. Its
            // dictionary is then built by ToDictionary keyed on property name, which throws
            // ArgumentException if a name repeats. The three TranslatableStrings here must stay in
            // this order, because the branches below write to them by index: 0 for displayedName,
            // 1 for description, 2 for defaultEvolutionName. Reordering this initializer would
            // send translations into the wrong field.
            List<TranslatableString> translatableStrings = new() 
            {
                        new TranslatableString("displayedName"),
                        new TranslatableString("description"),
                        new TranslatableString("defaultEvolutionName")
            };

            //loop through JSONCard
            foreach ((int, string, string) param in JSONCard)
            {
                //obtain the valueTypeLevel
                int valueTypeLevel = param.Item1;

                //obtain key string
                string key = param.Item2;

                //obtain value string
                string value = param.Item3;

                //assign values to their relative variables

                #region fieldsToEdit
                //fieldsToEdit
                if (key == "fieldsToEdit" && valueTypeLevel == 1)
                {
                    //parse the values
                    fieldsToEdit = LintingTools.GetArrayItems(value).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", fieldsToEdit)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region name
                //name
                if (key == "name" && valueTypeLevel == 1)
                {
                    //parse the value
                    name = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({name}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region modPrefix
                //modPrefix
                if ((key == "modPrefix" && valueTypeLevel == 1) || (key == "guid" && valueTypeLevel == 1))
                {
                    //parse the value
                    modPrefix = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({modPrefix}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region displayedName
                //displayedName
                if (key == "displayedName" && valueTypeLevel == 1)
                {
                    //parse the value
                    displayedName = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({displayedName}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region description
                //description
                if (key == "description" && valueTypeLevel == 1)
                {
                    //parse the value
                    description = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({description}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region metaCategories
                //metaCategories
                if (key == "metaCategories" && valueTypeLevel == 1)
                {
                    //parse the values
                    metaCategories = LintingTools.GetArrayItems(value).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", metaCategories)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region cardComplexity
                //cardComplexity
                if (key == "cardComplexity" && valueTypeLevel == 1)
                {
                    //parse the value
                    cardComplexity = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({cardComplexity}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region temple
                //temple
                if (key == "temple" && valueTypeLevel == 1)
                {
                    //parse the value
                    temple = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({temple}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region baseAttack
                //baseAttack
                if (key == "baseAttack" && valueTypeLevel == 1)
                {
                    //parse the value
                    baseAttack = int.Parse(value);

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({baseAttack}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region baseHealth
                //baseHealth
                if (key == "baseHealth" && valueTypeLevel == 1)
                {
                    //parse the value
                    baseHealth = int.Parse(value);

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({baseHealth}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region hideAttackAndHealth
                //hideAttackAndHealth
                if (key == "hideAttackAndHealth" && valueTypeLevel == 1)
                {
                    //parse the value
                    hideAttackAndHealth = bool.Parse(value);

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({hideAttackAndHealth}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region bloodCost
                //bloodCost
                if (key == "bloodCost" && valueTypeLevel == 1)
                {
                    //parse the value
                    bloodCost = int.Parse(value);

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({bloodCost}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region bonesCost
                //bonesCost
                if (key == "bonesCost" && valueTypeLevel == 1)
                {
                    //parse the value
                    bonesCost = int.Parse(value);

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({bonesCost}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region energyCost
                //energyCost
                if (key == "energyCost" && valueTypeLevel == 1)
                {
                    //parse the value
                    energyCost = int.Parse(value);

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({energyCost}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region gemsCost
                //gemsCost
                if (key == "gemsCost" && valueTypeLevel == 1)
                {
                    //parse the values
                    gemsCost = LintingTools.GetArrayItems(value).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", gemsCost)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region specialStatIcon
                //specialStatIcon
                if (key == "specialStatIcon" && valueTypeLevel == 1)
                {
                    //parse the value
                    specialStatIcon = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({specialStatIcon}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region tribes
                //tribes
                if (key == "tribes" && valueTypeLevel == 1)
                {
                    //parse the values
                    tribes = LintingTools.GetArrayItems(value).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", tribes)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region traits
                //traits
                if (key == "traits" && valueTypeLevel == 1)
                {
                    //parse the values
                    traits = LintingTools.GetArrayItems(value).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", traits)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region abilities
                //abilities
                if (key == "abilities" && valueTypeLevel == 1)
                {
                    //parse the values
                    abilities = LintingTools.GetArrayItems(value).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", abilities)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region specialAbilities
                //specialAbilities
                if (key == "specialAbilities" && valueTypeLevel == 1)
                {
                    //parse the values
                    specialAbilities = LintingTools.GetArrayItems(value).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", specialAbilities)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region evolveIntoName
                //evolveIntoName
                if (key == "evolveIntoName" && valueTypeLevel == 1)
                {
                    //parse the value
                    evolveIntoName = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({evolveIntoName}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region evolveTurns
                //evolveTurns
                if (key == "evolveTurns" && valueTypeLevel == 1)
                {
                    //parse the value
                    evolveTurns = int.Parse(value);

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({evolveTurns}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region defaultEvolutionName
                //defaultEvolutionName
                if (key == "defaultEvolutionName" && valueTypeLevel == 1)
                {
                    //parse the value
                    defaultEvolutionName = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({defaultEvolutionName}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region tailName
                //tailName
                if (key == "tailName" && valueTypeLevel == 1)
                {
                    //parse the value
                    tailName = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({tailName}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region tailLostPortrait
                //tailLostPortrait
                if (key == "tailLostPortrait" && valueTypeLevel == 1)
                {
                    //parse the value
                    tailLostPortrait = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({tailLostPortrait}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region iceCubeName
                //iceCubeName
                if (key == "iceCubeName" && valueTypeLevel == 1)
                {
                    //parse the value
                    iceCubeName = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({iceCubeName}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region flipPortraitForStrafe
                //flipPortraitForStrafe
                if (key == "flipPortraitForStrafe" && valueTypeLevel == 1)
                {
                    //parse the value
                    flipPortraitForStrafe = bool.Parse(value);

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({flipPortraitForStrafe}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region onePerDeck
                //onePerDeck
                if (key == "onePerDeck" && valueTypeLevel == 1)
                {
                    //parse the value
                    onePerDeck = bool.Parse(value);

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({onePerDeck}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region appearanceBehaviour
                //appearanceBehaviour
                if (key == "appearanceBehaviour" && valueTypeLevel == 1)
                {
                    //parse the values
                    appearanceBehaviour = LintingTools.GetArrayItems(value).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", appearanceBehaviour)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region texture
                //texture
                if (key == "texture" && valueTypeLevel == 1)
                {
                    //parse the value
                    texture = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({texture}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region emissionTexture
                //emissionTexture
                if (key == "emissionTexture" && valueTypeLevel == 1)
                {
                    //parse the value
                    emissionTexture = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({emissionTexture}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region altTexture
                //altTexture
                if (key == "altTexture" && valueTypeLevel == 1)
                {
                    //parse the value
                    altTexture = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({altTexture}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region altEmissionTexture
                //altEmissionTexture
                if (key == "altEmissionTexture" && valueTypeLevel == 1)
                {
                    //parse the value
                    altEmissionTexture = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({altEmissionTexture}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region pixelTexture
                //pixelTexture
                if (key == "pixelTexture" && valueTypeLevel == 1)
                {
                    //parse the value
                    pixelTexture = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({pixelTexture}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region titleGraphic
                //titleGraphic
                if (key == "titleGraphic" && valueTypeLevel == 1)
                {
                    //parse the value
                    titleGraphic = value.Trim('"');

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({titleGraphic}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region decals
                //decals
                if (key == "decals" && valueTypeLevel == 1)
                {
                    //parse the values
                    decals = LintingTools.GetArrayItems(value).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", decals)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region extensionProperties
                //extensionProperties
                if (key == "extensionProperties" && valueTypeLevel == 1)
                {
                    //parse the values
                    extensionProperties = LintingTools.GetObjectProperties(value).ToDictionary(x => x.Item2, x => x.Item3.Trim().Trim('"'));

                    //debug logging
                    FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({string.Join(", ", extensionProperties.Select(x => $"{x.Key}: {x.Value}"))}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                }
                #endregion

                #region translatable strings
                // For every tuple this loop compares the key against each code in
                // TranslationCodes, whatever the key is. A key matches only in the form field
                // name, underscore, code, with level 1. Example: if code c is in the list, a key
                // of "description_" + c goes to index 1. A suffix that is not in the list matches
                // nothing and is dropped. A repeated key calls ReplaceTranslation again with the
                // later value.
                foreach (string language in TranslationCodes)
                {
                    #region displayedName
                    //displayedName
                    if (key == $"displayedName_{language}" && valueTypeLevel == 1)
                    {
                        // Index 0 is the displayedName entry created first in the initializer.
                        translatableStrings[0].ReplaceTranslation(language, value.Trim('"'));

                        //debug logging
                        FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({translatableStrings[0].GetTranslation(language)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                    }
                    #endregion

                    #region description
                    //description
                    if (key == $"description_{language}" && valueTypeLevel == 1)
                    {
                        // Index 1 is the description entry.
                        translatableStrings[1].ReplaceTranslation(language, value.Trim('"'));

                        //debug logging
                        FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({translatableStrings[1].GetTranslation(language)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                    }
                    #endregion

                    #region defaultEvolutionName
                    //defaultEvolutionName
                    if (key == $"defaultEvolutionName_{language}" && valueTypeLevel == 1)
                    {
                        // Index 2 is the defaultEvolutionName entry.
                        translatableStrings[2].ReplaceTranslation(language, value.Trim('"'));

                        //debug logging
                        FormatLogger("Verbose", nameof(CardUtils), $"Found {key} with value of ({translatableStrings[2].GetTranslation(language)}) successfully while parsing {typeof(Schemas.Card).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                    }
                    #endregion
                }
                #endregion
            }

            // Covers both a missing modPrefix or guid key, since the default is empty, and a value
            // that is only whitespace. If both keys are present, the one that came later in the
            // tuple list has already won.
            if (modPrefix.IsNullOrWhitespace())
            {
                // A fixed fallback identifier, so a card built without any prefix still gets one.
                modPrefix = "Talvirix.DRAMELIN.Inscryption.JSON.CSVLoader";
            }

            //create CardObject instance
            CardObject objectCard = new(fieldsToEdit, name, modPrefix, displayedName, description, metaCategories, cardComplexity, temple, baseAttack, baseHealth, hideAttackAndHealth, bloodCost, bonesCost, energyCost, gemsCost, specialStatIcon, tribes, traits, abilities, specialAbilities, evolveIntoName, evolveTurns, defaultEvolutionName, tailName, tailLostPortrait, iceCubeName, flipPortraitForStrafe, onePerDeck, appearanceBehaviour, texture, emissionTexture, altTexture, altEmissionTexture, pixelTexture, titleGraphic, decals, extensionProperties, translatableStrings, file, pluginName);

            //return object
            return objectCard;
        }
        #endregion
    }
}
