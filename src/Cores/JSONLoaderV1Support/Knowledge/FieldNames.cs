namespace JSONLoader3.Cores.JSONLoaderV1Support.Knowledge
{
    /// <summary>
    /// The old card format's keys whose names differ from the V2 keys that CardObject applies.
    /// </summary>
    public class FieldNames
    {
        private static readonly Dictionary<string, string> V1ToV2 = new()
        {
            { "cost", "bloodCost" },
            { "evolveInto", "evolveIntoName" },
            { "portrait", "texture" },
            { "altPortrait", "altTexture" },
            { "pixelPortrait", "pixelTexture" },
        };

        public static string ToV2(string v1Name) => V1ToV2.TryGetValue(v1Name, out var v2Name) ? v2Name : v1Name;
    }
}
