/*
 * Walks the plugins folder for definition files: "_tribe.jldr2" tribes, "_deck.jldr2" decks,
 * other ".jldr2" files as V2 cards and ".jldr" files as V1 cards. Each found file is kept with its
 * mod's folder, the top folder under the plugins folder that holds it. Files are taken in path order,
 * those under the two API cache folders last.
 */
using BepInEx;
using JSONLoader3.Subperipheral.JSONLoaderConfiguration;

namespace JSONLoader3.Peripheral.FILE_Loader
{
    public enum DefinitionKind { V1Card, V2Card, Tribe, Deck }

    public class FindFiles
    {
        internal static List<(DefinitionKind Kind, string ModFolder, string File)> FoundFiles = new();

        public static void FindFilesToLoad()
        {
            string root = Paths.PluginPath;
            // A missing plugins folder finds nothing.
            if (!Directory.Exists(root)) return;

            // Texts cached by the API load after every mod's own files, so that their edits land on top.
            string[] cacheFolders = new[] { DefineConfiguration.OLDJsonAPICachePath.Value, DefineConfiguration.NEWJsonAPICachePath.Value }
                .Select(folder => Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).ToArray();
            foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories)
                .OrderBy(x => cacheFolders.Any(folder => Path.GetFullPath(x).StartsWith(folder)))
                .ThenBy(x => x, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(file).ToLowerInvariant();
                DefinitionKind kind;
                if (name.EndsWith("_tribe.jldr2")) kind = DefinitionKind.Tribe;
                else if (name.EndsWith("_deck.jldr2")) kind = DefinitionKind.Deck;
                else if (name.EndsWith(".jldr2")) kind = DefinitionKind.V2Card;
                else if (name.EndsWith(".jldr")) kind = DefinitionKind.V1Card;
                else continue;

                string relative = file.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                int separator = relative.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
                string modFolder = separator < 0 ? root : Path.Combine(root, relative.Substring(0, separator));
                FoundFiles.Add((kind, modFolder, file));
            }
            JSONLoader3.FormatLogger("Debug", nameof(FindFiles), $"Found {FoundFiles.Count} definition files under {root}.");
        }
    }
}
