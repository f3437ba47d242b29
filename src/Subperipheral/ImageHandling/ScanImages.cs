/*
 * Turns an image named in a definition file into a Sprite. Base64 text is decoded; a file name is
 * looked for in the mod's folder, then anywhere under the plugins folder. Images go through the
 * Corkboard, so a repeated image is shared, and a missing or broken one gives the fallback sprite.
 */
using BepInEx;

namespace JSONLoader3.Subperipheral.ImageHandling
{
    public class ScanImages
    {
        public static Sprite ParseImage(string pluginName, string image)
        {
            if (string.IsNullOrWhiteSpace(image)) return Image.GetFallbackSprite();

            bool isBase64 = image.StartsWith("base64:") || image.StartsWith("data:image/png;base64,");
            string path = isBase64 ? null : FindImageFile(pluginName, image);
            if (!isBase64 && path == null)
            {
                JSONLoader3.FormatLogger("Error", nameof(ScanImages), $"Could not find the image '{image}' for {Path.GetFileName(pluginName)}; using the fallback image.");
                return Image.GetFallbackSprite();
            }

            Image loaded = Corkboard.GetOrLoadImage(new Image(isBase64 ? "base64 image" : Path.GetFileName(path), path, pluginName), isBase64 ? image : null);
            return loaded?.GetSprite() ?? Image.GetFallbackSprite();
        }

        private static string FindImageFile(string pluginName, string image)
        {
            if (Path.IsPathRooted(image)) return File.Exists(image) ? image : null;

            foreach (string folder in new[] { pluginName, Paths.PluginPath })
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) continue;
                string found = Directory.EnumerateFiles(folder, Path.GetFileName(image), SearchOption.AllDirectories).FirstOrDefault();
                if (found != null) return found;
            }
            return null;
        }
    }
}
