/*
 * Writes a JSON Schema for a Schemas class: each public field becomes a property with its JSON
 * type, and the Tooltip parts from TooltipDisector become its description (the first part) and
 * examples (the rest). A part reading "Required" lists the field as required instead. Arrays of
 * a class and nested classes get their own object schema.
 */
using BepInEx;
using JSONLoader3.Peripheral.Tooltip_Parser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSONLoader3.Peripheral.JSON_SCHEMA
{
    public class WriteSchema
    {
        internal static string SchemaPath<T>(string loaderName)
            => Path.Combine(Paths.ConfigPath, "JSONLoader3", "Schemas", loaderName, typeof(T).Name + ".schema.json");

        public static void WriteJSONSchema<T>(string loaderName)
        {
            JObject schema = ObjectSchema(typeof(T));
            schema.AddFirst(new JProperty("title", typeof(T).Name));
            schema.AddFirst(new JProperty("$schema", "http://json-schema.org/draft-07/schema#"));

            string path = SchemaPath<T>(loaderName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, schema.ToString(Formatting.Indented));
        }

        private static JObject ObjectSchema(Type type)
        {
            var properties = new JObject();
            var required = new JArray();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                List<string> parts = TooltipDisector.GetTooltipProperties(field);
                List<string> descriptions = parts.Where(x => x != "Required").ToList();
                JObject property = TypeSchema(field.FieldType);
                if (descriptions.Count > 0) property["description"] = descriptions[0];
                if (descriptions.Count > 1) property["examples"] = new JArray(descriptions.Skip(1));
                if (parts.Contains("Required")) required.Add(field.Name);
                properties[field.Name] = property;
            }
            return new JObject { ["type"] = "object", ["properties"] = properties, ["required"] = required };
        }

        private static JObject TypeSchema(Type type)
        {
            if (type == typeof(string)) return new JObject { ["type"] = "string" };
            if (type == typeof(int)) return new JObject { ["type"] = "integer" };
            if (type == typeof(bool)) return new JObject { ["type"] = "boolean" };
            if (type.IsArray) return new JObject { ["type"] = "array", ["items"] = TypeSchema(type.GetElementType()) };
            if (type == typeof(Dictionary<string, string>)) return new JObject { ["type"] = "object", ["additionalProperties"] = new JObject { ["type"] = "string" } };
            return ObjectSchema(type);
        }
    }

    public class LoadSchema
    {
        /// <summary>
        /// Returns the lines of the schema that WriteJSONSchema wrote, or an empty list when there is none.
        /// </summary>
        public static List<string> FindAndLoadSchema<T>(string loaderName)
        {
            string path = WriteSchema.SchemaPath<T>(loaderName);
            if (File.Exists(path)) return File.ReadAllLines(path).ToList();

            JSONLoader3.FormatLogger("Error", nameof(LoadSchema), $"No Schema was found for {loaderName}'s {typeof(T).Name} at {path}.");
            return new List<string>();
        }
    }
}
