/*
 * Writes an API operation's JSON texts to a file that linting and registration then read. The file
 * sits in a folder per loader and sending assembly, and is named after the schema type and a hash
 * of its text, so sending the same text again reuses the file.
 */
using System.Text;
using JSONLoader3.Subperipheral.ImageHandling;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Utils
{
    public class Cacher
    {
        public static string CacheJSON<T>(List<string> json, Assembly sender, string directory, string loaderName, string fileExtension)
        {
            string text = string.Join(Environment.NewLine, json);
            string folder = Path.Combine(directory, loaderName, sender.GetName().Name);
            string file = Path.Combine(folder, $"{typeof(T).Name}_{Image.GenerateContentHash(Encoding.UTF8.GetBytes(text)).Substring(0, 16)}{fileExtension}");

            Directory.CreateDirectory(folder);
            File.WriteAllText(file, text);
            JSONLoader3.FormatLogger("Debug", nameof(Cacher), $"Cached {typeof(T).Name} JSON from {sender.GetName().Name} to {file}.");
            return file;
        }
    }
}
