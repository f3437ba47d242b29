/*
 * Turns tribe entries from a loaded data file into TribeInfo objects, either registering a new
 * tribe through TribeManager or editing listed fields of a tribe already in NewTribes. TribeObject
 * holds a file's entries and hands each to TribeDataObject, which either returns the result at
 * once or passes it to a callback. An entry with any fieldsToEdit is an edit, while an empty or
 * missing list means creation. For edits, the callback path goes through ReferenceResolver with
 * the bare tribe name and runs the conversion from its callback.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using JSONLoader3;
using JSONLoader3.Subperipheral.ImageHandling;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static InscryptionAPI.Card.TribeManager;

namespace JSONLoader3.Cores.JSONLoaderV2Support.Objects
{
    /// <summary>
    /// The JSONLoader V2 format
    /// <para>
    /// This class converts the inputted data into <see cref="TribeInfo"/>
    /// for use in JSONLoader
    /// </para>
    /// </summary>
    public class TribeObject
    {
        public List<TribeDataObject> tribes { get; set; }
        internal string file { get; set; }
        internal string pluginName { get; set; }
        public TribeObject(List<TribeDataObject> tribes, string file = "", string pluginName = "")
        {
            this.tribes = tribes;
            this.file = file;
            this.pluginName = pluginName;
        }
        /// <summary>
        /// Collects converted entries in order and drops any that come back null. It returns null
        /// rather than an empty list when none are left, so callers must check for null.
        /// </summary>
        public List<TribeInfo> ConvertTribeObjectToTribeInfo()
        {
            List<TribeInfo> ret = new();
            foreach (var tribe in tribes)
            {
                var tribeInfo = tribe.ConvertTribeDataObjectIntoTribeInfo();
                if (tribeInfo == null)
                {
                    JSONLoader3.FormatLogger("Error", "TribeObject", "Skipping Tribe Info because the resultant info was null. The error that caused this is on the previous line.");
                    continue;
                }
                ret.Add(tribeInfo);
            }
            if (ret.Count == 0)
            {
                JSONLoader3.FormatLogger("Error", "TribeObject", "Returning early because the resultant list of info was null. The error that caused this is on one of the previous lines from the TribeObject class.");
                return null;
            }
            return ret;
        }
        /// <summary>
        /// Results arrive one at a time through onConverted, possibly later for edit entries. Null
        /// results are logged and never reach the callback, and priority is passed through
        /// unchanged.
        /// </summary>
        public void ConvertTribeObjectToTribeInfo(Action<TribeInfo> onConverted, int priority = -1)
        {
            foreach (var tribe in tribes)
            {
                tribe.ConvertTribeDataObjectIntoTribeInfo(info =>
                {
                    if (info == null)
                    {
                        JSONLoader3.FormatLogger("Error", "TribeObject", "Skipping Tribe Info because the resultant info was null.");
                        return;
                    }
                    onConverted(info);
                }, priority);
            }
        }
    }
    /// <summary>
    /// The JSONLoader V2 format
    /// <para>
    /// This class converts the inputted data into <see cref="TribeInfo"/>
    /// for use in JSONLoader
    /// </para>
    /// </summary>
    public class TribeDataObject
    {
        /// <summary>
        /// Used whenever modPrefix is null or whitespace, both to build the stored name and to
        /// strip the prefix back off.
        /// </summary>
        private const string DefaultPrefix = "ExampleAuthor.Inscryption.JSON.CSVLoader";

        public List<string> fieldsToEdit { get; set; }
        public string name { get; set; }
        public string modPrefix { get; set; }
        public string tribeIcon { get; set; }
        public bool appearInTribeChoices { get; set; }
        public string choiceCardBackTexture { get; set; }
        internal string file { get; set; }
        internal string pluginName { get; set; }
        public TribeDataObject(List<string> fieldsToEdit, string name, string tribeIcon, string modPrefix = "", bool appearInTribeChoices = false, string choiceCardBackTexture = "", string file = "", string pluginName = "")
        {
            this.fieldsToEdit = fieldsToEdit;
            // Stores the full prefixed name. With a blank modPrefix and name "Bird", this becomes
            // the default prefix, an underscore, then "Bird". Later lookups strip "prefix_" off
            // again to get the bare name.
            this.name = (modPrefix.IsNullOrWhitespace() ? DefaultPrefix : modPrefix) + "_" + name;
            this.modPrefix = modPrefix.IsNullOrWhitespace() ? DefaultPrefix : modPrefix;
            this.tribeIcon = tribeIcon;
            this.appearInTribeChoices = appearInTribeChoices;
            this.choiceCardBackTexture = choiceCardBackTexture;
            this.file = file;
            this.pluginName = pluginName;
        }
        public TribeInfo ConvertTribeDataObjectIntoTribeInfo()
        {
            return ConvertTribeDataObjectIntoTribeInfo(null);
        }
        /// <summary>
        /// An edit when reloadTarget is given or fieldsToEdit has entries, otherwise a new
        /// registration.
        /// </summary>
        internal TribeInfo ConvertTribeDataObjectIntoTribeInfo(TribeInfo reloadTarget)
        {
            TribeInfo ret = null;
            // A reload with no field list gets an empty one so the Contains checks below work on a
            // list, and no field is changed.
            if (reloadTarget != null && fieldsToEdit == null)
            {
                fieldsToEdit = new();
            }
            if (reloadTarget != null || !fieldsToEdit.IsNullOrEmpty())
            {
                // Without a reload target, the tribe is matched by bare name, e.g. "Bird", against
                // NewTribes, and the first match wins.
                var tribeReferenced = reloadTarget ?? NewTribes.FirstOrDefault(x => x.name == name.Replace((modPrefix.IsNullOrWhitespace() ? DefaultPrefix : modPrefix) + "_", ""));
                if (tribeReferenced == null)
                {
                    JSONLoader3.FormatLogger("Error", "TribeObject", "Failed to find the specified TribeInfo associated with " + name.Replace((modPrefix.IsNullOrWhitespace() ? DefaultPrefix : modPrefix) + "_", ""));
                    return null;
                }
                if (tribeReferenced != null)
                {
                    // ret is the found object itself, so the edits below change the registered
                    // tribe in place.
                    ret = tribeReferenced;
                    if (fieldsToEdit.Contains("tribeIcon"))
                    {
                        ret.icon = ScanImages.ParseImage(pluginName, tribeIcon);
                    }
                    if (fieldsToEdit.Contains("appearInTribeChoices"))
                    {
                        ret.tribeChoice = appearInTribeChoices;
                    }
                    // Unlike the icon, the card back is replaced only when a texture name was
                    // given. An empty value keeps the old card back.
                    if (fieldsToEdit.Contains("choiceCardBackTexture") && !string.IsNullOrEmpty(choiceCardBackTexture))
                    {
                        ret.cardback = ScanImages.ParseImage(pluginName, choiceCardBackTexture).texture;
                    }
                }
                return ret;
            }
            Texture2D tex = null;
            if (!string.IsNullOrEmpty(choiceCardBackTexture))
            {
                tex = ScanImages.ParseImage(pluginName, choiceCardBackTexture).texture;
            }
            // Registers the tribe under the prefix with the bare name and the parsed icon's
            // texture. tex stays null if no card back was named.
            var info = TribeManager.Add(modPrefix.IsNullOrWhitespace() ? DefaultPrefix : modPrefix, name.Replace(modPrefix + "_", ""), ScanImages.ParseImage(pluginName, tribeIcon).texture, appearInTribeChoices, tex);
            ret = TribeManager.GetCustomTribeInfo(info);
            return ret;
        }
        public void ConvertTribeDataObjectIntoTribeInfo(Action<TribeInfo> onConverted, int priority = -1)
        {
            // Entries with no fields to edit are creations and convert immediately.
            if (fieldsToEdit.IsNullOrEmpty())
            {
                onConverted(ConvertTribeDataObjectIntoTribeInfo());
                return;
            }
            string tribeName = name.Replace((modPrefix.IsNullOrWhitespace() ? DefaultPrefix : modPrefix) + "_", "");
            // The callback ignores the resolved reference and calls the parameterless conversion,
            // which looks the tribe up in NewTribes by name. The description string names the
            // entry and its file.
            Subperipheral.JSONLoaderAPI.Shared.Utils.ReferenceResolver.ResolveTribeReference(tribeName, reference => onConverted(ConvertTribeDataObjectIntoTribeInfo()), priority, "Tribe '" + this.name + "' [Modification Target] from the following file: " + file);
        }
    }
}
