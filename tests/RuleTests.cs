/*
 * Tests the loader's internals one rule at a time. They cover the operation queue that PostLoad
 * runs by priority and retries by condition, and schema writing and linting of JSON into (level,
 * key, raw value) tuples. They also cover the V2 card parser's defaults and error handling, and
 * hotkey parsing, config storage and dispatch. Each class derives from HostTest and calls the
 * static entry points directly with small inline inputs. It then checks the results along with
 * Host.Logs and Host.Errors. Tests that add shared state, such as queued cards, inserted hotkeys
 * or held keys, remove it in finally blocks.
 */
using BepInEx.Configuration;
using JSONLoader3.Peripheral.JSON_LINT;
using JSONLoader3.Peripheral.JSON_SCHEMA;
using JSONLoader3.Subperipheral.Hotkeys;
using JSONLoader3.Subperipheral.PostLoadUtils;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Card = JSONLoader3.Cores.JSONLoaderV2Support.Schemas.Card;
using CardUtils = JSONLoader3.Cores.JSONLoaderV2Support.Utilities.CardUtils;
using Tribe = JSONLoader3.Cores.JSONLoaderV2Support.Schemas.Tribe;

namespace JSONLoader3.Tests;

public class OperationQueueTests : HostTest
{
    /// <summary>
    /// Wraps a delegate as a MODIFY operation with a priority and an optional condition. This lets
    /// the queue be tested without real loader work.
    /// </summary>
    static CallOperation Action(Action action, int priority = 0, Func<bool> condition = null)
        => new(Operator.MODIFY, typeof(Action), [action], priority, condition);

    [Fact]
    public void PostLoadRunsByPriorityAndRetriesWaitingOperations()
    {
        var ran = new List<string>();
        // Priorities 5, 0 and 1 are queued in that order. The expected run order is early (1),
        // late (5), then the priority-0 call. So lower numbers run first, and the priority-0 call,
        // whose condition is false until late has run, is deferred and retried instead of dropped.
        OperationManager.QueueOperation(Action(() => ran.Add("late"), 5));
        OperationManager.QueueOperation(Action(() => ran.Add("waits for late"), 0, () => ran.Contains("late")));
        OperationManager.QueueOperation(Action(() => ran.Add("early"), 1));

        Assert.True(PostLoadHandler.PostLoad());
        Assert.Equal(new[] { "early", "late", "waits for late" }, ran);
        // The queue holds nothing once every operation has run.
        Assert.Empty(OperationStorage.allAPICallsPublic);
    }

    [Fact]
    public void AnOperationWhoseConditionNeverHoldsIsReportedAndPostLoadFails()
    {
        bool ran = false;
        // One operation can never run and another throws. PostLoad returns false, logs the
        // unresolved call and the exception text, and still empties the returning-call list.
        OperationManager.QueueOperation(Action(() => ran = true, 0, () => false));
        OperationManager.QueueOperation(Action(() => throw new InvalidOperationException("boom")));

        Assert.False(PostLoadHandler.PostLoad());
        Assert.False(ran);
        Assert.Contains(Host.Logs, x => x.Text.Contains("Unresolved Returning Call"));
        Assert.Contains(Host.Errors, x => x.Contains("boom"));
        Assert.Empty(OperationStorage.allReturningCallsPublic);
        // Running an operation directly instead of queueing it throws when its condition is false.
        // It also throws when a string result is requested from this action.
        Assert.Throws<InvalidOperationException>(() => OperationManager.ExecuteOperation(Action(() => { }, 0, () => false)));
        Assert.Throws<InvalidOperationException>(() => OperationManager.ExecuteOperation<string>(Action(() => { })));
    }
}

public class SchemaAndLintTests : HostTest
{
    /// <summary>
    /// Writes the schema for T under the loader name, then lints a file built from the JSON against
    /// the schema just loaded. Returns the tuples and whether lint passed. The file name includes
    /// the type name, which the error checks search for.
    /// </summary>
    static (List<(int, string, string)>, bool) Lint<T>(string loader, string json)
    {
        WriteSchema.WriteJSONSchema<T>(loader);
        return LintingTools.LintAgainstSchema<T>(Host.Write("lint_" + typeof(T).Name + ".json", json), LoadSchema.FindAndLoadSchema<T>(loader), loader);
    }

    [Fact]
    public void WrittenSchemaCarriesTypesDescriptionsAndRequiredFields()
    {
        WriteSchema.WriteJSONSchema<Card>("JSONLoaderV2");
        // The schema comes back as lines, so they are joined into one JSON document before
        // parsing.
        var schema = JObject.Parse(string.Join("\n", LoadSchema.FindAndLoadSchema<Card>("JSONLoaderV2")));
        Assert.Equal("integer", (string)schema["properties"]["baseAttack"]["type"]);
        Assert.Equal("string", (string)schema["properties"]["abilities"]["items"]["type"]);
        Assert.Equal("Portrait: a PNG file in the mod's folder, or base64 text", (string)schema["properties"]["texture"]["description"]);
        Assert.Equal(new[] { "portrait.png", "base64:iVBORw0..." }, schema["properties"]["texture"]["examples"].Values<string>());
        // Only name is required in the card schema.
        Assert.Equal(new[] { "name" }, schema["required"].Values<string>());
    }

