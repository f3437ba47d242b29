/*
 * Builds hotkeys from a key list or from text such as "Ctrl + A", and adds or removes them through
 * HotkeyHelper. SerializeKeys and DeserializeKeys turn key lists into that text and back.
 * RegisterConfigConverter plugs that pair into BepInEx's TOML converter so List<Key> settings are
 * stored as text in config files. The CreateHotkey overloads only build a Hotkey, optionally
 * attaching a ConfigFile, while the CreateAndInsertHotkey overloads build it the same way and then
 * insert it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using Sirenix.Utilities;

namespace JSONLoader3.Subperipheral.Hotkeys;

public class HotkeyInserter
{
    public static string SerializeKeys(List<Key> keybind)
    {
        // Keys are joined with " + ". A key whose display name itself contains "+" is written as
        // its first key code instead, since "+" is the separator DeserializeKeys splits on. Keys
        // shown as "Ctrl" and "A" give "Ctrl + A", and a null list gives an empty string.
        return keybind is null ? string.Empty : string.Join(" + ", keybind.Select(x => x.DisplayKey.Contains("+") ? x.GetKeyCodes()[0].ToString() : x.DisplayKey));
    }

    /// <summary>
    /// Call this once in the plugin's Awake() function to add support for List&lt;Key&gt; keybind settings to configs.
    /// </summary>
    public static void RegisterConfigConverter()
    {
        // Both directions go through SerializeKeys and DeserializeKeys, so a stored value that
        // names an unknown key loads as an empty list.
        TomlTypeConverter.AddConverter(typeof(List<Key>), new TypeConverter()
        { 
            ConvertToString = (value, type) => SerializeKeys((List<Key>)value),
            ConvertToObject = (value, type) => DeserializeKeys(value)
        });
    }

    public static List<Key> DeserializeKeys(string keybind)
    {
        var keycodes = new List<Key>();
        
        // Null, empty or blank text yields an empty list rather than an error.
        if (keybind.IsNullOrWhitespace())
            return keycodes;
        
        foreach (var s in keybind.Split('+'))
        {
            // Each part between "+" signs is trimmed before lookup, so "Ctrl+A" and "Ctrl + A"
            // parse alike.
            var key = HotkeyHelper.GetKey(s.Trim());

            if (key is null)
            {
                JSONLoader3.FormatLogger("Error", "HotkeyInserter", $"Unknown Key: \"{s}\" associated with Keybind \"{keybind}\"");
                // One unknown name discards the whole binding, not just that key, so a partly
                // valid string never gives a partial shortcut.
                return [];
            }
            
            // Repeats are dropped and first-seen order is kept, so "Ctrl + A + Ctrl" gives [Ctrl,
            // A].
            if (!keycodes.Contains(key))
                keycodes.Add(key);
        }

        return keycodes;
    }
    
    /// <summary>
    /// Method for creating a hotkey object.
    /// </summary>
    public static Hotkey CreateHotkey(string keybindName, string keybindDescriptor, string keybind, Action function, Func<string> diagnostic = null)
    {
        return new Hotkey(keybindName, keybindDescriptor, DeserializeKeys(keybind), function, diagnostic);
    }
    
    /// <summary>
    /// Method for creating a hotkey object.
    /// </summary>
    public static Hotkey CreateHotkey(string keybindName, string keybindDescriptor, List<Key> keybind, Action function, Func<string> diagnostic = null)
    {
        return new Hotkey(keybindName, keybindDescriptor, keybind, function, diagnostic);
    }
    
    /// <summary>
    /// Method for creating a hotkey object with associated mod config file.
    /// </summary>
    public static Hotkey CreateHotkey(ConfigFile configFile, string keybindName, string keybindDescriptor, string keybind, Action function, Func<string> diagnostic = null)
    {
        var hotkey = CreateHotkey(keybindName, keybindDescriptor, keybind, function, diagnostic);
        // The config file is set only after the binding is parsed, so an unknown key still yields
        // a hotkey, with an empty binding.
        hotkey.SetConfig(configFile);
        return hotkey;
    }
    
    /// <summary>
    /// Method for creating a hotkey object with associated mod config file.
    /// </summary>
    public static Hotkey CreateHotkey(ConfigFile configFile, string keybindName, string keybindDescriptor, List<Key> keybind, Action function, Func<string> diagnostic = null)
    {
        var hotkey = CreateHotkey(keybindName, keybindDescriptor, keybind, function, diagnostic);
        hotkey.SetConfig(configFile);
        return hotkey;
    }
    
    /// <summary>
    /// Method for inserting a defined hotkey object.
    /// </summary>
    public static void InsertHotkey(Hotkey hotkey)
    {
        HotkeyHelper.RegisterHotkey(hotkey);
    }
    
    /// <summary>
    /// Method for creating and inserting a hotkey object.
    /// </summary>
    public static Hotkey CreateAndInsertHotkey(string keybindName, string keybindDescriptor, string keybind, Action function, Func<string> diagnostic = null)
    {
        // Because creation comes first, a binding that fails to parse is still inserted, with an
        // empty key list.
        var hotkey = CreateHotkey(keybindName, keybindDescriptor, keybind, function, diagnostic);
        InsertHotkey(hotkey);
        return hotkey;
    }
    
    /// <summary>
    /// Method for creating and inserting a hotkey object.
    /// </summary>
    public static Hotkey CreateAndInsertHotkey(string keybindName, string keybindDescriptor, List<Key> keybind, Action function, Func<string> diagnostic = null)
    {
        var hotkey = CreateHotkey(keybindName, keybindDescriptor, keybind, function, diagnostic);
        InsertHotkey(hotkey);
        return hotkey;
    }
    
    /// <summary>
    /// Method for creating and inserting a hotkey object with associated mod config file.
    /// </summary>
    public static Hotkey CreateAndInsertHotkey(ConfigFile configFile, string keybindName, string keybindDescriptor, string keybind, Action function, Func<string> diagnostic = null)
    {
        // Delegating to the config overload of CreateHotkey attaches the config file before the
        // hotkey is inserted.
        var hotkey = CreateHotkey(configFile, keybindName, keybindDescriptor, keybind, function, diagnostic);
        InsertHotkey(hotkey);
        return hotkey;
    }
    
    /// <summary>
    /// Method for creating and inserting a hotkey object with associated mod config file.
    /// </summary>
    public static Hotkey CreateAndInsertHotkey(ConfigFile configFile, string keybindName, string keybindDescriptor, List<Key> keybind, Action function, Func<string> diagnostic = null)
    {
        var hotkey = CreateHotkey(configFile, keybindName, keybindDescriptor, keybind, function, diagnostic);
        InsertHotkey(hotkey);
        return hotkey;
    }
    
    /// <summary>
    /// Method for removing a hotkey from memory, call if you no longer need to read keybinds.
    /// </summary>
    public static void UnsertHotkey(Hotkey hotkey)
    {
        HotkeyHelper.UnregisterHotkey(hotkey);
    }
}
