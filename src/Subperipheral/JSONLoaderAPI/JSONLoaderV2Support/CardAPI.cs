/*
 * Exposes card operations to other mods. Each public method packs its JSON or card name, the
 * operator and the calling assembly into a CallOperation, runs it through OperationManager and
 * returns the typed Result. InsertHandlers attaches this class's removal and reload handlers to
 * the Card schema for the "JSONLoaderV2" API. Name-based operations carry the name as the first
 * operation argument, which GetCardName reads back. Reloading caches and lints the new JSON before
 * rebuilding the already loaded CardInfo, and removal takes a card out of CardManager and then out
 * of CardUtils.allJLDR2Cards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DiskCardGame;
using InscryptionAPI.Card;
using JSONLoader3.Cores.JSONLoaderV2Support.Utilities;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Info;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Operations;
using JSONLoader3.Subperipheral.JSONLoaderConfiguration;
using JSONLoader3.Subperipheral.PostLoadUtils;
using Card = JSONLoader3.Cores.JSONLoaderV2Support.Schemas.Card;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.JSONLoaderV2Support;
/// <summary>
/// Card API class for JSON Loader V2, containing support
/// for JSONLoaderV2 file types like `.jldr2` as well as handling
/// for Pre-loading toggling of cards and auto-reloading.
/// 
/// Also doesn't bleed details to the end-user like most of the other
/// API libraries.
/// 
/// Includes the following methods:
/// - public bool AddCard(string json) -- Should _never_ be called inside of a plugin awake/start function.
/// - public bool ModifyCard(string json) -- Should _never_ be called inside of a plugin awake/start function.
/// - public CardInfo ParseCard(string json) -- Should _never_ be called inside of a plugin awake/start function.
/// - CardInfo FetchCard(string name) -- Should _never_ be called inside of a plugin awake/start function without ".CardHasParsed()"
/// - CardInfo ReloadCard(string name, string json) -- New Version of "Reload", which properly takes in unparsed JSON.
/// - bool ContainsCard(string name) -- Use to determine if a name is loaded or not.
/// - bool RemoveCard(string name) -- Removes (if loaded) a card by name.
/// - bool ValidateCard(string json) -- Batch validation, runs all lints, uses OperationName=VALIDATE
/// 
/// </summary>
public class CardAPI
{
    /// <summary>
    /// Registers Card as the schema for JSONLoaderV2 files ending in ".jldr2", along with both
    /// configured cache paths; until this runs, HandleRemoval and HandleReloading are not attached
    /// to any operation.
    /// </summary>
    internal static void InsertHandlers()
    {
        OperationHandleMaker.RegisterHandler<Card>(
            LoaderName:                 "JSONLoaderV2",
            fileExtension:              ".jldr2",
            DefineConfiguration.OLDJsonAPICachePath.Value,
            DefineConfiguration.NEWJsonAPICachePath.Value,
            removeHandler:             HandleRemoval,
            reloadHandler:             HandleReloading
        );
    }
    /// <summary>
    /// Reads the name from the first operation argument, where FetchCard, ContainsCard, RemoveCard
    /// and ReloadCard put it.
    /// </summary>
    static string GetCardName(CallOperation operation)
    {
        var info = OperationHandleMaker.GetOperationInfo(operation);
        var args = info.OperationArguments;

        // An empty argument list, a non-string first argument, or a null, empty or whitespace-only
        // string all throw ArgumentException naming the operator, so handlers that call this never
        // receive a blank name.
        if (args.Count == 0 || args[0] is not string possibleName || string.IsNullOrWhiteSpace(possibleName))
            throw new ArgumentException($"No Valid Name provided for the {operation.Operation} Operation.");

        return possibleName;
    }
    /// <summary>
    /// Returns true only when the card is known to JSONLoader, is not a base-game card, and no
    /// longer appears in CardManager after removal.
    /// </summary>
    static bool RemoveCardInternal(string name)
    {
        var fetchedInfo = InfoFetch.FetchInfo<Card>(name) as CardInfo;
        if (fetchedInfo == null) return false;

        // Base-game names are refused before Remove is called, so a loaded card that shares a
        // vanilla card's name is never removed through this path.
        var cardExists = CardManager.BaseGameCards.Any(x => x.name == name);
        if (cardExists) return false; // If you created a card, this shouldn't be a problem.

        InscryptionAPI.Card.CardManager.Remove(fetchedInfo);
        // Removal is checked against a fresh copy of all cards; if any card still carries the
        // name, such as a second card with the same name, the JSONLoader list is left as it is and
        // false is returned.
        bool existsInInscryption = CardManager.AllCardsCopy.Any(x => x.name == name);
        if (existsInInscryption) return false;

        // Runs only after removal from CardManager is confirmed, and drops every JLDR2 entry with
        // that exact, case-sensitive name.
        CardUtils.allJLDR2Cards.RemoveAll(x => x.name == name);
        return true;
    }
    /// <summary>
    /// The bool serves as both the success flag and the value returned to RemoveCard; a missing
    /// name throws from GetCardName instead of giving false.
    /// </summary>
    static IOperationResult HandleRemoval(CallOperation operation)
    {
        var result = RemoveCardInternal(GetCardName(operation));
        return new OperationResult<bool>(result, result);
    }
    /// <summary>
    /// Reloads a card directly, doesn't defer whatsoever.
    /// </summary>
    /// <param name="operation"></param>
    /// <returns></returns>
    static IOperationResult HandleReloading(CallOperation operation)
    {
        var name = GetCardName(operation);
        // A card that was never loaded cannot be reloaded: the result is failure with a null
        // CardInfo, returned before any JSON is cached or linted.
        var fetchedInfo = InfoFetch.FetchInfo<Card>(name) as CardInfo;
        if (fetchedInfo == null) return new OperationResult<CardInfo>(false, null);

        // Caches the operation's JSON under the ".API" indicator with the configured cache paths,
        // and hands back the JSON text that is linted and parsed below.
        var json = OperationHandleMaker.CacheOperation<Card>(
            operation, "JSONLoaderV2", ".API", DefineConfiguration.OLDJsonAPICachePath.Value, DefineConfiguration.NEWJsonAPICachePath.Value
        );

        // A lint failure returns here, so ReloadImmediate never receives JSON that failed linting.
        var (lints, lintResult) = OperationHandleMaker.LintOperation<Card>(json, "JSONLoaderV2");
        if (lintResult == false) return new OperationResult<CardInfo>(false, null);

        var info = OperationHandleMaker.GetOperationInfo(operation);
        var fileLocation = info.ContainingAssembly;

        // The lint results, the JSON, the directory of the calling mod's assembly and the existing
        // CardInfo go to ReloadImmediate; success is judged only by a non-null result.
        var parsedInfo = CardUtils.ReloadImmediate(lints, json, Path.GetDirectoryName(fileLocation.Location), fetchedInfo);
        return new OperationResult<CardInfo>(parsedInfo != null, parsedInfo);
    }

    /// <summary>
    /// The invocation to add a card to the JSONLoader, needing the JSON string.
    /// Must be called before TitleScreen.
    /// </summary>
    /// <param name="json"></param>
    /// <returns><c>false</c> on linting error, or duplicate card.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool AddCard(string json)
    {
        // NoInlining keeps this method in its own stack frame, so Assembly.GetCallingAssembly
        // reports the mod that called AddCard and not a caller further up; every public method
        // here relies on the same attribute.
        var resultingCallOperation = CallOperationMaker.CreateOperation<Card>(Operator.ADD, Assembly.GetCallingAssembly(), json);
        // The Result of the executed operation is returned directly; per the summary it is false
        // on a lint error or a duplicate card.
        return OperationManager.ExecuteOperation<bool>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Modifies a Card-type, should be run before "TitleScreen".
    /// </summary>
    /// <param name="json"></param>
    /// <returns><c>false</c> on linting error.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ModifyCard(string json)
    {
        // Follows the same path as AddCard and differs only in the MODIFY operator.
        var resultingCallOperation = CallOperationMaker.CreateOperation<Card>(Operator.MODIFY, Assembly.GetCallingAssembly(), json);
        return OperationManager.ExecuteOperation<bool>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Parses a single Card-Type from a json-source.
    /// </summary>
    /// <param name="json"></param>
    /// <returns>A singular CardInfo or null on parsing/linting error.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static CardInfo ParseCard(string json)
    {
        // The type argument asks for a CardInfo, which per the summary is null when parsing or
        // linting fails.
        var resultingCallOperation = CallOperationMaker.CreateOperation<Card>(Operator.PARSE, Assembly.GetCallingAssembly(), json);
        return OperationManager.ExecuteOperation<CardInfo>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Runs the VALIDATE operator over the JSON and returns its bool Result.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ValidateCard(string json)
    {
        var resultingCallOperation = CallOperationMaker.CreateOperation<Card>(Operator.VALIDATE, Assembly.GetCallingAssembly(), json);
        return OperationManager.ExecuteOperation<bool>(resultingCallOperation).Result;
    } 
    /// <summary>
    /// Fetches a specific JSON entity. If ".ParseCard" hasn't been ran, this is gonna be a null value.
    /// </summary>
    /// <param name="name"></param>
    /// <returns>A potentially completed CardInfo instance.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static CardInfo FetchCard(string name)
    {
        // Name-based operators pass the name in opArguments in place of a JSON source, which is
        // where GetCardName finds it.
        var resultingCallOperation = CallOperationMaker.CreateOperation<Card>(operation: Operator.FETCH, sender: Assembly.GetCallingAssembly(), opArguments: new() { name });
        return OperationManager.ExecuteOperation<CardInfo>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Checks to see if a particular Schema is loaded.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ContainsCard(string name)
    {
        // CONTAINS carries the name the same way as FETCH and returns a bool Result.
        var resultingCallOperation = CallOperationMaker.CreateOperation<Card>(operation: Operator.CONTAINS, sender: Assembly.GetCallingAssembly(), opArguments: new() { name });
        return OperationManager.ExecuteOperation<bool>(resultingCallOperation).Result;
    }
    /// <summary>
    /// Removes a card from `CardManager` by finding the card's name (CardInfo.name), also it's case sensitive. 
    /// </summary>
    /// <param name="name"></param>
    /// <returns>`false` if card didn't exist or there was an error.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool RemoveCard(string name)
        => OperationManager.ExecuteOperation<bool>(CallOperationMaker.CreateOperation<Card>(operation: Operator.REMOVE, sender: Assembly.GetCallingAssembly(), opArguments: new() { name })).Result;
    /// <summary>
    /// Reloads a specific card.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="json"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static CardInfo ReloadCard(string name, string json)
        => (OperationManager.ExecuteOperation<CardInfo>(CallOperationMaker.CreateOperation<Card>(operation: Operator.RELOAD, sender: Assembly.GetCallingAssembly(), opArguments: new() { name }, jsonSource: json))).Result;
}
