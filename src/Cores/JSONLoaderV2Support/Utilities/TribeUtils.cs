/*
 * Queued tribe files are checked against a generated schema, their "tribes" arrays are turned into
 * TribeDataObject entries, and those are converted into tribe infos that are recorded in a shared
 * list. HandleTribes drives a batch: it writes and loads the schema once, lints each queued pair,
 * and passes files that pass to Parse or, when reloading, to ReloadOrParse. ParseObject is the
 * parsing step that every entry point shares. The reload paths match an entry to a recorded tribe
 * by guid, underscore and name, and change only the fields listed in fieldsToEdit or present in
 * the entry. TrackTribeInfo replaces a record with the same guid and name instead of adding a
 * second one.
 */
using InscryptionAPI.Card;
using JSONLoader3.Cores.JSONLoaderV2Support.Objects;
using JSONLoader3.Cores.JSONLoaderV2Support.Schemas;
using JSONLoader3.Peripheral.JSON_LINT;
using JSONLoader3.Peripheral.JSON_SCHEMA;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Utils;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JSONLoader3.Cores.JSONLoaderV2Support.Utilities
{
    public class TribeUtils
    {
        /// <summary>
        /// Wraps the live list rather than copying it, so tribes recorded later also appear in a
        /// view obtained earlier.
        /// </summary>
        public static ReadOnlyCollection<TribeManager.TribeInfo> allJLDR2TribesPublic => allJLDR2Tribes.AsReadOnly();
        
        /// <summary>
        /// Queue of (plugin name, file) pairs, destructured in that order by HandleTribes.
        /// </summary>
        internal static List<(string, string)> TribesToLoad = new();
        /// <summary>
        /// One record per guid and name pair when added through TrackTribeInfo; a matching record
        /// is overwritten in place.
        /// </summary>
        internal static List<TribeManager.TribeInfo> allJLDR2Tribes = new();

        public static void HandleTribes(bool reloading = false)
        {
            // An empty queue returns before any schema is written.
            if (TribesToLoad.Count == 0) return;
            JSONLoader3.FormatLogger("Debug", nameof(TribeUtils), "Writing JSONLoaderV2's " + typeof(Tribe).Name + "'s Schema so that we can Lint against it.");
            // The schema is written and then loaded once per call, before the loop, so every
            // queued file is linted against the same schema.
            WriteSchema.WriteJSONSchema<Tribe>("JSONLoaderV2");
            JSONLoader3.FormatLogger("Debug", nameof(TribeUtils), "Loading JSONLoaderV2's " + typeof(Tribe).Name + "'s Schema so that we can Lint against it.");
            List<string> schema = LoadSchema.FindAndLoadSchema<Tribe>("JSONLoaderV2");

            foreach ((var pluginName, var file) in TribesToLoad)
            {
                JSONLoader3.FormatLogger("Debug", nameof(TribeUtils), "Linting " + file + " against Schema.");
                (var errors, bool isSuccess) = LintingTools.LintAgainstSchema<Tribe>(file, schema, "JSONLoaderV2");

                // Files that fail linting are skipped. On success, the first tuple item holds the
                // (nest level, property name, raw value) entries that ParseObject reads.
                if (!isSuccess) continue;
                JSONLoader3.FormatLogger("Debug", nameof(TribeUtils), "Linting " + file + " against Schema was Successful, attempting to Parse into a JSONLoaderV2's " + typeof(Tribe).Name + ".");
                if (reloading)
                    ReloadOrParse(errors, file, pluginName);
                else
                    Parse(errors, file, pluginName);
            }
        }

        private static void TrackTribeInfo(TribeManager.TribeInfo info)
        {
            if (info is null) return;

            // A match needs both guid and name to be equal, and null entries are passed over.
            int index = allJLDR2Tribes.FindIndex(x => x is not null && x.guid == info.guid && x.name == info.name);
            // Replacing at the found index keeps the record's position in the list.
            if (index >= 0) { allJLDR2Tribes[index] = info; return; }

            allJLDR2Tribes.Add(info);
        }

        private static void TrackTribeInfo(List<TribeManager.TribeInfo> infos)
        {
            if (infos is null) return;

            foreach(TribeManager.TribeInfo info in infos) { TrackTribeInfo(info); }
        }

        internal static void ReloadOrParse(List<(int, string, string)> JSONTribe, string file, string pluginName)
        {
            TribeObject tribeObject = ParseObject(JSONTribe, file, pluginName);

            // Expects a level-1 "tribes" entry; First throws if there is none.
            string tribesArrayData = JSONTribe.First(x => x.Item1 == 1 && x.Item2 == "tribes").Item3;
            // Items come out in array order, which is the order ParseObject used to build
            // tribeObject.tribes, so index i refers to the same entry in both.
            var itemObjects = LintingTools.GetArrayItems(tribesArrayData);

            for (int i = 0; i < tribeObject.tribes.Count; i++)
            {
                var tribeDataObj = tribeObject.tribes[i];

                // Compares the entry's name with a recorded tribe's guid, an underscore and its
                // name. For example, guid "x" and name "y" give "x_y".
                var existingTribe = allJLDR2Tribes.FirstOrDefault(x => x is not null && x.guid + "_" + x.name == tribeDataObj.name);
                if (existingTribe is null)
                {
                    // No recorded tribe matches, so the entry is created as a new tribe, and each
                    // result goes to TrackTribeInfo.
                    tribeDataObj.ConvertTribeDataObjectIntoTribeInfo(TrackTribeInfo, -1);
                    continue;
                }

                if(tribeDataObj.fieldsToEdit is null || tribeDataObj.fieldsToEdit.Count == 0)
                {
                    // With no explicit list, the fields to change are worked out from the
                    // properties this item actually contains at nest level 2, so fields it leaves
                    // out keep their existing values.
                    tribeDataObj.fieldsToEdit = ReloadableFieldResolver.GetReloadFields(LintingTools.GetObjectProperties(itemObjects[i]), 2);
                }

                // The updated info replaces the existing record because guid and name still match.
                TrackTribeInfo(tribeDataObj.ConvertTribeDataObjectIntoTribeInfo(existingTribe));
            }
        }

        public static void Parse(List<(int, string, string)> JSONTribe, string file, string pluginName)
        {
            TribeObject tribeObject = ParseObject(JSONTribe, file, pluginName);
            // Conversion passes each resulting info to TrackTribeInfo, so it is recorded as it is
            // produced.
            tribeObject.ConvertTribeObjectToTribeInfo(TrackTribeInfo, -1);
        }

        public static List<TribeManager.TribeInfo> ParseImmediate(List<(int, string, string)> JSONTribe, string file, string pluginName)
        {
            TribeObject tribeObject = ParseObject(JSONTribe, file, pluginName);
            // Returns the list directly instead of going through a callback. The result may be
            // null, which is why it is checked before tracking.
            List<TribeManager.TribeInfo> tribes = tribeObject.ConvertTribeObjectToTribeInfo();

            if(tribes is not null)
                TrackTribeInfo(tribes);

            return tribes;
        }

        internal static TribeManager.TribeInfo ReloadImmediate(List<(int, string, string)> JSONTribe, string file, string pluginName, TribeManager.TribeInfo existingInfo)
        {
            if (existingInfo is null) return null;

            TribeObject tribeObject = ParseObject(JSONTribe, file, pluginName);

            // A file holding zero entries, or two or more, is refused because the reload targets a
            // single tribe.
            if(tribeObject.tribes.Count != 1)
            {
                JSONLoader3.FormatLogger("Error", nameof(TribeUtils), "An individual Reload Operation must contain exactly one Tribe.");
                return null;
            }

            TribeDataObject tribeObj = tribeObject.tribes[0];

            var existingName = existingInfo.guid + "_" + existingInfo.name;
            // Stops a file written for one tribe from overwriting another. The comparison uses the
            // same guid_name form as ReloadOrParse.
            if (tribeObj.name != existingName)
            {
                JSONLoader3.FormatLogger("Error", nameof(TribeUtils), $"Attempted to reload '{existingName}' using a JSON definition associated with '{tribeObj.name}'.");
                return null;
            }

            if(tribeObj.fieldsToEdit is null || tribeObj.fieldsToEdit.Count == 0)
            {
                // Works out the fields the same way as ReloadOrParse, using the only item in the
                // array.
                string tribesArrayData = JSONTribe.First(x => x.Item1 == 1 && x.Item2 == "tribes").Item3;
                var itemObjects = LintingTools.GetArrayItems(tribesArrayData);

                tribeObj.fieldsToEdit = ReloadableFieldResolver.GetReloadFields(LintingTools.GetObjectProperties(itemObjects[0]), 2);
            }

            // Unlike ReloadOrParse, the result is returned without being recorded in
            // allJLDR2Tribes.
            return tribeObj.ConvertTribeDataObjectIntoTribeInfo(existingInfo);
        }

        private static TribeObject ParseObject(List<(int, string, string)> JSONTribe, string file, string pluginName)
        {
            // Overwritten with each array item's properties, so it only ever holds the item
            // currently being read.
            List<(int, string, string)> allData = new();

            List<TribeDataObject> dataObjects = new List<TribeDataObject>();
            foreach ((int nest, string name, string data) in JSONTribe)
            {
                // Only the top-level "tribes" array is read; any other top-level properties are
                // ignored.
                if (name == "tribes" && nest == 1)
                {
                    List<string> items = LintingTools.GetArrayItems(data);
                    foreach (string item in items)
                    {
                        allData = LintingTools.GetObjectProperties(item);

                        List<string> fieldsToEdit = new();

                        // These defaults are kept when an item leaves a property out. For example,
                        // appearInTribeChoices stays false.
                        string tribeName = "";
                        string tribeIcon = "";
                        string modPrefix = "";

                        bool appearInTribeChoices = false;
                        string choiceCardBackTexture = "";

                        foreach ((int nestNames, string names, string valueData) in allData)
                        {
                            if (names == "fieldsToEdit" && nestNames == 2)
                            {
                                // For example, ["name", " tribeIcon", ""] becomes name and
                                // tribeIcon: each item is trimmed of spaces and quotes, and blank
                                // items are dropped.
                                fieldsToEdit = LintingTools.GetArrayItems(valueData)
                                    .Select(x => x.Trim().Trim('"'))
                                    .Where(x => !string.IsNullOrEmpty(x))
                                    .ToList();

                                JSONLoader3.FormatLogger("Verbose", nameof(TribeUtils), "Found " + names + " with value of (" + string.Join(", ", fieldsToEdit) + ") successfully while parsing " + typeof(Tribe).Name + " from " + Path.GetFileNameWithoutExtension(pluginName) + " specifically " + Path.GetFileNameWithoutExtension(file) + ".");
                            }
                            if (names == "name" && nestNames == 2)
                            {
                                tribeName = valueData.Trim('"');
                                JSONLoader3.FormatLogger("Verbose", nameof(TribeUtils), "Found " + names + " with value of (" + tribeName + ") successfully while parsing " + typeof(Tribe).Name + " from " + Path.GetFileNameWithoutExtension(pluginName) + " specifically " + Path.GetFileNameWithoutExtension(file) + ".");
                            }
                            // Both keys write the same variable, so if an item has both, whichever
                            // comes later wins.
                            if ((names == "modPrefix" && nestNames == 2) || (names == "guid" && nestNames == 2))
                            {
                                modPrefix = valueData.Trim('"');
                                JSONLoader3.FormatLogger("Verbose", nameof(TribeUtils), "Found " + names + " with value of (" + modPrefix + ") successfully while parsing " + typeof(Tribe).Name + " from " + Path.GetFileNameWithoutExtension(pluginName) + " specifically " + Path.GetFileNameWithoutExtension(file) + ".");
                            }
                            if (names == "tribeIcon" && nestNames == 2)
                            {
                                tribeIcon = valueData.Trim('"');
                                JSONLoader3.FormatLogger("Verbose", nameof(TribeUtils), "Found " + names + " with value of (" + tribeIcon + ") successfully while parsing " + typeof(Tribe).Name + " from " + Path.GetFileNameWithoutExtension(pluginName) + " specifically " + Path.GetFileNameWithoutExtension(file) + ".");
                            }
                            if (names == "appearInTribeChoices" && nestNames == 2)
                            {
                                // The raw value is parsed without trimming quotes. Anything other
                                // than true or false (in any letter case) throws FormatException.
                                appearInTribeChoices = bool.Parse(valueData);
                                JSONLoader3.FormatLogger("Verbose", nameof(TribeUtils), $"Found {names} with value of ({appearInTribeChoices}) successfully while parsing {typeof(Tribe).Name} from {Path.GetFileNameWithoutExtension(pluginName)} specifically {Path.GetFileNameWithoutExtension(file)}.");
                            }
                            if (names == "choiceCardBackTexture" && nestNames == 2)
                            {
                                choiceCardBackTexture = valueData.Trim('"');
                                JSONLoader3.FormatLogger("Verbose", nameof(TribeUtils), "Found " + names + " with value of (" + choiceCardBackTexture + ") successfully while parsing " + typeof(Tribe).Name + " from " + Path.GetFileNameWithoutExtension(pluginName) + " specifically " + Path.GetFileNameWithoutExtension(file) + ".");
                            }
                        }

                        // A blank or missing prefix falls back to this fixed value, so every entry
                        // ends up with a non-empty prefix.
                        if(modPrefix.IsNullOrWhitespace())
                        {
                            modPrefix = "SampleAuthor.SampleDev.Inscryption.JSON.CSVLoader";
                        }

                        TribeDataObject obj = new TribeDataObject(fieldsToEdit, tribeName, tribeIcon, modPrefix, appearInTribeChoices, choiceCardBackTexture, file, pluginName);
                        dataObjects.Add(obj);
                    }
                }
            }

            // If no level-1 "tribes" entry was found, the object is built with an empty list.
            var tribeObject = new TribeObject(dataObjects, file, pluginName);
            return tribeObject;
        }
    }
}
