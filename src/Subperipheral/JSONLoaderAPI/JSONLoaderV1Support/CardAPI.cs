/*
 * Exposes card operations to other mods as static calls that wrap a Card operation, tagged with
 * the calling assembly, and return OperationManager's Result. Add, modify, parse and validate pass
 * JSON text. Fetch, contains, remove and reload pass the card name as the only parameter, and
 * reload also passes new JSON. InsertHandlers registers the JSONLoaderV1 handler for ".jldr"
 * together with HandleRemoval and HandleReloading. Both handlers read the name through GetCardName
 * and look the card up with InfoFetch before acting.
 */
using JSONLoader3.Cores.JSONLoaderV1Support.Schemas;
using JSONLoader3.Cores.JSONLoaderV1Support.Utilities;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Info;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Operations;
using JSONLoader3.Subperipheral.JSONLoaderConfiguration;
using JSONLoader3.Subperipheral.PostLoadUtils;

using System.Runtime.CompilerServices;
using UnityEngine;
using DiskCardGame;
using InscryptionAPI.Card;
using Card = JSONLoader3.Cores.JSONLoaderV1Support.Schemas.Card;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.JSONLoaderV1Support
{
  public class CardAPI
  {
    internal static void InsertHandlers()
    {
      // Register Handlers to Handle Cards.
      OperationHandleMaker.RegisterHandler<Card>(
        "JSONLoaderV1", ".jldr", DefineConfiguration.OLDJsonAPICachePath.Value, DefineConfiguration.NEWJsonAPICachePath.Value,
        HandleRemoval, HandleReloading
      );
    }

    /// <summary>
    /// Takes the name from the first parameter. An empty list, a non-string first value or a blank
    /// name throws ArgumentException, which neither handler catches.
    /// </summary>
    private static string GetCardName(CallOperation operation)
    {
      (var _, var _, var _, var parameters) = OperationHandleMaker.GetOperationInfo(operation);

      if (parameters.Count == 0 || parameters[0] is not string name || string.IsNullOrWhiteSpace(name))
        throw new ArgumentException($"No Valid Name provided for the {operation.Operation} Operation.");
      return name;
    }

    /// <summary>
    /// Returns true only when the card was found, is not a base game card, and no card with that
    /// name remains in CardManager after removal. Only then are matching entries dropped from
    /// allJLDRCards, so a false result after Remove leaves that list unchanged.
    /// </summary>
    private static bool RemoveCardInternal(string name)
    {
      // Verify that it's not a game card and then check if it's actually a registered card.
      var card = InfoFetch.FetchInfo<Card>(name) as CardInfo;
      // A null fetch result, or any base game card with the same name, ends removal before
      // CardManager is touched.
      if (card == null || CardManager.BaseGameCards.Any(x => x.name == name)) return false;

      // Remove the Card from the Card Lists to ensure that it's removed should the game need to reload any card.
      CardManager.Remove(card);

      // If there is still a card with that name, then return false.
      if (CardManager.AllCardsCopy.Any(x => x.name == name)) return false;

      // Remove the Card Instances from the Loaded Cards
      CardUtils.allJLDRCards.RemoveAll(x => x.name == name);

      return true;
    }

    private static IOperationResult HandleRemoval(CallOperation operation)
    {
      var success = RemoveCardInternal(GetCardName(operation));
      // The removal outcome serves as both the success flag and the bool value of the result.
      return new OperationResult<bool>(success, success);
    }

    /// <summary>
    /// Reloading needs an existing card. An unknown name, or cached JSON that fails lint, yields an
    /// unsuccessful result without a value, and ReloadImmediate is not called.
    /// </summary>
    private static IOperationResult HandleReloading(CallOperation operation)
    {
      var name = GetCardName(operation);

      var foundCard = InfoFetch.FetchInfo<Card>(name) as CardInfo;
      if (foundCard == null)
        return new OperationResult<CardInfo>(false);
      
      // The value returned here is what both LintOperation and ReloadImmediate receive.
      var rawCache = OperationHandleMaker.CacheOperation<Card>(operation, "JSONLoaderV1", ".API",
        DefineConfiguration.OLDJsonAPICachePath.Value, DefineConfiguration.NEWJsonAPICachePath.Value);

      (var cardLint, var lintPassed) = OperationHandleMaker.LintOperation<Card>(rawCache, "JSONLoaderV1");

      if (!lintPassed) return new OperationResult<CardInfo>(false);

      (var _, var assembly, var _, var _) = OperationHandleMaker.GetOperationInfo(operation);
      // The calling mod's assembly directory is given as the base path, with the found CardInfo
      // passed alongside. A null return marks the result unsuccessful.
      var info = CardUtils.ReloadImmediate(cardLint, rawCache, Path.GetDirectoryName(assembly.Location), foundCard);

      return new OperationResult<CardInfo>(info != null, info);
    }

    /// <summary>
    /// NoInlining keeps each public method as its own frame, so Assembly.GetCallingAssembly names
    /// the calling mod instead of this assembly. The same applies to every method below.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool AddCard(string json) => OperationManager
      .ExecuteOperation<bool>(CallOperationMaker.CreateOperation<Card>(Operator.ADD, Assembly.GetCallingAssembly(), json)).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ModifyCard(string json) => OperationManager
      .ExecuteOperation<bool>(CallOperationMaker.CreateOperation<Card>(Operator.MODIFY, Assembly.GetCallingAssembly(), json)).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static CardInfo ParseCard(string json) => OperationManager
      .ExecuteOperation<CardInfo>(CallOperationMaker.CreateOperation<Card>(Operator.PARSE, Assembly.GetCallingAssembly(), json)).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ValidateCard(string json) => OperationManager
      .ExecuteOperation<bool>(CallOperationMaker.CreateOperation<Card>(Operator.VALIDATE, Assembly.GetCallingAssembly(), json)).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static CardInfo FetchCard(string name) => OperationManager
      .ExecuteOperation<CardInfo>(CallOperationMaker.CreateOperation<Card>(Operator.FETCH, Assembly.GetCallingAssembly(), null, false, 0, null, new List<object> { name })).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ContainsCard(string name) => OperationManager
      .ExecuteOperation<bool>(CallOperationMaker.CreateOperation<Card>(Operator.CONTAINS, Assembly.GetCallingAssembly(), null, false, 0, null, new List<object> { name })).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool RemoveCard(string name) => OperationManager
      .ExecuteOperation<bool>(CallOperationMaker.CreateOperation<Card>(Operator.REMOVE, Assembly.GetCallingAssembly(), null, false, 0, null, new List<object> { name })).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static CardInfo ReloadCard(string name, string json) => OperationManager
      .ExecuteOperation<CardInfo>(CallOperationMaker.CreateOperation<Card>(Operator.RELOAD, Assembly.GetCallingAssembly(), json, false, 0, null, new List<object> { name })).Result;
  }
}
