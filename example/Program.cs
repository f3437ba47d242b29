// The example host: it plays the game's plugin loader. It copies the sample plugins folder to a
// work folder, creates the plugin and calls Awake, prints what was loaded, then changes a card file,
// holds Ctrl + Shift + R for one Update, and prints the reloaded content.
// Usage: dotnet run --project example [pluginsFolder]
using System.Reflection;
using BepInEx;
using DiskCardGame;
using InscryptionAPI.Localizing;
using JSONLoader3.Cores.JSONLoaderV2Support.Utilities;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Extensions;
using UnityEngine;
using V1CardUtils = JSONLoader3.Cores.JSONLoaderV1Support.Utilities.CardUtils;

// The plugins folder is the first argument when one is given, else the "plugins" folder beside the
// built program.
string source = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "plugins");
// The process id in the folder name keeps two runs at the same time from sharing one work folder.
string work = Path.Combine(Path.GetTempPath(), "JSONLoader3-example-" + Environment.ProcessId);
// When the source folder is missing, nothing is copied, so the loader is pointed at a plugins path
// that was never created.
if (Directory.Exists(source))
    foreach (string file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
    {
        // Keeping the path relative to the source keeps the subfolder layout, so
        // SampleMod/Sample_Wolf.jldr2 lands at work/plugins/SampleMod/Sample_Wolf.jldr2, which is
        // where the edit below looks.
        string target = Path.Combine(work, "plugins", Path.GetRelativePath(source, file));
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        // Overwriting lets the copy succeed even if the work folder still holds files from an
        // earlier run.
        File.Copy(file, target, true);
    }
// These paths point at the work folder, so the sample edit and the reload act on the copies and
// the source files stay unchanged.
Paths.PluginPath = Path.Combine(work, "plugins");
Paths.ConfigPath = Path.Combine(work, "config");
SaveManager.SaveFile = new SaveFile { IsPart1 = true };

var plugin = new JSONLoader3.JSONLoader3();
// Awake and Update are non-public instance methods, so they are found by reflection and run on the
// one plugin instance; the "!" means a missing method ends in a NullReferenceException here.
void Call(string method) => typeof(JSONLoader3.JSONLoader3).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(plugin, null);

Call("Awake");
Print("Loaded");

string wolf = Path.Combine(Paths.PluginPath, "SampleMod", "Sample_Wolf.jldr2");
if (File.Exists(wolf))
{
    // The replacement matches only the exact text "baseAttack": 2 with one space; a file written
    // any other way is saved back unchanged and the reload then shows no change.
    File.WriteAllText(wolf, File.ReadAllText(wolf).Replace("\"baseAttack\": 2", "\"baseAttack\": 5"));
    Console.WriteLine("\nChanged Sample_Wolf's baseAttack to 5 on disk; holding Ctrl + Shift + R for one frame.");
}
// All three keys are pressed before the first Update, so that call runs with the hotkey held;
// NextFrame then moves on one frame before the second Update.
Input.Press(KeyCode.LeftControl);
Input.Press(KeyCode.LeftShift);
Input.Press(KeyCode.R);
Call("Update");
Input.NextFrame();
Call("Update");
Print("After the reload hotkey");
Console.WriteLine("Menu calls made by the reload: " + string.Join(", ", MenuController.History));

// The recursive delete removes the work folder with all its copies; the source folder is not
// touched.
Directory.Delete(work, true);

static void Print(string heading)
{
    Console.WriteLine($"\n== {heading} ==");
    // V2 cards are listed first, then V1 cards; a missing French name prints "-" and a missing
    // portrait prints "none".
    foreach (var card in CardUtils.allJLDR2CardsPublic.Concat(V1CardUtils.allJLDRCardsPublic))
        Console.WriteLine($"Card {card.name} \"{card.displayedName}\" (fr: {card.GetTranslation("displayedName", Language.French) ?? "-"}) " +
            $"{card.baseAttack}/{card.baseHealth}, blood {card.cost}, bones {card.bonesCost}, tribes [{string.Join(", ", card.tribes)}], " +
            $"abilities [{string.Join(", ", card.abilities)}], portrait {(card.portraitTex == null ? "none" : $"{card.portraitTex.texture.width}x{card.portraitTex.texture.height}")}" +
            (card.evolveParams == null ? "" : $", evolves into {card.evolveParams.evolution.name} in {card.evolveParams.turnsToEvolve}"));
    foreach (var tribe in TribeUtils.allJLDR2TribesPublic)
        Console.WriteLine($"Tribe {tribe.guid}_{tribe.name} ({tribe.tribe}), icon {tribe.icon.texture.width}x{tribe.icon.texture.height}, in tribe choices: {tribe.tribeChoice}");
    foreach (var deck in DeckUtils.allJLDR2DecksPublic)
        Console.WriteLine($"Deck {deck.name} \"{deck.title}\": {string.Join(", ", deck.cards.Select(x => x.name))}");
}
