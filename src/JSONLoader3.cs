/*
 * The plugin class that the game's plugin loader creates. Awake binds the configuration, prepares
 * the hotkeys, registers every API's operation handlers, inserts the reload hotkey, then finds and
 * loads the definition files and runs post-load. Update runs any hotkey whose keys were pressed.
 * FormatLogger is the shared logging call of every other class.
 */
using BepInEx;
using BepInEx.Logging;
using JSONLoader3.Peripheral.FILE_Loader;
using JSONLoader3.Subperipheral.Hotkeys;
using JSONLoader3.Subperipheral.JSONLoaderAPI.JSONLoaderV2Support;
using JSONLoader3.Subperipheral.JSONLoaderConfiguration;
using JSONLoader3.Subperipheral.ReloadUtils;

namespace JSONLoader3
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class JSONLoader3 : BaseUnityPlugin
    {
        public const string PluginGuid = "JSONLoader3";
        public const string PluginName = "JSONLoader3";
        public const string PluginVersion = "3.0.0";

        internal static readonly ManualLogSource Log = BepInEx.Logging.Logger.CreateLogSource(PluginName);

        /// <summary>
        /// Logs "[source] message" at the named level. "Verbose" and "Debug" both log as Debug, and
        /// the level name is read without regard to case.
        /// </summary>
        public static void FormatLogger(string level, string source, string message)
        {
            LogLevel logLevel = level.ToLowerInvariant() switch
            {
                "error" => LogLevel.Error,
                "warning" => LogLevel.Warning,
                "info" => LogLevel.Info,
                "debug" or "verbose" => LogLevel.Debug,
                _ => LogLevel.Message
            };
            Log.Log(logLevel, $"[{source}] {message}");
        }

        private void Awake()
        {
            DefineConfiguration.BindConfiguration(Config);
            HotkeyInserter.RegisterConfigConverter();
            HotkeyHelper.Instantiate();

            Subperipheral.JSONLoaderAPI.JSONLoaderV1Support.CardAPI.InsertHandlers();
            CardAPI.InsertHandlers();
            TribeAPI.InsertHandlers();
            StarterDeckAPI.InsertHandlers();

            ReloadableHotkey.InsertReloadableHotkey(Config);

            FindFiles.FindFilesToLoad();
            LoadFiles.LoadFoundFiles(force: false);
            ReloadableHandler.ReloadableRunner(reloadGame: false);
        }

        private void Update()
        {
            HotkeyExecutor.ExecuteHotkeys();
        }
    }
}
