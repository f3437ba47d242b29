/*
 * Runs the plugin's card, tribe and starter deck APIs end to end against the one shared Host. Each
 * test starts with an empty log but sees everything that the copied sample mod and earlier tests
 * registered, so each test uses names of its own. Edits to shared records (the base Squirrel,
 * SampleMod's Batfolk, the Woodland deck) are made in place and nothing restores them. Queued
 * additions and modifications are read back only after ReloadableHandler.ReloadAll.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using JSONLoader3.Cores.JSONLoaderV2Support.Utilities;
using JSONLoader3.Subperipheral.JSONLoaderAPI.JSONLoaderV2Support;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Info;
using JSONLoader3.Subperipheral.ReloadUtils;
using Xunit;
using V1CardAPI = JSONLoader3.Subperipheral.JSONLoaderAPI.JSONLoaderV1Support.CardAPI;

namespace JSONLoader3.Tests;

public class ApiTests : HostTest
{
    [Fact]
    public void V1CardApiAddsFetchesReloadsAndRemovesACard()
    {
        // V1 AddCard only accepts the JSON: it returns true, yet FetchCard gives null until
        // ReloadAll runs.
        Assert.True(V1CardAPI.AddCard("""{ "name": "Api_V1", "cost": 2, "baseAttack": 1 }"""));
        Assert.Null(V1CardAPI.FetchCard("Api_V1"));
        ReloadableHandler.ReloadAll(reloadGame: false);

        var card = V1CardAPI.FetchCard("Api_V1");
        Assert.Equal((2, 1), (card.cost, card.baseAttack));
        // Validation fails on a type mismatch: a cost given as the string "two" is false, while a
        // name alone passes.
        Assert.True(V1CardAPI.ValidateCard("""{ "name": "Api_V1" }"""));
        Assert.False(V1CardAPI.ValidateCard("""{ "name": "Api_V1", "cost": "two" }"""));
        Assert.Equal("Parsed", V1CardAPI.ParseCard("""{ "name": "Api_V1_Parsed", "displayedName": "Parsed" }""").displayedName);

        // ReloadCard updates the registered object in place. Cost stays 2 though the new JSON
        // omits it, and the portrait width of 114 is read from that PNG's header by the LoadImage
        // stub.
        Assert.Same(card, V1CardAPI.ReloadCard("Api_V1", """{ "name": "Api_V1", "portrait": "portrait.png" }"""));
        Assert.Equal((2, 114), (card.cost, card.portraitTex.texture.width));

        // A second RemoveCard for the same name returns false rather than throwing.
        Assert.True(V1CardAPI.RemoveCard("Api_V1"));
        Assert.False(V1CardAPI.ContainsCard("Api_V1"));
        Assert.DoesNotContain(card, CardManager.AllCardsCopy);
        Assert.False(V1CardAPI.RemoveCard("Api_V1"));
    }

    [Fact]
    public void V2CardApiRunsEveryOperator()
    {
        // Unlike V1 AddCard, V2 ParseCard registers at once, and the same instance is fetchable
        // with no reload.
        var card = CardAPI.ParseCard("""{ "name": "Api_V2", "displayedName": "First", "baseHealth": 4, "abilities": ["Reach"] }""");
        Assert.Same(card, CardAPI.FetchCard("Api_V2"));
        Assert.True(CardAPI.ContainsCard("Api_V2"));
        Assert.Null(CardAPI.ParseCard("""{ "name": "Api_V2_Bad", "baseHealth": "four" }"""));
        Assert.False(CardAPI.ValidateCard("""{ "displayedName": "No name" }"""));

        // A V2 reload merges rather than replaces: displayedName becomes Second, while baseHealth
        // 4 and Reach, absent from the new JSON, survive.
        Assert.Same(card, CardAPI.ReloadCard("Api_V2", """{ "name": "Api_V2", "displayedName": "Second" }"""));
        Assert.Equal(("Second", 4, Ability.Reach), (card.displayedName, card.baseHealth, card.abilities.Single()));
        // Reload gives null when the JSON's name differs from the requested one, or when that name
        // was never loaded.
        Assert.Null(CardAPI.ReloadCard("Api_V2", """{ "name": "Other" }"""));
        Assert.Null(CardAPI.ReloadCard("Never_Loaded", """{ "name": "Never_Loaded" }"""));

        // A base game card can't be removed (false), but a whitespace name is an
        // ArgumentException, not false.
        Assert.False(CardAPI.RemoveCard("Squirrel"));
        Assert.True(CardAPI.RemoveCard("Api_V2"));
        Assert.False(CardAPI.ContainsCard("Api_V2"));
        Assert.Throws<ArgumentException>(() => CardAPI.RemoveCard(" "));

        // ModifyCard only changes the fields in fieldsToEdit, and only after ReloadAll. The stub
        // Squirrel's baseAttack goes from 0 to 1 and stays 1 for later tests.
        Assert.True(CardAPI.ModifyCard("""{ "name": "Squirrel", "fieldsToEdit": ["baseAttack"], "baseAttack": 1 }"""));
        ReloadableHandler.ReloadAll(reloadGame: false);
        Assert.Equal(1, CardManager.BaseGameCards.Single(x => x.name == "Squirrel").baseAttack);
    }

    [Fact]
    public void TribeApiEditsInPlaceAndTracksOneRecordPerName()
    {
        // Tribes are keyed as guid, underscore, name, so the sample mod's Batfolk is
        // SampleMod_Batfolk.
        var batfolk = TribeAPI.FetchTribe("SampleMod_Batfolk");
        int tracked = TribeUtils.allJLDR2TribesPublic.Count;

        // With fieldsToEdit on an existing tribe, ParseTribes edits that TribeInfo in place and
        // returns it, so the tracked count is unchanged.
        var edited = TribeAPI.ParseTribes("""{ "tribes": [ { "name": "Batfolk", "guid": "SampleMod", "fieldsToEdit": ["appearInTribeChoices"], "appearInTribeChoices": true } ] }""");
        Assert.Same(batfolk, edited.Single());
        Assert.True(batfolk.tribeChoice);
        Assert.Equal(tracked, TribeUtils.allJLDR2TribesPublic.Count);

        // A new name adds exactly one tracked record, and its icon is expected to be 114 wide
        // although the JSON names no icon.
        var added = TribeAPI.ParseTribes("""{ "tribes": [ { "name": "Apitribe", "guid": "ApiMod" } ] }""");
        Assert.True(TribeAPI.ContainsTribe("ApiMod_Apitribe"));
        Assert.Equal(tracked + 1, TribeUtils.allJLDR2TribesPublic.Count);
        Assert.Equal(114, added.Single().icon.texture.width);

        // ReloadTribe without fieldsToEdit still writes appearInTribeChoices back to false on the
        // same object.
        Assert.Same(batfolk, TribeAPI.ReloadTribe("SampleMod_Batfolk", """{ "tribes": [ { "name": "Batfolk", "guid": "SampleMod", "appearInTribeChoices": false } ] }"""));
        Assert.False(batfolk.tribeChoice);
        Assert.Null(TribeAPI.ReloadTribe("SampleMod_Batfolk", """{ "tribes": [ { "name": "Owlkin", "guid": "SampleMod" } ] }"""));
        Assert.Null(TribeAPI.ReloadTribe("SampleMod_Batfolk", """{ "tribes": [] }"""));
        Assert.False(TribeAPI.ValidateTribes("""{ "tribes": [ { "guid": "SampleMod" } ] }"""));
        Assert.True(TribeAPI.AddTribes("""{ "tribes": [ { "name": "Later" } ] }"""));
    }

    [Fact]
    public void StarterDeckApiParsesFetchesAndReloadsDecks()
    {
        // An unknown card name is dropped from the deck and reported in an error log line, while
        // known names still resolve.
        var decks = StarterDeckAPI.ParseDecks("""{ "decks": [ { "name": "ApiDeck", "title": "Api", "cards": ["Squirrel", "Unknown_Card"] } ] }""");
        var deck = decks.Single();
        Assert.Equal(new[] { "Squirrel" }, deck.cards.Select(x => x.name));
        Assert.Contains(Host.Errors, x => x.Contains("Unknown_Card"));
        Assert.Same(deck, StarterDeckAPI.FetchDeck("ApiDeck"));
        Assert.True(StarterDeckAPI.ContainsDeck("ApiDeck"));

        // A deck reload replaces the card list, keeping the new order, but keeps the title that
        // the JSON leaves out.
        Assert.Same(deck, StarterDeckAPI.ReloadDeck("ApiDeck", """{ "decks": [ { "name": "ApiDeck", "cards": ["Stoat", "Bullfrog"] } ] }"""));
        Assert.Equal("Api", deck.title);
        Assert.Equal(new[] { "Stoat", "Bullfrog" }, deck.cards.Select(x => x.name));
        Assert.Null(StarterDeckAPI.ReloadDeck("ApiDeck", """{ "decks": [ { "name": "OtherDeck" } ] }"""));
        Assert.False(StarterDeckAPI.ValidateDecks("""{ "decks": [ { "name": "ApiDeck", "cards": "Squirrel" } ] }"""));
        Assert.True(StarterDeckAPI.ModifyDecks("""{ "decks": [ { "name": "ApiDeck", "fieldsToEdit": ["title"], "title": "Later" } ] }"""));
    }

    [Fact]
    public void ModifiedDeckKeepsTheChangeAfterReloadThoughItsModFolderLoadsAfterTheCache()
    {
        Assert.True(StarterDeckAPI.ModifyDecks("""{ "decks": [ { "name": "Woodland", "fieldsToEdit": ["title"], "title": "Grey Woods" } ] }"""));
        ReloadableHandler.ReloadAll(reloadGame: false);
        Assert.Equal("Grey Woods", DeckUtils.allJLDR2DecksPublic.Single(x => x.name == "Woodland").title);
    }

    [Fact]
    public void InfoLookupMapsSchemaTypesToTheirLists()
    {
        // Tribe maps to a list of TribeInfo, while DeckData maps to a single StarterDeckInfo.
        Assert.Equal(typeof(List<TribeManager.TribeInfo>), TypeToInfo.GetInfoFromType<Cores.JSONLoaderV2Support.Schemas.Tribe>());
        Assert.Equal(typeof(StarterDeckInfo), TypeToInfo.GetInfoFromType<Cores.JSONLoaderV2Support.Schemas.DeckData>());
        Assert.Throws<NotSupportedException>(() => TypeToInfo.GetInfoFromType<string>());
        Assert.Throws<NotSupportedException>(() => InfoFetch.FetchInfo<Cores.JSONLoaderV2Support.Schemas.Tribe>("SampleMod_Owlkin"));
        Assert.Throws<NotSupportedException>(() => InfoRegister.RegisterInfo<Cores.JSONLoaderV2Support.Schemas.TribeData>(new(), "", ""));

        // Tribe lookup needs the full guid_name key, so the bare name Owlkin gives null.
        Assert.Equal("Owlkin", ((TribeManager.TribeInfo)InfoFetch.FetchInfo<Cores.JSONLoaderV2Support.Schemas.TribeData>("SampleMod_Owlkin")).name);
        Assert.Null(InfoFetch.FetchInfo<Cores.JSONLoaderV2Support.Schemas.TribeData>("Owlkin"));
        // The value is passed as JSON text, quotes included, yet the card is fetched by the bare
        // name Registered.
        var registered = (CardInfo)InfoRegister.RegisterInfo<Cores.JSONLoaderV2Support.Schemas.Card>([(1, "name", "\"Registered\"")], "registered", Host.Mod);
        Assert.Same(registered, InfoFetch.FetchInfo<Cores.JSONLoaderV2Support.Schemas.Card>("Registered"));
    }
}
