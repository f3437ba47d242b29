/*
 * Exercises the loader end to end against a host fixture. It covers start-up registration, file
 * discovery by kind, and turning V1 and V2 card, tribe and deck files into game objects. It also
 * covers reloading through the API and through the hotkey, image parsing and translation codes.
 * Most tests read state already built from the sample mod files under Host.Mod when the host
 * started. Others write new files with Host.Write and trigger discovery, parsing or reload
 * themselves. Tests that change shared static state, such as Paths.PluginPath, the save file or
 * held keys, put it back in finally blocks or at their end.
 */
using BepInEx;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Localizing;
using JSONLoader3.Cores.JSONLoaderV2Support.Utilities;
using JSONLoader3.Peripheral.FILE_Loader;
using JSONLoader3.Subperipheral.Hotkeys;
using JSONLoader3.Subperipheral.ImageHandling;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Extensions;
using JSONLoader3.Subperipheral.JSONLoaderTranslatables;
using JSONLoader3.Subperipheral.PostLoadUtils;
using JSONLoader3.Subperipheral.ReloadUtils;
using UnityEngine;
using Xunit;
using V1CardUtils = JSONLoader3.Cores.JSONLoaderV1Support.Utilities.CardUtils;

namespace JSONLoader3.Tests;

public class LoadingTests : HostTest
{
    /// <summary>
    /// Finds a V2 loader card by internal name. Single throws if the name is absent or appears
    /// twice, so each use also asserts the card was loaded exactly once.
    /// </summary>
    static CardInfo Card(string name) => CardUtils.allJLDR2CardsPublic.Single(x => x.name == name);

    [Fact]
    public void StartRegistersHandlersHotkeyAndConfigurationAndLoadsTheFiles()
    {
        // The V1 card schema and five V2 schema types must each have an operation handler
        // registered at start-up.
        foreach (var type in new[] { typeof(Cores.JSONLoaderV1Support.Schemas.Card), typeof(Cores.JSONLoaderV2Support.Schemas.Card),
            typeof(Cores.JSONLoaderV2Support.Schemas.Tribe), typeof(Cores.JSONLoaderV2Support.Schemas.TribeData),
            typeof(Cores.JSONLoaderV2Support.Schemas.Deck), typeof(Cores.JSONLoaderV2Support.Schemas.DeckData) })
            Assert.Contains(type, OperationExecutor.allOperationHandlersPublic.Keys);

        Assert.Contains(HotkeyHelper.allRegisteredHotkeysPublic, x => x.KeybindName == "Reload Loader");
        // The config is read from disk, so these checks pass only if start-up wrote both the
        // hotkey entry and the path setting into the file.
        string config = File.ReadAllText(Path.Combine(Paths.ConfigPath, "JSONLoader3.cfg"));
        Assert.Contains("Hotkey: Reload Loader = Ctrl (Control) + Shift + R", config);
        Assert.Contains(Path.Combine(Host.Plugins, "JSONLoader3", "APICache", "New"), config);

        Assert.Contains(CardUtils.allJLDR2CardsPublic, x => x.name == "Sample_Owl");
        Assert.Contains(V1CardUtils.allJLDRCardsPublic, x => x.name == "Sample_Bat");
        // Exactly two tribes carry the SampleMod guid, the Owlkin and Batfolk pair checked in the
        // tribe test below.
        Assert.Equal(2, TribeUtils.allJLDR2TribesPublic.Count(x => x.guid == "SampleMod"));
        Assert.Contains(DeckUtils.allJLDR2DecksPublic, x => x.name == "NightHunters");
    }

