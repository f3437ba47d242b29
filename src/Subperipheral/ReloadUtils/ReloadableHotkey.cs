/*
 * Registers a Left Ctrl + Left Shift + R hotkey in the given config file. The hotkey runs a full
 * content reload followed by a game restart, and the reload's true or false result is ignored.
 */
using BepInEx.Configuration;
using DiskCardGame;
using JSONLoader3.Subperipheral.Hotkeys;
using UnityEngine;

namespace JSONLoader3.Subperipheral.ReloadUtils
{
    /// <summary>
    /// <see cref="ReloadableHotkey"/> handles any Hotkeys for Reloading JSONLoader's content.
    /// </summary>
    public class ReloadableHotkey
    {
        public static void InsertReloadableHotkey(ConfigFile configFile)
        {
            HotkeyInserter.CreateAndInsertHotkey(configFile, "Reload Loader", "Reloads the Loaders Content entirely.", new List<Key>() {
            HotkeyHelper.GetKey(KeyCode.LeftControl), HotkeyHelper.GetKey(KeyCode.LeftShift), HotkeyHelper.GetKey(KeyCode.R)
        }, () => ReloadableHandler.ReloadAll());
        }
    }
}