    [Fact]
    public void GoodFilesGiveLevelledTuplesWithRawValues()
    {
        var (card, cardPassed) = Lint<Card>("JSONLoaderV2", """{ "name": "Wolf", "baseAttack": 2, "abilities": ["Sharp"], "displayedName_fr": "Loup" }""");
        Assert.True(cardPassed);
        // Values stay raw JSON text, so strings keep their quotes and arrays keep brackets. A
        // translated key like displayedName_fr passes through as an ordinary key.
        Assert.Equal(new[] { (1, "name", "\"Wolf\""), (1, "baseAttack", "2"), (1, "abilities", "[\"Sharp\"]"), (1, "displayedName_fr", "\"Loup\"") }, card);

        var (tribe, tribePassed) = Lint<Tribe>("JSONLoaderV2", """{ "tribes": [ { "name": "A" }, { "name": "B", "appearInTribeChoices": true } ] }""");
        Assert.True(tribePassed);
        // Properties inside each tribes array item come out at level 2 in file order. tribe[0]
        // holds the whole tribes array as raw text.
        Assert.Equal(new[] { (2, "name", "\"A\""), (2, "name", "\"B\""), (2, "appearInTribeChoices", "true") }, tribe.Where(x => x.Item1 == 2));
        // GetArrayItems splits that raw array into items, and GetObjectProperties turns one item
        // back into level-2 tuples.
        var items = LintingTools.GetArrayItems(tribe[0].Item3);
        Assert.Equal(new[] { (2, "name", "\"B\""), (2, "appearInTribeChoices", "true") }, LintingTools.GetObjectProperties(items[1]));
    }

    [Fact]
    public void WrongTypesMissingRequiredFieldsAndBrokenJsonFailAndAreLogged()
    {
        // A string where an integer belongs fails lint, and the error names both the file and the
        // JSON path.
        Assert.False(Lint<Card>("JSONLoaderV2", """{ "name": "Wolf", "baseAttack": "two" }""").Item2);
        Assert.Contains(Host.Errors, x => x.Contains("lint_Card.json") && x.Contains("$.baseAttack"));

        Assert.False(Lint<Tribe>("JSONLoaderV2", """{ "tribes": [ { "guid": "x" } ] }""").Item2);
        Assert.Contains(Host.Errors, x => x.Contains("$.tribes[0] is missing the required property 'name'"));

        // Truncated JSON fails with no tuples at all, not a partial list.
        var (tuples, passed) = Lint<Card>("JSONLoaderV2", """{ "name": "Wolf", """);
        Assert.False(passed);
        Assert.Empty(tuples);
    }

    [Fact]
    public void AFileThatFailsLintIsSkippedByTheLoader()
    {
        var path = Host.Write("Broken_Card.jldr2", """{ "name": "Broken_Card", "baseAttack": "two" }""");
        // The bad file is queued like a discovered one. HandleCards must skip it and log its name
        // without throwing. The finally block unqueues and deletes it so later tests do not load
        // it.
        CardUtils.CardsToLoad.Add((Host.Mod, path));
        try { CardUtils.HandleCards(); }
        finally { CardUtils.CardsToLoad.Remove((Host.Mod, path)); File.Delete(path); }
        Assert.DoesNotContain(CardUtils.allJLDR2CardsPublic, x => x.name == "Broken_Card");
        Assert.Contains(Host.Errors, x => x.Contains("Broken_Card.jldr2"));
    }
}

public class CardParseRuleTests : HostTest
{
    [Fact]
    public void MissingKeysTakeTheDefaultsAndQuotesAreTrimmed()
    {
        // Doubled quotes are trimmed to give Quoted. The level-2 baseAttack of 9 is not applied,
        // so attack stays 0. Traits are trimmed and empty entries dropped. Unset fields default to
        // health 1, cost 0, Vanilla complexity, Nature temple, a fixed modPrefix and no evolution.
        var card = CardUtils.ParseImmediate([(1, "name", "\"Defaults\""), (1, "displayedName", "\"\"Quoted\"\""), (2, "baseAttack", "9"), (1, "traits", "[\" Goat \", \"\"]")], "defaults", Host.Mod);
        Assert.Equal(("Quoted", 0, 1, 0), (card.displayedName, card.baseAttack, card.baseHealth, card.cost));
        Assert.Equal((DiskCardGame.CardComplexity.Vanilla, DiskCardGame.CardTemple.Nature), (card.cardComplexity, card.temple));
        Assert.Equal(new[] { DiskCardGame.Trait.Goat }, card.traits);
        Assert.Equal("Talvirix.DRAMELIN.Inscryption.JSON.CSVLoader", card.modPrefix);
        Assert.Null(card.evolveParams);
    }

