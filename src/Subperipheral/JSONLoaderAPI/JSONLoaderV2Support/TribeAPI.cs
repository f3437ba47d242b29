/*
 * Exposes tribe operations to other mods as static calls, each building an operation tagged with
 * the calling assembly and returning OperationManager's Result. Add, modify, parse and validate
 * build Tribe operations from JSON text. Fetch, contains and reload build TribeData operations
 * that carry the name as their only parameter. InsertHandlers must run first to register the
 * JSONLoaderV2 handler and to hook HandleReloading in as the reload step.
 */
using JSONLoader3.Cores.JSONLoaderV2Support.Schemas;
using JSONLoader3.Cores.JSONLoaderV2Support.Utilities;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Info;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Operations;
using JSONLoader3.Subperipheral.JSONLoaderConfiguration;
using JSONLoader3.Subperipheral.PostLoadUtils;

using System.Runtime.CompilerServices;
using InscryptionAPI.Card;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.JSONLoaderV2Support
{
  public class TribeAPI
  {
    /// <summary>
    /// Registers the tribe file handler under the "_tribe.jldr2" extension with both configured
    /// cache paths, then hooks HandleReloading in as the reload step for TribeData entries.
    /// </summary>
    internal static void InsertHandlers()
    {
      // Register Handlers to Handle tribes.
      OperationHandleMaker.RegisterHandler<Tribe>("JSONLoaderV2", "_tribe.jldr2", DefineConfiguration.OLDJsonAPICachePath.Value,
        DefineConfiguration.NEWJsonAPICachePath.Value);

      // Register Handlers to Create, Retrieve & Handle posting processing of TribeInfo.
      OperationHandleMaker.RegisterEntryHandler<TribeData>(reloadHandler: HandleReloading);
    }

    /// <summary>
    /// Reads the name from the first operation parameter. An empty list, a non-string value or a
    /// blank string such as " " throws ArgumentException, which HandleReloading does not catch.
    /// </summary>
    private static string GetTribeName(CallOperation operation)
    {
      (var _, var _, var _, var parameters) = OperationHandleMaker.GetOperationInfo(operation);

      if (parameters.Count == 0 || parameters[0] is not string name || string.IsNullOrWhiteSpace(name))
        throw new ArgumentException($"No Valid Name provided for the {operation.Operation} Operation.");
      return name;
    }

    /// <summary>
    /// Reloading only goes ahead for a tribe that the fetch already finds. An unknown name, or
    /// cached JSON that fails lint, returns an unsuccessful result with no value, and
    /// ReloadImmediate is never reached.
    /// </summary>
    private static IOperationResult HandleReloading(CallOperation operation)
    {
      var name = GetTribeName(operation);

      if (InfoFetch.FetchInfo<TribeData>(name) is not InscryptionAPI.Card.TribeManager.TribeInfo foundTribe)
        return new OperationResult<InscryptionAPI.Card.TribeManager.TribeInfo>(false);
      
      // The value returned here is what both LintOperation and ReloadImmediate receive.
      var rawCache = OperationHandleMaker.CacheOperation<Tribe>(operation, "JSONLoaderV2", ".API",
        DefineConfiguration.OLDJsonAPICachePath.Value, DefineConfiguration.NEWJsonAPICachePath.Value);

      (var tribeLint, var lintPassed) = OperationHandleMaker.LintOperation<Tribe>(rawCache, "JSONLoaderV2");

      if (!lintPassed) return new OperationResult<InscryptionAPI.Card.TribeManager.TribeInfo>(false);

      (var _, var assembly, var _, var _) = OperationHandleMaker.GetOperationInfo(operation);
      
      // The calling mod's assembly directory is passed as the base directory, with the found
      // TribeInfo alongside. Success then depends only on ReloadImmediate returning a non-null
      // TribeInfo.
      var info = TribeUtils.ReloadImmediate(tribeLint, rawCache, Path.GetDirectoryName(assembly.Location), foundTribe);

      return new OperationResult<InscryptionAPI.Card.TribeManager.TribeInfo>(info is not null, info);
    }

    /// <summary>
    /// NoInlining keeps each public method as its own stack frame, so Assembly.GetCallingAssembly
    /// reports the calling mod rather than this assembly. The same holds for every method below.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool AddTribes(string json) => OperationManager
      .ExecuteOperation<bool>(CallOperationMaker.CreateOperation<Tribe>(Operator.ADD, Assembly.GetCallingAssembly(), json)).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ModifyTribes(string json) => OperationManager
      .ExecuteOperation<bool>(CallOperationMaker.CreateOperation<Tribe>(Operator.MODIFY, Assembly.GetCallingAssembly(), json)).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<TribeManager.TribeInfo> ParseTribes(string json) => OperationManager
      .ExecuteOperation<List<TribeManager.TribeInfo>>(CallOperationMaker.CreateOperation<Tribe>(Operator.PARSE, Assembly.GetCallingAssembly(), json)).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ValidateTribes(string json) => OperationManager
      .ExecuteOperation<bool>(CallOperationMaker.CreateOperation<Tribe>(Operator.VALIDATE, Assembly.GetCallingAssembly(), json)).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static TribeManager.TribeInfo FetchTribe(string name) => OperationManager
      .ExecuteOperation<TribeManager.TribeInfo>(CallOperationMaker.CreateOperation<TribeData>(Operator.FETCH, Assembly.GetCallingAssembly(), null, false, 0, null, new List<object> { name })).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ContainsTribe(string name) => OperationManager
      .ExecuteOperation<bool>(CallOperationMaker.CreateOperation<TribeData>(Operator.CONTAINS, Assembly.GetCallingAssembly(), null, false, 0, null, new List<object> { name })).Result;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static TribeManager.TribeInfo ReloadTribe(string name, string json) => OperationManager
      .ExecuteOperation<TribeManager.TribeInfo>(CallOperationMaker.CreateOperation<TribeData>(Operator.RELOAD, Assembly.GetCallingAssembly(), json, false, 0, null, new List<object> { name })).Result;
  }
}