    [Fact]
    public void DiscoverySortsFilesByKindAndAMissingFolderFindsNothing()
    {
        // Clearing first keeps files found at start-up out of this scan's results.
        LoadFiles.ClearDiscoveredFiles();
        FindFiles.FindFilesToLoad();
        // Keyed by bare file name, so ToDictionary would throw if two discovered files shared a
        // name across folders.
        var found = FindFiles.FoundFiles.ToDictionary(x => Path.GetFileName(x.File), x => x);
        // Three .jldr2 files get three different kinds, so the kind is not decided by extension
        // alone, while the .jldr file is read as a V1 card.
        Assert.Equal(DefinitionKind.Tribe, found["sample_tribe.jldr2"].Kind);
        Assert.Equal(DefinitionKind.Deck, found["sample_deck.jldr2"].Kind);
        Assert.Equal(DefinitionKind.V2Card, found["Sample_Wolf.jldr2"].Kind);
        Assert.Equal(DefinitionKind.V1Card, found["Sample_Bat.jldr"].Kind);
        Assert.Equal(Host.Mod, found["Sample_Wolf.jldr2"].ModFolder);
        // Image files sitting in the mod folder are not picked up as definitions.
        Assert.DoesNotContain(found.Keys, x => x.EndsWith(".png"));

        LoadFiles.ClearDiscoveredFiles();
        // A plugin path that does not exist must let discovery and a forced load finish without
        // throwing and queue nothing. The finally block restores the path because the other tests
        // scan it.
        Paths.PluginPath = Path.Combine(Host.Root, "missing");
        try
        {
            FindFiles.FindFilesToLoad();
            LoadFiles.LoadFoundFiles(force: true);
            Assert.Empty(FindFiles.FoundFiles);
            Assert.Empty(CardUtils.CardsToLoad);
        }
        finally { Paths.PluginPath = Host.Plugins; }
    }

    [Fact]
    public void V2CardFileBecomesACardInfoWithEveryField()
    {
        var wolf = Card("Sample_Wolf");
        Assert.Equal(("Gray Wolf", "SampleMod", 3, 2), (wolf.displayedName, wolf.modPrefix, wolf.baseHealth, wolf.cost));
        Assert.Equal(new[] { Tribe.Canine }, wolf.tribes);
        Assert.Equal(new[] { Ability.Sharp, Ability.Flying }, wolf.abilities);
        Assert.Equal(new[] { CardMetaCategory.ChoiceNode, CardMetaCategory.TraderOffer }, wolf.metaCategories);
        // Checks the portrait texture was built with the image's 114 by 94 size.
        Assert.Equal((114, 94), (wolf.portraitTex.texture.width, wolf.portraitTex.texture.height));
        Assert.Equal("Loup gris", wolf.GetTranslation("displayedName", Language.French));
        // Comparing with == against AllCardsCopy shows the card was also added to the API's card
        // list, not only the loader's own list.
        Assert.Contains(CardManager.AllCardsCopy, x => x == wolf);

        var owl = Card("Sample_Owl");
        // Owlkin is a tribe from the tribe file, so its enum value exists only after TribeManager
        // assigns it. The owl's tribe name must resolve to that assigned value.
        Assert.Equal(TribeManager.NewTribes.Single(x => x.name == "Owlkin").tribe, owl.tribes.Single());
        // An evolution refers to another loaded card by name and keeps its turn count.
        Assert.Equal(("Sample_Wolf", 2), (owl.evolveParams.evolution.name, owl.evolveParams.turnsToEvolve));
    }

    [Fact]
    public void FieldsToEditChangesOnlyTheListedFieldsOfABaseGameCard()
    {
        // The base-game Stoat carries the edited name, attack, health and cost.
        var stoat = CardManager.BaseGameCards.Single(x => x.name == "Stoat");
        Assert.Equal(("Sharp Stoat", 2, 3, 1), (stoat.displayedName, stoat.baseAttack, stoat.baseHealth, stoat.cost));
        // Assert.Same shows the edit changed the existing base-game object instead of registering
        // a second card named Stoat.
        Assert.Same(stoat, Card("Stoat"));
    }

