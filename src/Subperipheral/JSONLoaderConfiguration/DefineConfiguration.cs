/*
 * Binds the plugin's settings. The two API cache folders default to folders under the plugins
 * folder, so that texts cached by an API ADD are found by the next file load.
 */
using BepInEx;
using BepInEx.Configuration;

namespace JSONLoader3.Subperipheral.JSONLoaderConfiguration
{
    public class DefineConfiguration
    {
        public static ConfigEntry<string> OLDJsonAPICachePath { get; private set; }
        public static ConfigEntry<string> NEWJsonAPICachePath { get; private set; }

        public static void BindConfiguration(ConfigFile config)
        {
            OLDJsonAPICachePath = config.Bind("API Cache", "Old JSON API Cache Path", Path.Combine(Paths.PluginPath, "JSONLoader3", "APICache", "Old"),
                "Folder that keeps the texts of API operations that ask to be cached.");
            NEWJsonAPICachePath = config.Bind("API Cache", "New JSON API Cache Path", Path.Combine(Paths.PluginPath, "JSONLoader3", "APICache", "New"),
                "Folder that keeps the texts of every other API operation.");
        }
    }
}
