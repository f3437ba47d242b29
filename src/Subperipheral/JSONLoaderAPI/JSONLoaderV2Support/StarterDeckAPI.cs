/*
 * Exposes starter-deck operations the same way the card API does: each public method turns its
 * JSON or name into a CallOperation tagged with the calling assembly and returns the
 * OperationManager result. Add, modify, parse and validate use the Deck schema, whose JSON can
 * define one or more decks. Fetch, contains and reload use the per-deck DeckData type.
 * InsertHandlers registers both types and attaches the reload handler to DeckData. Reloading looks
 * up the existing StarterDeckInfo by name, then caches and lints the new JSON as Deck before
 * DeckUtils rebuilds the deck.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DiskCardGame;
using JSONLoader3.Cores.JSONLoaderV2Support.Schemas;
using JSONLoader3.Cores.JSONLoaderV2Support.Utilities;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Info;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Operations;
using JSONLoader3.Subperipheral.JSONLoaderConfiguration;
using JSONLoader3.Subperipheral.PostLoadUtils;
using System.Reflection;
using System.Runtime.CompilerServices;
using Deck = JSONLoader3.Cores.JSONLoaderV2Support.Schemas.Deck;
using DeckData = JSONLoader3.Cores.JSONLoaderV2Support.Schemas.DeckData;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.JSONLoaderV2Support;
/// <summary>
/// Deck API class for JSON Loader V2, containing support
/// for JSONLoaderV2 file types like `.jldr2` as well as handling
/// for Pre-loading toggling of decks and auto-reloading.
/// 
/// Also doesn't bleed details to the end-user like most of the other
/// API libraries.
/// 
/// Includes the following methods:
/// - List[StarterDeckInfo] ParseDecks(string json) -- Should _NEVER_ be called inside of a plugin awake/start function.
/// - bool AddDecks(string json) -- Should _NEVER_ be called inside of a plugin awake/start function.
/// - bool ModifyDecks(string json) -- Should _NEVER_ be called inside of a plugin awake/start function.
/// - bool ValidateDecks(string json) -- Batch validation, runs all lints, uses OperationName=VALIDATE
/// - StarterDeckInfo FetchDeck(string name) -- Should _NEVER_ be called inside of a plugin awake/start function without ".DeckHasParsed".
/// - bool ContainsDeck(string name) -- Use to determine if a Deck is loaded or not.
/// - StarterDeckInfo ReloadDeck(string name, string json) -- New Version of "Reload", which properly takes in unparsed JSON.
/// </summary>
public class StarterDeckAPI
{
    /// <summary>
    /// Registers Deck for files ending in "_deck.jldr2" with both cache paths and, unlike the card
    /// registration, no removal or reload handler; this class offers no deck removal.
    /// </summary>
    internal static void InsertHandlers()
    {
        OperationHandleMaker.RegisterHandler<Deck>(
            LoaderName:                 "JSONLoaderV2",
            fileExtension:              "_deck.jldr2",
            DefineConfiguration.OLDJsonAPICachePath.Value,
            DefineConfiguration.NEWJsonAPICachePath.Value
        );
        // The reload handler goes on DeckData, which matches the type that ReloadDeck, FetchDeck
        // and ContainsDeck use to create their operations.
        OperationHandleMaker.RegisterEntryHandler<DeckData>(reloadHandler: HandleReloading);
    }
    static string GetDeckName(CallOperation operation)
    {
        var info = OperationHandleMaker.GetOperationInfo(operation);
        var args = info.OperationArguments;

        // The name must be a non-blank string in the first operation argument; otherwise an
        // ArgumentException naming the operator is thrown.
        if (args.Count == 0 || args[0] is not string possibleName || string.IsNullOrWhiteSpace(possibleName))
            throw new ArgumentException($"No Valid Name provided for the {operation.Operation} Operation.");

        return possibleName;
    }
    static IOperationResult HandleReloading(CallOperation operation)
    {
        var name = GetDeckName(operation);
        // The lookup uses DeckData, while the caching and linting below use Deck, so JSON passed
        // to ReloadDeck is checked against the Deck schema.
        var fetchedInfo = InfoFetch.FetchInfo<DeckData>(name) as StarterDeckInfo;
        // An unknown deck name gives failure with a null StarterDeckInfo before any JSON is
        // cached.
        if (fetchedInfo == null) return new OperationResult<StarterDeckInfo>(false, null);

        // Caches under the ".API" indicator with the same cache paths used at registration, and
        // returns the JSON text to lint.
        var json = OperationHandleMaker.CacheOperation<Deck>(
            operation, "JSONLoaderV2", ".API", DefineConfiguration.OLDJsonAPICachePath.Value, DefineConfiguration.NEWJsonAPICachePath.Value
        );

        var (lints, lintResult) = OperationHandleMaker.LintOperation<Deck>(json, "JSONLoaderV2");
        // A lint failure returns here, so DeckUtils never receives JSON that failed linting.
        if (lintResult == false) return new OperationResult<StarterDeckInfo>(false, null);

        var info = OperationHandleMaker.GetOperationInfo(operation);
        var fileLocation = info.ContainingAssembly;

        // The existing StarterDeckInfo is handed to ReloadImmediate together with the lint
        // results, the JSON and the calling assembly's directory; a null result counts as failure.
        var parsedInfo = DeckUtils.ReloadImmediate(lints, json, Path.GetDirectoryName(fileLocation.Location), fetchedInfo);
        return new OperationResult<StarterDeckInfo>(parsedInfo != null, parsedInfo);
    }

    /// <summary>
    /// The invocation to add one or more decks to the JSONLoader, needing the JSON string.
    /// Must be called before TitleScreen.
    /// </summary>
    /// <param name="json"></param>
    /// <returns><c>false</c> on linting error, or duplicate deck.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool AddDecks(string json)
    {
        // NoInlining keeps GetCallingAssembly pointed at the mod calling AddDecks; all public
        // methods here depend on this.
        var resultingCallOperation = CallOperationMaker.CreateOperation<Deck>(Operator.ADD, Assembly.GetCallingAssembly(), json);
        // Per the summary, the Result is false on a lint error or a duplicate deck.
        return OperationManager.ExecuteOperation<bool>(resultingCallOperation).Result;
    }
    /// <summary>
    /// The invocation to modify one or more decks according to the DeckManifest, needing the JSON string.
    /// Must be called before TitleScreen.
    /// </summary>
    /// <param name="json"></param>
    /// <returns><c>false</c> on linting error.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ModifyDecks(string json)
    {
        // Same path as AddDecks, differing only in the MODIFY operator.
        var resultingCallOperation = CallOperationMaker.CreateOperation<Deck>(Operator.MODIFY, Assembly.GetCallingAssembly(), json);
        return OperationManager.ExecuteOperation<bool>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Parses one or more Decks from a json-source (DeckManifest type).
    /// </summary>
    /// <param name="json"></param>
    /// <returns>A list of StarterDeckInfo or null on parsing/linting error.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<StarterDeckInfo> ParseDecks(string json)
    {
        // A list is requested because one Deck JSON can define several decks; per the summary it
        // is null on a parsing or linting error.
        var resultingCallOperation = CallOperationMaker.CreateOperation<Deck>(Operator.PARSE, Assembly.GetCallingAssembly(), json);
        return OperationManager.ExecuteOperation<List<StarterDeckInfo>>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Validates one or more Decks according to a DeckManifest from a json-source.
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ValidateDecks(string json)
    {
        // Runs the VALIDATE operator over the whole Deck JSON and returns its bool Result.
        var resultingCallOperation = CallOperationMaker.CreateOperation<Deck>(Operator.VALIDATE, Assembly.GetCallingAssembly(), json);
        return OperationManager.ExecuteOperation<bool>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Fetches a specific deck's info if it exists, but the singular 
    /// JSON entity. If ".ParseDeck" hasn't been ran, this is gonna be a null value.
    /// </summary>
    /// <param name="name"></param>
    /// <returns>A potentially completed StarterDeckInfo instance.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static StarterDeckInfo FetchDeck(string name)
    {
        // FETCH is built for DeckData, not Deck, and names a single deck through opArguments.
        var resultingCallOperation = CallOperationMaker.CreateOperation<DeckData>(operation: Operator.FETCH, sender: Assembly.GetCallingAssembly(), opArguments: new() { name });
        return OperationManager.ExecuteOperation<StarterDeckInfo>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Checks to see if a particular Schema is loaded.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ContainsDeck(string name)
    {
        // CONTAINS uses the same DeckData type and name argument as FetchDeck.
        var resultingCallOperation = CallOperationMaker.CreateOperation<DeckData>(operation: Operator.CONTAINS, sender: Assembly.GetCallingAssembly(), opArguments: new() { name });
        return OperationManager.ExecuteOperation<bool>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Reloads a specific deck.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="json"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static StarterDeckInfo ReloadDeck(string name, string json)
        => OperationManager.ExecuteOperation<StarterDeckInfo>(CallOperationMaker.CreateOperation<DeckData>(operation: Operator.RELOAD, sender: Assembly.GetCallingAssembly(), opArguments: new() { name }, jsonSource: json)).Result;
}