    [Fact]
    public void EditOfACardNotYetLoadedWaitsUntilPostLoadFindsIt()
    {
        // The edit targets a card that does not exist yet, so it is not dropped but waits as a
        // returning call. Assert.Single confirms exactly one is queued.
        CardUtils.Parse([(1, "name", "\"Late_Card\""), (1, "fieldsToEdit", "[\"baseHealth\"]"), (1, "baseHealth", "7")], "late_edit", Host.Mod);
        Assert.Single(OperationStorage.allReturningCallsPublic);

        // The target is parsed afterwards with health 2. PostLoad then retries the waiting edit,
        // which finds the card and sets health to 7. PostLoad returns true because nothing is left
        // unresolved.
        var card = CardUtils.ParseImmediate([(1, "name", "\"Late_Card\""), (1, "baseHealth", "2")], "late", Host.Mod);
        Assert.True(PostLoadHandler.PostLoad());
        Assert.Equal(7, card.baseHealth);
    }

    [Fact]
    public void V1CardFileLoadsWithItsOldKeyNames()
    {
        // The V1 file uses the older key names, yet yields the same CardInfo fields and portrait
        // as a V2 file.
        var bat = V1CardUtils.allJLDRCardsPublic.Single(x => x.name == "Sample_Bat");
        Assert.Equal(("Cave Bat", 1, 1, 1), (bat.displayedName, bat.baseAttack, bat.baseHealth, bat.cost));
        Assert.Equal(new[] { Ability.Flying }, bat.abilities);
        Assert.Equal(114, bat.portraitTex.texture.width);
    }

    [Fact]
    public void TribeFileRegistersBothTribesWithIcons()
    {
        var tribes = TribeUtils.allJLDR2TribesPublic.Where(x => x.guid == "SampleMod").ToList();
        // Tribes keep file order, and tribes[0] below relies on Owlkin coming first. It is the
        // only tribe asserted to be offered as a tribe choice.
        Assert.Equal(new[] { "Owlkin", "Batfolk" }, tribes.Select(x => x.name));
        Assert.All(tribes, x => Assert.Equal(17, x.icon.texture.width));
        Assert.True(tribes[0].tribeChoice);
        Assert.All(tribes, x => Assert.Contains(x, TribeManager.NewTribes));
    }

    [Fact]
    public void DeckFileGivesStarterDecksWithTheirCards()
    {
        // Where keeps the source list order, so decks[0] is NightHunters and decks[1] is Woodland.
        var decks = DeckUtils.allJLDR2DecksPublic.Where(x => x.name is "NightHunters" or "Woodland").ToList();
        Assert.Equal(new[] { "Sample_Wolf", "Sample_Owl", "Sample_Bat" }, decks[0].cards.Select(x => x.name));
        // A deck can list base-game cards by name as well as cards from the loader.
        Assert.Equal(new[] { "Squirrel", "Stoat", "Bullfrog" }, decks[1].cards.Select(x => x.name));
        Assert.Equal("Night Hunters", decks[0].title);
        Assert.Equal(17, decks[0].iconSprite.texture.width);
    }

    [Fact]
    public void ReloadAllAppliesChangedFilesAndRestartsTheCurrentMode()
    {
        Host.Write("Reload_Card.jldr2", """{ "name": "Reload_Card", "baseAttack": 1 }""");
        Host.Write("Reload_deck.jldr2", """{ "decks": [ { "name": "ReloadDeck", "cards": ["Squirrel"] } ] }""");
        // A first reload without restarting the game loads both new files, so the card and deck
        // objects can be held onto across the second reload.
        ReloadableHandler.ReloadAll(reloadGame: false);
        var card = Card("Reload_Card");
        var deck = DeckUtils.allJLDR2DecksPublic.Single(x => x.name == "ReloadDeck");

        Host.Write("Reload_Card.jldr2", """{ "name": "Reload_Card", "baseAttack": 4 }""");
        Host.Write("Reload_deck.jldr2", """{ "decks": [ { "name": "ReloadDeck", "cards": ["Stoat", "Stoat"] } ] }""");
        // A fresh save with IsAscension set and an emptied menu history make the restart visible
        // in MenuController.History below.
        SaveManager.SaveFile = new SaveFile();
        SaveFile.IsAscension = true;
        MenuController.History.Clear();
        try
        {
            // This ReloadAll call leaves reloadGame at its default, so it also restarts the
            // current mode. It returns true when the reload succeeded.
            Assert.True(ReloadableHandler.ReloadAll());
        }
        finally { SaveManager.SaveFile = null; SaveFile.IsAscension = false; }

        // The held objects are the same instances, so a reload updates existing cards and decks in
        // place. Code keeping references sees attack 4 and the new card list.
        Assert.Same(card, Card("Reload_Card"));
        Assert.Equal(4, card.baseAttack);
        Assert.Equal(new[] { "Stoat", "Stoat" }, deck.cards.Select(x => x.name));
        // With IsAscension set, the restart opens the ascension configure scene and then loads the
        // game.
        Assert.Equal(new[] { "Scene:Ascension_Configure", "LoadGame" }, MenuController.History);
    }

