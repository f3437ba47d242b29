/*
 * Lints a definition file against a schema written by WriteSchema, and splits raw JSON into the
 * (nesting level, property name, raw value) tuples that the parsers read. A raw value is the
 * property's JSON text, so a string keeps its quotes. Level 1 is the file's top object; the
 * properties of an object inside one of its values, or inside an array item, are one level deeper.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSONLoader3.Peripheral.JSON_LINT
{
    public class LintingTools
    {
        /// <summary>
        /// Invalid JSON, a property of the wrong type or a missing required property is logged
        /// with the file's name and gives false with no tuples.
        /// </summary>
        public static (List<(int, string, string)>, bool) LintAgainstSchema<T>(string file, List<string> schema, string SCHEMA_NAME)
        {
            var tuples = new List<(int, string, string)>();
            var errors = new List<string>();
            try
            {
                JObject document = JObject.Parse(File.ReadAllText(file));
                Validate(document, JObject.Parse(string.Join("\n", schema)), "$", errors);
                if (errors.Count == 0) Collect(document, 1, tuples, deep: true);
            }
            catch (Exception error) when (error is JsonException or IOException or UnauthorizedAccessException)
            {
                errors.Add(error.Message);
            }

            foreach (string error in errors)
                JSONLoader3.FormatLogger("Error", nameof(LintingTools), $"{Path.GetFileName(file)} failed to lint against {SCHEMA_NAME}'s {typeof(T).Name} Schema: {error}");

            return errors.Count == 0 ? (tuples, true) : (new List<(int, string, string)>(), false);
        }

        /// <summary>
        /// The raw text of each item of a JSON array; text that is not an array gives no items.
        /// </summary>
        public static List<string> GetArrayItems(string rawArray)
        {
            try
            {
                return JArray.Parse(rawArray).Select(x => x.ToString(Formatting.None)).ToList();
            }
            catch (JsonException)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// The items of a JSON array of names, trimmed of whitespace and quotes, with blank items dropped.
        /// </summary>
        internal static List<string> GetArrayStrings(string rawArray)
            => GetArrayItems(rawArray).Select(x => x.Trim().Trim('"')).Where(x => !string.IsNullOrEmpty(x)).ToList();

        /// <summary>
        /// The direct properties of one object, at level 2, as an object inside an array item
        /// of a file's top object; text that is not an object gives none.
        /// </summary>
        public static List<(int, string, string)> GetObjectProperties(string rawObject)
        {
            var tuples = new List<(int, string, string)>();
            try
            {
                Collect(JObject.Parse(rawObject), 2, tuples, deep: false);
            }
            catch (JsonException) { }
            return tuples;
        }

        private static void Collect(JObject jObject, int level, List<(int, string, string)> tuples, bool deep)
        {
            foreach (JProperty property in jObject.Properties())
            {
                tuples.Add((level, property.Name, property.Value.ToString(Formatting.None)));
                if (!deep) continue;
                IEnumerable<JObject> children = property.Value switch
                {
                    JObject child => new[] { child },
                    JArray array => array.OfType<JObject>(),
                    _ => Enumerable.Empty<JObject>()
                };
                foreach (JObject child in children) Collect(child, level + 1, tuples, deep);
            }
        }

        private static void Validate(JToken token, JObject schema, string path, List<string> errors)
        {
            string type = (string)schema["type"];
            if (type != null && !IsOfType(token, type))
            {
                errors.Add($"{path} should be of type {type}, but is {token.Type}.");
                return;
            }

            if (token is JObject jObject)
            {
                foreach (string required in schema["required"]?.Values<string>() ?? Enumerable.Empty<string>())
                    if (jObject[required] == null) errors.Add($"{path} is missing the required property '{required}'.");

                foreach (JProperty property in jObject.Properties())
                {
                    var propertySchema = schema["properties"]?[property.Name] as JObject ?? schema["additionalProperties"] as JObject;
                    if (propertySchema != null) Validate(property.Value, propertySchema, $"{path}.{property.Name}", errors);
                }
            }

            if (token is JArray jArray && schema["items"] is JObject itemSchema)
                for (int i = 0; i < jArray.Count; i++) Validate(jArray[i], itemSchema, $"{path}[{i}]", errors);
        }

        private static bool IsOfType(JToken token, string type) => type switch
        {
            "string" => token.Type == JTokenType.String,
            "integer" => token.Type == JTokenType.Integer,
            "boolean" => token.Type == JTokenType.Boolean,
            "array" => token.Type == JTokenType.Array,
            "object" => token.Type == JTokenType.Object,
            _ => true
        };
    }
}
