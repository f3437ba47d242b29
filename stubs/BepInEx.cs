// Stand-in for the plugin host (BepInEx): the plugin base class and attribute, the host's folders,
// its logger, and a config file that keeps its entries as text in a .cfg file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    /// <summary>
    /// The host's folders. The host program sets them before it creates a plugin.
    /// </summary>
    public static class Paths
    {
        public static string PluginPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "plugins");
        public static string ConfigPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "config");
    }

    public abstract class BaseUnityPlugin
    {
        protected BaseUnityPlugin()
        {
            var metadata = GetType().GetCustomAttribute<BepInPlugin>();
            // Without a BepInPlugin attribute, this stub falls back to the type name for the log
            // source and the .cfg file name, whereas BepInEx's BaseUnityPlugin throws when the
            // attribute is missing.
            Logger = BepInEx.Logging.Logger.CreateLogSource(metadata?.Name ?? GetType().Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, (metadata?.GUID ?? GetType().Name) + ".cfg"), true);
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel { None = 0, Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32 }

    public class ManualLogSource
    {
        public string SourceName { get; }

        /// <summary>Raised for every message, whatever its level.</summary>
        public event Action<LogLevel, object> LogEvent;

        /// <summary>Messages at this level or more severe are written to the console.</summary>
        public static LogLevel ConsoleLevel { get; set; } = LogLevel.Info;

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public void Log(LogLevel level, object data)
        {
            if (level <= ConsoleLevel) Console.WriteLine($"[{level,-7}:{SourceName}] {data}");
            LogEvent?.Invoke(level, data);
        }
    }

    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
    }
}

namespace BepInEx.Configuration
{
    public class TypeConverter
    {
        public Func<object, Type, string> ConvertToString { get; set; }
        public Func<string, Type, object> ConvertToObject { get; set; }
    }

    public static class TomlTypeConverter
    {
        private static readonly Dictionary<Type, TypeConverter> converters = new();

        public static void AddConverter(Type type, TypeConverter converter) => converters[type] = converter;

        internal static string ConvertToString(object value, Type type)
            => converters.TryGetValue(type, out var converter) ? converter.ConvertToString(value, type) : Convert.ToString(value);

        internal static object ConvertToObject(string value, Type type)
        {
            if (converters.TryGetValue(type, out var converter)) return converter.ConvertToObject(value, type);
            if (type.IsEnum) return Enum.Parse(type, value);
            return Convert.ChangeType(value, type);
        }
    }

    public abstract class ConfigEntryBase
    {
        internal string Section { get; set; }
        internal string Key { get; set; }
        internal string Description { get; set; }
        internal abstract string SerializedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile file;
        private T value;

        internal ConfigEntry(ConfigFile file, T value)
        {
            this.file = file;
            this.value = value;
        }

        public T Value
        {
            get => value;
            set
            {
                this.value = value;
                file.Save();
            }
        }

        internal override string SerializedValue => TomlTypeConverter.ConvertToString(value, typeof(T));
    }

    /// <summary>
    /// Entries are kept in a text file of [Section] headers and "Key = value" lines. A value already
    /// in the file wins over the default given to Bind.
    /// </summary>
    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> entries = new();
        private readonly Dictionary<(string, string), string> storedValues = new();

        public string ConfigFilePath { get; }

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Read();
            else if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            if (entries.FirstOrDefault(x => x.Section == section && x.Key == key) is ConfigEntry<T> bound) return bound;

            T value = defaultValue;
            if (storedValues.TryGetValue((section, key), out var text))
                value = (T)TomlTypeConverter.ConvertToObject(text, typeof(T));

            var entry = new ConfigEntry<T>(this, value) { Section = section, Key = key, Description = description };
            entries.Add(entry);
            Save();
            return entry;
        }

        private void Read()
        {
            string section = "";
            foreach (var line in File.ReadAllLines(ConfigFilePath).Select(x => x.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (line.Length > 0 && !line.StartsWith("#") && line.Contains("="))
                {
                    int split = line.IndexOf('=');
                    storedValues[(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Only entries bound through Bind are written, so a key read from the file but never bound
        /// drops out of it on the next save. BepInEx's ConfigFile writes such orphaned values back.
        /// </summary>
        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            using var writer = new StreamWriter(ConfigFilePath);
            foreach (var group in entries.GroupBy(x => x.Section))
            {
                writer.WriteLine($"[{group.Key}]");
                foreach (var entry in group)
                {
                    // Each setting gets only its "## " description lines, without the setting type
                    // and default value comments that BepInEx writes above each entry.
                    foreach (var line in (entry.Description ?? "").Split('\n')) writer.WriteLine("## " + line);
                    writer.WriteLine($"{entry.Key} = {entry.SerializedValue}");
                    writer.WriteLine();
                }
            }
        }
    }
}