    [Fact]
    public void ReloadHotkeyRunsOncePerPressDuringUpdate()
    {
        Host.Write("Hotkey_Card.jldr2", """{ "name": "Hotkey_Card", "baseHealth": 2 }""");
        // Ctrl and Shift alone do not complete the Ctrl + Shift + R bind, so Update must not
        // reload and the new card stays unloaded.
        Input.Press(KeyCode.LeftControl);
        Input.Press(KeyCode.LeftShift);
        Host.Call("Update");
        Assert.DoesNotContain(CardUtils.allJLDR2CardsPublic, x => x.name == "Hotkey_Card");

        // Pressing R completes the bind, and the host's Update call reloads, picking up the file
        // with health 2.
        Input.Press(KeyCode.R);
        Host.Call("Update");
        Assert.Equal(2, Card("Hotkey_Card").baseHealth);

        // The keys stay held into the next frame. Because a reload runs only once per press,
        // Update does not reload again and the rewritten health of 9 is never read.
        Input.NextFrame();
        Host.Write("Hotkey_Card.jldr2", """{ "name": "Hotkey_Card", "baseHealth": 9 }""");
        Host.Call("Update");
        Assert.Equal(2, Card("Hotkey_Card").baseHealth);
        // Releases the keys so later tests start with none held.
        foreach (var key in new[] { KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.R }) Input.Release(key);
    }

    [Fact]
    public void ImagesComeFromFilesOrBase64AreSharedAndFallBackWhenMissing()
    {
        string png = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Host.Mod, "images", "icon.png")));
        // The same PNG bytes given with a base64: prefix or as a data URI return one shared sprite
        // object. A file name parsed twice also returns one object.
        var fromBase64 = ScanImages.ParseImage(Host.Mod, "base64:" + png);
        Assert.Equal(17, fromBase64.texture.width);
        Assert.Same(fromBase64, ScanImages.ParseImage(Host.Mod, "data:image/png;base64," + png));
        Assert.Same(ScanImages.ParseImage(Host.Mod, "portrait.png"), ScanImages.ParseImage(Host.Mod, "portrait.png"));

        // A missing file logs an error naming it and returns a 114 by 94 fallback sprite instead
        // of null.
        var missing = ScanImages.ParseImage(Host.Mod, "nowhere.png");
        Assert.Equal((114, 94), (missing.texture.width, missing.texture.height));
        Assert.Contains(Host.Errors, x => x.Contains("nowhere.png"));

        // A file that exists but is not a valid PNG also falls back to the same sprite.
        Host.Write("broken.png", "not a png");
        Assert.Equal(114, ScanImages.ParseImage(Host.Mod, "broken.png").texture.width);
    }

    [Fact]
    public void TranslationCodesLeaveOutEnglishAndOnlyKnownCodesAreKept()
    {
        // English is left out of the codes list, and the rest come in the order fr, de, ja.
        Assert.Equal(new[] { "fr", "de", "ja" }, GetAllLanguageCodesUtil.TranslationCodes);
        var text = new TranslatableString("displayedName");
        // English text is not stored, so en reads back as null. A known code with no text reads as
        // an empty string.
        text.ReplaceTranslation("en", "Wolf");
        text.ReplaceTranslation("de", "Wolf (de)");
        Assert.Null(text.GetTranslation("en"));
        Assert.Equal("Wolf (de)", text.GetTranslation("de"));
        Assert.Equal("", text.GetTranslation("ja"));
    }
}
