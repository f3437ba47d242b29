/*
 * The keys of a JSONLoaderV2 tribe file (*_tribe.jldr2): a "tribes" array of TribeData entries,
 * as TribeUtils.ParseObject reads them.
 */
namespace JSONLoader3.Cores.JSONLoaderV2Support.Schemas
{
    /// <summary>
    /// One file may hold many tribes, each an item of the top-level "tribes" array.
    /// </summary>
    public class Tribe
    {
        [Tooltip("The tribes that this file adds or edits | Required")]
        public TribeData[] tribes;
    }

    public class TribeData
    {
        /// <summary>
        /// An empty list adds a new tribe; a filled one changes only the named fields.
        /// </summary>
        [Tooltip("Fields of an existing tribe to change; when empty, a new tribe is added")]
        public string[] fieldsToEdit;
        [Tooltip("The tribe's name | Required")]
        public string name;
        [Tooltip("Prefix of the mod that adds the tribe")]
        public string modPrefix;
        [Tooltip("Same as modPrefix")]
        public string guid;
        [Tooltip("Icon: a PNG file in the mod's folder, or base64 text")]
        public string tribeIcon;
        /// <summary>
        /// Tribes shown earlier are printed with this flag as "in tribe choices".
        /// </summary>
        [Tooltip("Whether the tribe is offered in tribe choices")]
        public bool appearInTribeChoices;
        [Tooltip("Card back shown in tribe choices")]
        public string choiceCardBackTexture;
    }
}
