/*
 * Defines keys and key combinations, decides each frame which combination the player just
 * completed, and runs its action. Key wraps one or more Unity key codes plus the names that text
 * can use to refer to them. Hotkey holds a list of Keys that must all be held, an action, and a
 * config entry that can replace the default combination. HotkeyHelper keeps static lists of every
 * known Key and every registered Hotkey; Instantiate must run before name or code lookups can find
 * anything. HotkeyExecutor reads the hotkey list, picks the activated Hotkey with the most keys,
 * runs it, and logs its diagnostic text if the action throws.
 */
using BepInEx.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JSONLoader3.Subperipheral.Hotkeys
{
    /// <summary>
    /// One logical key. The primary code and any alternates count as the same key, so left and
    /// right variants of a modifier behave as one key.
    /// </summary>
    public class Key
    {
        private readonly KeyCode InternalKey;
        /// <summary>
        /// Codes that are also accepted for this key. The constructor never leaves this null, so
        /// the input checks can enumerate it without a null check.
        /// </summary>
        private readonly List<KeyCode> AlternateKeys;
        /// <summary>
        /// Null alias lists become empty lists. A blank display name falls back to the enum name:
        /// KeyCode.F1 shows as "F1", while KeyCode.Alpha1 with "1" shows as "1".
        /// </summary>
        public Key(KeyCode internalKey, string displayKey = null, List<KeyCode> alternateKeys = null, List<string> alternateDisplayKeys = null)
        {
            this.InternalKey = internalKey;
            this.AlternateKeys = alternateKeys ?? new List<KeyCode>();
            this.AlternateDisplayKeys = alternateDisplayKeys ?? new List<string>();
            this.DisplayKey = string.IsNullOrWhiteSpace(displayKey) ? internalKey.ToString() : displayKey;
        }
        public string DisplayKey { get; }
        public List<string> AlternateDisplayKeys { get; }
        /// <summary>
        /// Returns a new list, with the primary code first, so callers can change it without
        /// touching the key.
        /// </summary>
        public List<KeyCode> GetKeyCodes()
        {
            var results = new List<KeyCode>();
            results.Add(this.InternalKey);
            results.AddRange(this.AlternateKeys);
            return results;
        }
        /// <summary>
        /// Collects every name that refers to this key in this order: the display name, then the
        /// aliases, then the enum name of each code. Duplicates are removed without regard to case.
        /// For LeftControl this gives "Ctrl (Control)", "Ctrl", "Control", "LeftControl",
        /// "RightControl". For KeyCode.A the display name and the enum name are both "A", so only
        /// one entry remains.
        /// </summary>
        public List<string> GetKeyNames()
        {
            var results = new List<string>
            {
                this.DisplayKey
            };
            results.AddRange(this.AlternateDisplayKeys);
            results.AddRange(this.GetKeyCodes().Select(x => x.ToString()));
            return results.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }
        /// <summary>
        /// True while any of the key's codes is held down in the current frame.
        /// </summary>
        public bool IsPressed()
        {
            return Input.GetKey(this.InternalKey) || this.AlternateKeys.Any(x => Input.GetKey(x));
        }
        /// <summary>
        /// True only in the frame when any of the key's codes went down, so holding the key does
        /// not repeat this result.
        /// </summary>
        public bool IsNewlyPressed()
        {
            return Input.GetKeyDown(this.InternalKey) || this.AlternateKeys.Any(x => Input.GetKeyDown(x));
        }
        public override string ToString()
        {
            return this.DisplayKey;
        }
    }
    /// <summary>
    /// A named key combination with an action. Every key in the combination must be held, and at
    /// least one of them must have just gone down, for the combination to fire.
    /// </summary>
    public class Hotkey
    {
        /// <summary>
        /// The combination passed to the constructor. It is used until a config entry is bound, and
        /// it also becomes the default value of that entry.
        /// </summary>
        private readonly List<Key> DefaultKeybind;
        public Hotkey(string keybindName, string keybindDescriptor, List<Key> keybind, Action function, Func<string> diagnostic = null)
        {
            this.KeybindName = keybindName;
            this.KeybindDescriptor = keybindDescriptor;
            // The key list and the action are required. The name and the descriptor may be null,
            // because the string joins later treat null as empty text.
            this.DefaultKeybind = keybind ?? throw new ArgumentNullException(nameof(keybind));
            this.Function = function ?? throw new ArgumentNullException(nameof(function));
            this.Diagnostic = diagnostic;
        }
        public string KeybindName { get; }
        public string KeybindDescriptor { get; }
        /// <summary>
        /// Reads the config value on each access, so edits to the config take effect without
        /// rebinding. The default is used when no entry is bound or when the entry holds null.
        /// </summary>
        public List<Key> Keybind => this.configEntry?.Value ?? this.DefaultKeybind;
        public Action Function { get; }
        public Func<string> Diagnostic { get; }
        /// <summary>
        /// Null until SetConfig is called. After that it is the only way the configured combination
        /// reaches Keybind.
        /// </summary>
        private ConfigEntry<List<Key>> configEntry { get; set; }
        /// <summary>
        /// An empty combination never counts as pressed. Without the Count check, All would return
        /// true for an empty list and the hotkey would fire whenever it was checked.
        /// </summary>
        public bool IsPressed()
        {
            return this.Keybind.Count > 0 && this.Keybind.All(x => x.IsPressed());
        }
        /// <summary>
        /// Requiring a key to have just gone down makes the hotkey fire once per press. For Ctrl +
        /// R, holding Ctrl and then pressing R fires in R's first frame, and keeping both keys held
        /// fires nothing more.
        /// </summary>
        public bool IsActivated()
        {
            return this.IsPressed() && this.Keybind.Any(x => x.IsNewlyPressed());
        }
        public void Execute()
        {
            this.Function();
        }
        /// <summary>
        /// Binds the combination only once. Later calls return the first entry, even when they pass
        /// a different config file.
        /// </summary>
        public ConfigEntry<List<Key>> SetConfig(ConfigFile configFile)
        {
            if (this.configEntry != null)
                return this.configEntry;

            // Binds the entry under section "Hotkeys" with key "Hotkey: <name>". The help text
            // shows players the expected format, for example "Ctrl + Shift + R".
            this.configEntry = configFile.Bind(
            "Hotkeys",
            "Hotkey: " + this.KeybindName,
            this.DefaultKeybind,
            this.KeybindDescriptor + "\n\nTo set the keybind enter the definition in the following format: Ctrl + Shift + R\n\nYou can find a full list in the HotkeyHelper class.");
            return this.configEntry;
        }
        /// <summary>
        /// Builds the text that the executor logs when this hotkey's action fails. The custom
        /// diagnostic wins when it returns non-empty text.
        /// </summary>
        public string GetDiagnostic()
        {
            // Keys are joined through their ToString, which gives their display names. For
            // example, LeftControl plus R reads "Ctrl (Control) + R".
            string fallbackDiagnostic = "The " + this.KeybindName + " Keybind is described as \"" + this.KeybindDescriptor + "\" and is bound with \"" + String.Join(" + ", this.Keybind) + "\".";

            try
            {
                // A null Diagnostic delegate yields null here, which falls through to the fallback
                // text.
                string customDiagnostic = this.Diagnostic?.Invoke();
                return string.IsNullOrEmpty(customDiagnostic) ? fallbackDiagnostic : customDiagnostic;
            }
            catch (Exception e)
            {
                // A throwing diagnostic must not hide the original failure, so the fallback text
                // is returned with the exception message added.
                return fallbackDiagnostic + " Failed to retrieve diagnostic information: " + e.Message;
            }
        }
    }
    /// <summary>
    /// Chooses and runs at most one hotkey per call.
    /// </summary>
    public class HotkeyExecutor
    {
        /// <summary>
        /// Among the hotkeys activated this frame, the one with the most keys wins. If both R and
        /// Ctrl + R are registered, pressing Ctrl + R activates both, and Ctrl + R wins with two
        /// keys against one. On a tie, the stable sort keeps registration order, so the hotkey
        /// registered first wins. Returns null when none is activated.
        /// </summary>
        public static Hotkey GetActivatedHotkey()
        {
            return HotkeyHelper.allRegisteredHotkeysPublic.Where(x => x.IsActivated()).OrderByDescending(x => x.Keybind.Count).FirstOrDefault();
        }
        /// <summary>
        /// Only the chosen hotkey runs, so a more specific combination suppresses the shorter
        /// combinations it contains. FirstOrDefault finishes reading the list before the action
        /// runs, so an action that adds or removes hotkeys does not disturb that read.
        /// </summary>
        public static void ExecuteHotkeys()
        {
            var activatedHotkey = GetActivatedHotkey();

            if (activatedHotkey is null)
                return;

            // Catching here means a failing action is logged and does not escape to the caller.
            try
            {
                activatedHotkey.Execute();
            }
            catch (Exception e)
            {
                // GetDiagnostic catches its own exceptions, so building this message does not
                // throw from the diagnostic delegate.
                JSONLoader3.FormatLogger("Error", "HotkeyExecutor", $"Failed to Execute Hotkey: {activatedHotkey.GetDiagnostic()}\n{e}");
            }
        }
    }
    /// <summary>
    /// Static lists of the known keys and the registered hotkeys. Both are shared by every caller.
    /// </summary>
    public class HotkeyHelper
    {
        /// <summary>
        /// Registration order matters: both GetKey overloads return the first match.
        /// </summary>
        static List<Key> allRegisteredKeys = new List<Key>();
        /// <summary>
        /// A read-only wrapper over the live list, so entries added later by Instantiate appear
        /// through it.
        /// </summary>
        public static IReadOnlyCollection<Key> allRegisteredKeysPublic => HotkeyHelper.allRegisteredKeys.AsReadOnly();

        static List<Hotkey> allRegisteredHotkeys = new List<Hotkey>();
        public static IReadOnlyCollection<Hotkey> allRegisteredHotkeysPublic => HotkeyHelper.allRegisteredHotkeys.AsReadOnly();
        /// <summary>
        /// Fills the key table once. A non-empty list means the table is already filled, so repeat
        /// calls add nothing. Before the first call, both GetKey overloads return null.
        /// </summary>
        public static void Instantiate()
        {
            if (allRegisteredKeys.Count > 0)
                return;

            allRegisteredKeys.Add(new Key(KeyCode.A));
            allRegisteredKeys.Add(new Key(KeyCode.B));
            allRegisteredKeys.Add(new Key(KeyCode.C));
            allRegisteredKeys.Add(new Key(KeyCode.D));
            allRegisteredKeys.Add(new Key(KeyCode.E));
            allRegisteredKeys.Add(new Key(KeyCode.F));
            allRegisteredKeys.Add(new Key(KeyCode.G));
            allRegisteredKeys.Add(new Key(KeyCode.H));
            allRegisteredKeys.Add(new Key(KeyCode.I));
            allRegisteredKeys.Add(new Key(KeyCode.J));
            allRegisteredKeys.Add(new Key(KeyCode.K));
            allRegisteredKeys.Add(new Key(KeyCode.L));
            allRegisteredKeys.Add(new Key(KeyCode.M));
            allRegisteredKeys.Add(new Key(KeyCode.N));
            allRegisteredKeys.Add(new Key(KeyCode.O));
            allRegisteredKeys.Add(new Key(KeyCode.P));
            allRegisteredKeys.Add(new Key(KeyCode.Q));
            allRegisteredKeys.Add(new Key(KeyCode.R));
            allRegisteredKeys.Add(new Key(KeyCode.S));
            allRegisteredKeys.Add(new Key(KeyCode.T));
            allRegisteredKeys.Add(new Key(KeyCode.U));
            allRegisteredKeys.Add(new Key(KeyCode.V));
            allRegisteredKeys.Add(new Key(KeyCode.W));
            allRegisteredKeys.Add(new Key(KeyCode.X));
            allRegisteredKeys.Add(new Key(KeyCode.Y));
            allRegisteredKeys.Add(new Key(KeyCode.Z));

            allRegisteredKeys.Add(new Key(KeyCode.Alpha0, "0"));
            allRegisteredKeys.Add(new Key(KeyCode.Alpha1, "1"));
            allRegisteredKeys.Add(new Key(KeyCode.Alpha2, "2"));
            allRegisteredKeys.Add(new Key(KeyCode.Alpha3, "3"));
            allRegisteredKeys.Add(new Key(KeyCode.Alpha4, "4"));
            allRegisteredKeys.Add(new Key(KeyCode.Alpha5, "5"));
            allRegisteredKeys.Add(new Key(KeyCode.Alpha6, "6"));
            allRegisteredKeys.Add(new Key(KeyCode.Alpha7, "7"));
            allRegisteredKeys.Add(new Key(KeyCode.Alpha8, "8"));
            allRegisteredKeys.Add(new Key(KeyCode.Alpha9, "9"));

            allRegisteredKeys.Add(new Key(KeyCode.Keypad0, "Numpad 0"));
            allRegisteredKeys.Add(new Key(KeyCode.Keypad1, "Numpad 1"));
            allRegisteredKeys.Add(new Key(KeyCode.Keypad2, "Numpad 2"));
            allRegisteredKeys.Add(new Key(KeyCode.Keypad3, "Numpad 3"));
            allRegisteredKeys.Add(new Key(KeyCode.Keypad4, "Numpad 4"));
            allRegisteredKeys.Add(new Key(KeyCode.Keypad5, "Numpad 5"));
            allRegisteredKeys.Add(new Key(KeyCode.Keypad6, "Numpad 6"));
            allRegisteredKeys.Add(new Key(KeyCode.Keypad7, "Numpad 7"));
            allRegisteredKeys.Add(new Key(KeyCode.Keypad8, "Numpad 8"));
            allRegisteredKeys.Add(new Key(KeyCode.Keypad9, "Numpad 9"));

            allRegisteredKeys.Add(new Key(KeyCode.KeypadPeriod, "Numpad ."));
            allRegisteredKeys.Add(new Key(KeyCode.KeypadDivide, "Numpad /"));
            allRegisteredKeys.Add(new Key(KeyCode.KeypadMultiply, "Numpad *"));
            allRegisteredKeys.Add(new Key(KeyCode.KeypadMinus, "Numpad -"));
            allRegisteredKeys.Add(new Key(KeyCode.KeypadPlus, "Numpad +"));
            allRegisteredKeys.Add(new Key(KeyCode.KeypadEnter, "Numpad Enter"));
            allRegisteredKeys.Add(new Key(KeyCode.KeypadEquals, "Numpad ="));

            allRegisteredKeys.Add(new Key(KeyCode.F1));
            allRegisteredKeys.Add(new Key(KeyCode.F2));
            allRegisteredKeys.Add(new Key(KeyCode.F3));
            allRegisteredKeys.Add(new Key(KeyCode.F4));
            allRegisteredKeys.Add(new Key(KeyCode.F5));
            allRegisteredKeys.Add(new Key(KeyCode.F6));
            allRegisteredKeys.Add(new Key(KeyCode.F7));
            allRegisteredKeys.Add(new Key(KeyCode.F8));
            allRegisteredKeys.Add(new Key(KeyCode.F9));
            allRegisteredKeys.Add(new Key(KeyCode.F10));
            allRegisteredKeys.Add(new Key(KeyCode.F11));
            allRegisteredKeys.Add(new Key(KeyCode.F12));
            allRegisteredKeys.Add(new Key(KeyCode.F13));
            allRegisteredKeys.Add(new Key(KeyCode.F14));
            allRegisteredKeys.Add(new Key(KeyCode.F15));


            // Modifiers list the right-hand code as an alternate, so either physical key satisfies
            // the same Key. The aliases let text such as "Ctrl" or "Control" resolve to this Key.
            allRegisteredKeys.Add(new Key(KeyCode.LeftControl, "Ctrl (Control)", new List<KeyCode> { KeyCode.RightControl }, new List<string> { "Ctrl", "Control" }));
            allRegisteredKeys.Add(new Key(KeyCode.LeftShift, "Shift", new List<KeyCode> { KeyCode.RightShift }));
            allRegisteredKeys.Add(new Key(KeyCode.LeftAlt, "Alt", new List<KeyCode> { KeyCode.RightAlt }, new List<string> { "Alternate" }));
            allRegisteredKeys.Add(new Key(KeyCode.LeftWindows, "Windows", new List<KeyCode> { KeyCode.RightWindows }, new List<string> { "Win", "Super" }));
            allRegisteredKeys.Add(new Key(KeyCode.LeftCommand, "Command", new List<KeyCode> { KeyCode.RightCommand }, new List<string> { "Cmd", "Apple", "LeftApple", "RightApple" }));
            allRegisteredKeys.Add(new Key(KeyCode.AltGr, "AltGr (Alternate Graphic)", null, new List<string> { "Alternate Graphic", "AltGraph" }));


            allRegisteredKeys.Add(new Key(KeyCode.UpArrow, "Up Arrow"));
            allRegisteredKeys.Add(new Key(KeyCode.DownArrow, "Down Arrow"));
            allRegisteredKeys.Add(new Key(KeyCode.LeftArrow, "Left Arrow"));
            allRegisteredKeys.Add(new Key(KeyCode.RightArrow, "Right Arrow"));
            allRegisteredKeys.Add(new Key(KeyCode.Home));
            allRegisteredKeys.Add(new Key(KeyCode.End));
            allRegisteredKeys.Add(new Key(KeyCode.PageUp, "Page Up"));
            allRegisteredKeys.Add(new Key(KeyCode.PageDown, "Page Down"));
            allRegisteredKeys.Add(new Key(KeyCode.Insert, "Insert", null, new List<string> { "Ins" }));
            allRegisteredKeys.Add(new Key(KeyCode.Delete, "Delete", null, new List<string> { "Del" }));
            allRegisteredKeys.Add(new Key(KeyCode.Escape, "Escape", null, new List<string> { "Esc" }));
            allRegisteredKeys.Add(new Key(KeyCode.Return, "Enter", null, new List<string> { "Return" }));
            allRegisteredKeys.Add(new Key(KeyCode.Backspace));
            allRegisteredKeys.Add(new Key(KeyCode.Tab));
            allRegisteredKeys.Add(new Key(KeyCode.Space, "Space", null, new List<string> { "Spacebar" }));
            allRegisteredKeys.Add(new Key(KeyCode.Clear));
            allRegisteredKeys.Add(new Key(KeyCode.Pause));
            allRegisteredKeys.Add(new Key(KeyCode.Break));
            allRegisteredKeys.Add(new Key(KeyCode.Help));
            allRegisteredKeys.Add(new Key(KeyCode.Menu));
            allRegisteredKeys.Add(new Key(KeyCode.Print, "Print Screen", null, new List<string> { "PrtSc", "PrintScreen" }));
            allRegisteredKeys.Add(new Key(KeyCode.SysReq, "System Request"));

            allRegisteredKeys.Add(new Key(KeyCode.CapsLock, "Caps Lock"));
            allRegisteredKeys.Add(new Key(KeyCode.Numlock, "Num Lock"));
            allRegisteredKeys.Add(new Key(KeyCode.ScrollLock, "Scroll Lock"));

            allRegisteredKeys.Add(new Key(KeyCode.Exclaim, "!"));
            allRegisteredKeys.Add(new Key(KeyCode.DoubleQuote, "\""));
            allRegisteredKeys.Add(new Key(KeyCode.Hash, "#"));
            allRegisteredKeys.Add(new Key(KeyCode.Dollar, "$"));
            allRegisteredKeys.Add(new Key(KeyCode.Percent, "%"));
            allRegisteredKeys.Add(new Key(KeyCode.Ampersand, "&"));
            allRegisteredKeys.Add(new Key(KeyCode.Quote, "'"));
            allRegisteredKeys.Add(new Key(KeyCode.LeftParen, "("));
            allRegisteredKeys.Add(new Key(KeyCode.RightParen, ")"));
            allRegisteredKeys.Add(new Key(KeyCode.Asterisk, "*"));
            allRegisteredKeys.Add(new Key(KeyCode.Plus, "+"));
            allRegisteredKeys.Add(new Key(KeyCode.Comma, ","));
            allRegisteredKeys.Add(new Key(KeyCode.Minus, "-"));
            allRegisteredKeys.Add(new Key(KeyCode.Period, "."));
            allRegisteredKeys.Add(new Key(KeyCode.Slash, "/"));

            allRegisteredKeys.Add(new Key(KeyCode.Colon, ":"));
            allRegisteredKeys.Add(new Key(KeyCode.Semicolon, ";"));
            allRegisteredKeys.Add(new Key(KeyCode.Less, "<"));
            allRegisteredKeys.Add(new Key(KeyCode.Equals, "="));
            allRegisteredKeys.Add(new Key(KeyCode.Greater, ">"));
            allRegisteredKeys.Add(new Key(KeyCode.Question, "?"));
            allRegisteredKeys.Add(new Key(KeyCode.At, "@"));
            allRegisteredKeys.Add(new Key(KeyCode.LeftBracket, "["));
            allRegisteredKeys.Add(new Key(KeyCode.RightBracket, "]"));
            allRegisteredKeys.Add(new Key(KeyCode.Backslash, "\\"));
            allRegisteredKeys.Add(new Key(KeyCode.Caret, "^"));
            allRegisteredKeys.Add(new Key(KeyCode.Underscore, "_"));
            allRegisteredKeys.Add(new Key(KeyCode.BackQuote, "`"));

            allRegisteredKeys.Add(new Key(KeyCode.LeftCurlyBracket, "{"));
            allRegisteredKeys.Add(new Key(KeyCode.RightCurlyBracket, "}"));
            allRegisteredKeys.Add(new Key(KeyCode.Pipe, "|"));
            allRegisteredKeys.Add(new Key(KeyCode.Tilde, "~"));

            allRegisteredKeys.Add(new Key(KeyCode.Mouse0, "Left Mouse Button"));
            allRegisteredKeys.Add(new Key(KeyCode.Mouse1, "Right Mouse Button"));
            allRegisteredKeys.Add(new Key(KeyCode.Mouse2, "Middle Mouse Button"));
            allRegisteredKeys.Add(new Key(KeyCode.Mouse3, "Mouse Button 4"));
            allRegisteredKeys.Add(new Key(KeyCode.Mouse4, "Mouse Button 5"));
            allRegisteredKeys.Add(new Key(KeyCode.Mouse5, "Mouse Button 6"));
            allRegisteredKeys.Add(new Key(KeyCode.Mouse6, "Mouse Button 7"));

            // Adds every key code whose enum name starts with "Joystick", with that name as the
            // display name. Distinct makes sure each enum value is added only once.
            foreach (var keyCode in Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>().Distinct())
            {
                if (keyCode.ToString().StartsWith("Joystick"))
                    allRegisteredKeys.Add(new Key(keyCode));
            }

        }
        /// <summary>
        /// Returns the first Key that has the given code as its primary code or as an alternate, so
        /// RightShift resolves to the Shift Key. Returns null when no Key has the code.
        /// </summary>
        public static Key GetKey(KeyCode key) => HotkeyHelper.allRegisteredKeysPublic.FirstOrDefault(x => x.GetKeyCodes().Contains(key));
        /// <summary>
        /// Returns null for null or blank text, without searching.
        /// </summary>
        public static Key GetKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return null;

            // Surrounding spaces are trimmed and case is ignored, so " ctrl " resolves to the Ctrl
            // Key. Any name that GetKeyNames produces matches, including enum names such as
            // "LeftShift".
            return HotkeyHelper.allRegisteredKeysPublic.FirstOrDefault(x => x.GetKeyNames().Contains(key.Trim(), StringComparer.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Null and an instance that is already registered are ignored. Hotkey does not override
        /// Equals, so the duplicate test compares references, and two separate hotkeys with the
        /// same name can both be registered.
        /// </summary>
        internal static void RegisterHotkey(Hotkey hotkey)
        {
            if (hotkey != null && !HotkeyHelper.allRegisteredHotkeys.Contains(hotkey))
                HotkeyHelper.allRegisteredHotkeys.Add(hotkey);
        }
        /// <summary>
        /// Removes the given instance if it is registered. A null or unknown hotkey leaves the list
        /// unchanged.
        /// </summary>
        internal static void UnregisterHotkey(Hotkey hotkey)
        {
            HotkeyHelper.allRegisteredHotkeys.Remove(hotkey);
        }
    }
}
