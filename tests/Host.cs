// Plays the game's part once for the whole test run: a copy of the example's plugins folder in a
// temporary folder, the plugin created and Awake called, and every log line kept.
using System.Reflection;
using BepInEx;
using BepInEx.Logging;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace JSONLoader3.Tests;

public static class Host
{
    /// <summary>
    /// The process id suffix keeps concurrent test runs from sharing or deleting each other's
    /// folder.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "JSONLoader3-tests-" + Environment.ProcessId);
    public static string Plugins => Path.Combine(Root, "plugins");
    public static string Mod => Path.Combine(Plugins, "SampleMod");
    public static readonly List<(LogLevel Level, string Text)> Logs = new();
    public static JSONLoader3 Plugin { get; }

    /// <summary>
    /// This runs once, on first use of Host. Paths must be set before the plugin is built, since
    /// its base constructor takes the config path from Paths.ConfigPath. The log handler is
    /// attached before Awake so that Awake's messages are kept.
    /// </summary>
    static Host()
    {
        string sample = Path.Combine(AppContext.BaseDirectory, "plugins");
        foreach (string file in Directory.EnumerateFiles(sample, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(Plugins, Path.GetRelativePath(sample, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target, true);
        }
        Paths.PluginPath = Plugins;
        Paths.ConfigPath = Path.Combine(Root, "config");
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(Root, true);
        JSONLoader3.Log.LogEvent += (level, data) => Logs.Add((level, data.ToString()!));

        Plugin = new JSONLoader3();
        Call("Awake");
    }

    /// <summary>
    /// The method must be a non-public instance method, and a name that matches none throws
    /// NullReferenceException.
    /// </summary>
    public static void Call(string method)
        => typeof(JSONLoader3).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(Plugin, null);

    public static string Write(string name, string json)
    {
        string path = Path.Combine(Mod, name);
        File.WriteAllText(path, json);
        return path;
    }

    public static List<string> Errors => Logs.Where(x => x.Level == LogLevel.Error).Select(x => x.Text).ToList();
}

public abstract class HostTest
{
    protected HostTest()
    {
        // Reading Plugin forces the static constructor to run first, so the logs cleared next
        // include Awake's.
        _ = Host.Plugin;
        Host.Logs.Clear();
    }
}