    [Fact]
    public void UnknownEnumNamesAreLoggedAndANonIntegerAttackEndsTheParse()
    {
        // An unknown ability is dropped and logged by name while known ones are kept. An unknown
        // temple leaves the default Nature.
        var card = CardUtils.ParseImmediate([(1, "name", "\"Unknowns\""), (1, "abilities", "[\"Sharp\", \"Juggling\"]"), (1, "temple", "\"Moon\"")], "unknowns", Host.Mod);
        Assert.Equal(new[] { DiskCardGame.Ability.Sharp }, card.abilities);
        Assert.Equal(DiskCardGame.CardTemple.Nature, card.temple);
        Assert.Contains(Host.Errors, x => x.Contains("'Juggling'"));

        // A non-integer baseAttack throws FormatException out of ParseImmediate, and the card is
        // not added to the loaded list.
        Assert.Throws<FormatException>(() => CardUtils.ParseImmediate([(1, "name", "\"NotANumber\""), (1, "baseAttack", "two")], "nan", Host.Mod));
        Assert.DoesNotContain(CardUtils.allJLDR2CardsPublic, x => x.name == "NotANumber");
    }

    [Fact]
    public void ReloadingWithAnotherCardsDefinitionGivesNull()
    {
        var card = CardUtils.ParseImmediate([(1, "name", "\"Reload_Target\""), (1, "baseAttack", "3")], "target", Host.Mod);
        // Reloading a card from a definition with another name returns null, logs the mismatch and
        // leaves the card's attack at 3.
        Assert.Null(CardUtils.ReloadImmediate([(1, "name", "\"Someone_Else\""), (1, "baseAttack", "8")], "other", Host.Mod, card));
        Assert.Contains(Host.Errors, x => x.Contains("Attempted to reload 'Reload_Target'"));
        Assert.Equal(3, card.baseAttack);
    }
}

public class HotkeyTests : HostTest
{
    [Fact]
    public void KeybindsRoundTripThroughTextAndTheConfigFile()
    {
        // Parsing ignores case and spaces, reads LeftShift as Shift and drops the repeated ctrl,
        // giving Ctrl (Control) + Alt + Shift. A single unknown key name empties the whole result.
        var keys = HotkeyInserter.DeserializeKeys(" ctrl+Alt + LeftShift + ctrl ");
        Assert.Equal("Ctrl (Control) + Alt + Shift", HotkeyInserter.SerializeKeys(keys));
        Assert.Empty(HotkeyInserter.DeserializeKeys("Ctrl + Nope"));
        Assert.Equal("KeypadPlus", HotkeyInserter.SerializeKeys([HotkeyHelper.GetKey(KeyCode.KeypadPlus)]));

        string path = Path.Combine(Host.Root, "hotkeys.cfg");
        // CreateHotkey writes its default bind to the config file. Later, the file's edited value
        // Ctrl + F6 wins over the same F5 default, and Ctrl maps to LeftControl as its first key
        // code.
        var hotkey = HotkeyInserter.CreateHotkey(new ConfigFile(path, true), "Test", "A test hotkey.", "F5", () => { });
        Assert.Contains("Hotkey: Test = F5", File.ReadAllText(path));
        File.WriteAllText(path, File.ReadAllText(path).Replace("= F5", "= Ctrl + F6"));

        var rebound = HotkeyInserter.CreateHotkey(new ConfigFile(path, true), "Test", "A test hotkey.", "F5", () => { });
        Assert.Equal(new[] { KeyCode.LeftControl, KeyCode.F6 }, rebound.Keybind.Select(x => x.GetKeyCodes()[0]));
    }

    [Fact]
    public void TheLongestActivatedHotkeyRunsAndItsFailureIsLogged()
    {
        var ran = new List<string>();
        // Short is F7 alone and Long is Shift + F7. With RightShift and F7 held, both match, but
        // only the longer bind runs. Short stays unrun, and Long's exception is logged instead of
        // thrown.
        var shortKey = HotkeyInserter.CreateAndInsertHotkey("Short", "", "F7", () => ran.Add("short"));
        var longKey = HotkeyInserter.CreateAndInsertHotkey("Long", "", "Shift + F7", () => throw new InvalidOperationException("hotkey failed"));
        try
        {
            Input.Press(KeyCode.RightShift);
            Input.Press(KeyCode.F7);
            HotkeyExecutor.ExecuteHotkeys();
            Assert.Empty(ran);
            Assert.Contains(Host.Errors, x => x.Contains("hotkey failed"));

            // With Shift released, only Short matches, so it runs.
            Input.Release(KeyCode.RightShift);
            HotkeyExecutor.ExecuteHotkeys();
            Assert.Equal(new[] { "short" }, ran);
        }
        finally
        {
            // Removes both hotkeys and releases F7 so later tests do not see them.
            HotkeyInserter.UnsertHotkey(shortKey);
            HotkeyInserter.UnsertHotkey(longKey);
            Input.Release(KeyCode.F7);
            Input.NextFrame();
        }
    }
}
