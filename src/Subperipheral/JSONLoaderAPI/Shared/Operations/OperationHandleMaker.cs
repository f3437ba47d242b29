/*
 * Turns operation requests into per-type handlers. RegisterHandler and RegisterEntryHandler each
 * register one lambda with OperationExecutor under typeof(T), and that lambda picks a path by the
 * request's Operator. For file-backed types, ADD and MODIFY only cache the supplied text, VALIDATE
 * caches it and lints it against the schema, and PARSE caches, lints and then registers the
 * content. FETCH and CONTAINS look up registered entries by name. Every path unpacks the same
 * four-slot OperationInfo, and typed results are built by reflection from the TypeToInfo mapping.
 */
using JSONLoader3.Peripheral.JSON_SCHEMA;
using JSONLoader3.Peripheral.JSON_LINT;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Info;
using JSONLoader3.Subperipheral.PostLoadUtils;
using System;
using System.Collections.Generic;
using System.Reflection;
using JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Utils;
using System.IO;
using DiskCardGame;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Operations
{
    public class OperationHandleMaker
    {

        /// <summary>
        /// Registers the handler for a file-backed type. REMOVE and RELOAD go to the supplied
        /// delegates; when a delegate is null, the case breaks out and falls to HandleOperation,
        /// whose default case throws NotSupportedException for that operator.
        /// </summary>
        public static void RegisterHandler<T>(string LoaderName, string fileExtension, string oldCacheDirectory, string newCacheDirectory, Func<CallOperation, IOperationResult> removeHandler = null, Func<CallOperation, IOperationResult> reloadHandler = null)
        {
            OperationExecutor.RegisterOperationHandler(typeof(T), operation =>
            {
                switch (operation.Operation)
                {
                    case Operator.REMOVE:
                        if (removeHandler != null)
                        {
                            return removeHandler(operation);
                        }
                        break;
                    case Operator.RELOAD:
                        if (reloadHandler != null)
                        {
                            return reloadHandler(operation);
                        }
                        break;
                }
                return HandleOperation<T>(operation, LoaderName, fileExtension, oldCacheDirectory, newCacheDirectory);
            });
        }

        /// <summary>
        /// Registers the handler for an entry type that is only looked up, never cached or parsed.
        /// Only FETCH and CONTAINS are built in; any other operator, or REMOVE or RELOAD without a
        /// delegate, throws NotSupportedException.
        /// </summary>
        public static void RegisterEntryHandler<T>(Func<CallOperation, IOperationResult> removeHandler = null, Func<CallOperation, IOperationResult> reloadHandler = null)
        {
            OperationExecutor.RegisterOperationHandler(typeof(T), operation =>
            {
                switch (operation.Operation)
                {
                    case Operator.FETCH:
                        return HandleFetch<T>(operation);
                    case Operator.CONTAINS:
                        return HandleContains<T>(operation);
                    case Operator.REMOVE:
                        if (removeHandler != null)
                        {
                            return removeHandler(operation);
                        }
                        break;
                    case Operator.RELOAD:
                        if (reloadHandler != null)
                        {
                            return reloadHandler(operation);
                        }
                        break;
                }
                throw new NotSupportedException($"{operation.Operation} is not supported for {typeof(T).Name}.");
            });
        }


        private static IOperationResult HandleOperation<T>(CallOperation operation, string LoaderName, string fileExtension, string oldCacheDirectory, string newCacheDirectory)
        {
            switch (operation.Operation)
            {
                case Operator.ADD:
                    return HandleAdd<T>(operation, LoaderName, fileExtension, oldCacheDirectory, newCacheDirectory);
                    
                case Operator.VALIDATE:
                    // VALIDATE and PARSE pass ".API" as the extension, while ADD and MODIFY pass
                    // the loader's own fileExtension.
                    return HandleValidate<T>(operation, LoaderName, ".API", oldCacheDirectory, newCacheDirectory);
                    

                case Operator.FETCH:
                    return HandleFetch<T>(operation);
                    
                case Operator.CONTAINS:
                    return HandleContains<T>(operation);
                    
                case Operator.PARSE:
                    return HandleParse<T>(operation, LoaderName, ".API", oldCacheDirectory, newCacheDirectory);
                    

                case Operator.MODIFY:
                    return HandleModify<T>(operation, LoaderName, fileExtension, oldCacheDirectory, newCacheDirectory);
                    

                default:
                    throw new NotSupportedException($"{operation.Operation} is not supported for {typeof(T).Name}.");
            }
        }


        //Operations

        internal static (List<string> JSON, Assembly ContainingAssembly, bool Cache, List<object> OperationArguments) GetOperationInfo(CallOperation operation)
        {
            // OperationInfo must hold, in this order, the list of JSON texts, the calling
            // assembly, the cache flag and a list of extra arguments; a slot holding another type
            // makes its cast throw InvalidCastException. All four slots are unpacked even for
            // FETCH, which reads only Remains.
            return ((List<string>)operation.OperationInfo[0], (Assembly)operation.OperationInfo[1], (bool)operation.OperationInfo[2], (List<object>)operation.OperationInfo[3]);
        }

        internal static string CacheOperation<T>(CallOperation operation, string LoaderName, string fileExtension, string oldCacheDirectory, string newCacheDirectory)
        {
            var (JSON, ContainingAssembly, Cache, _) = GetOperationInfo(operation);
            // Empty input fails with ArgumentException before the cacher is called.
            if (JSON.Count == 0) throw new ArgumentException($"No JSON was provided for the {operation.Operation} Operation.");
            // The cache flag selects the directory: true uses oldCacheDirectory and false uses
            // newCacheDirectory. The string that Cacher.CacheJSON returns is what linting and
            // registration later receive as the file.
            string chosenCacheDirectory = Cache ? oldCacheDirectory : newCacheDirectory;
            return Cacher.CacheJSON<T>(JSON, ContainingAssembly, chosenCacheDirectory, LoaderName, fileExtension);
        }


        internal static (List<(int, string, string)> ValidatedJSON, bool isLintSuccess) LintOperation<T>(string file, string LoaderName)
        {
            // The schema for T is written on every call before it is loaded. The returned tuple
            // carries the validated entries that PARSE registers and the flag that VALIDATE and
            // PARSE test.
            WriteSchema.WriteJSONSchema<T>(LoaderName);
            List<string> loadedSchema = LoadSchema.FindAndLoadSchema<T>(LoaderName);
            return LintingTools.LintAgainstSchema<T>(file, loadedSchema, LoaderName);
        }

        private static Type GetOperationResultFromType<T>() => GetOperationResultFromType(typeof(T));

        /// <summary>
        /// Only meant for when the Result of an operation is a nullable value or a singular value.
        /// </summary>
        private static Type GetOperationResultFromType(Type type)
        {
            // Maps the schema type to its result type. For example, the V2 Card schema gives
            // CardInfo, so this returns OperationResult<CardInfo>. An unmapped type throws
            // NotSupportedException.
            Type resultType = TypeToInfo.GetInfoFromType(type);
            return typeof(OperationResult<>).MakeGenericType(resultType);
        }

        private static IOperationResult CreateOperationResult<T>(bool success, object result)
        {
            Type finalOperationResult = GetOperationResultFromType<T>();
            // Reflection is used because the result type is only known at run time; success and
            // result are passed to the constructor in that order.
            return (IOperationResult)Activator.CreateInstance(finalOperationResult, new object[] { success, result });
        }


        internal static object RegisterOperationInfo<T>(CallOperation operation, List<(int, string, string)> validatedJSON, string file)
        {
            var (_, ContainingAssembly, _, _) = GetOperationInfo(operation);
            // Despite the variable's name, this is the directory that holds the calling assembly:
            // a location of plugins/Foo/Foo.dll yields plugins/Foo, and that string is passed to
            // InfoRegister as the plugin name.
            string pluginName = Path.GetDirectoryName(ContainingAssembly.Location);
            return InfoRegister.RegisterInfo<T>(validatedJSON, file, pluginName);
        }

        private static OperationResult<bool> HandleAdd<T>(CallOperation operation, string LoaderName, string fileExtension, string oldCacheDirectory, string newCacheDirectory)
        {
            CacheOperation<T>(operation, LoaderName, fileExtension, oldCacheDirectory, newCacheDirectory);
            // ADD always reports true. The text is cached but neither linted nor registered, and
            // any failure surfaces as an exception from CacheOperation.
            return new OperationResult<bool>(true, true);
        }

        private static OperationResult<bool> HandleValidate<T>(CallOperation operation, string LoaderName, string fileExtension, string oldCacheDirectory, string newCacheDirectory)
        {
            string file = CacheOperation<T>(operation, LoaderName, fileExtension, oldCacheDirectory, newCacheDirectory);
            // Only the lint flag is used, as both the success and the value. The validated entries
            // are discarded, so nothing is registered.
            var (_, isLintSuccess) = LintOperation<T>(file, LoaderName);
            return new OperationResult<bool>(isLintSuccess, isLintSuccess);
        }

        private static IOperationResult HandleFetch<T>(CallOperation operation)
        {
            var (_, _, _, Remains) = GetOperationInfo(operation);
            // The name must be the first extra argument and must be a string; an empty Remains
            // list or a non-string first item throws ArgumentException.
            string name = Remains.Count == 0 || !(Remains[0] is string key) ? throw new ArgumentException($"No Valid Name was provide for the FETCH Operation.") : key;
            object fetchResult = InfoFetch.FetchInfo<T>(name);
            // Success means a matching entry was found; a miss yields success false with a null
            // result.
            return CreateOperationResult<T>(fetchResult != null, fetchResult);
        }

        private static OperationResult<bool> HandleContains<T>(CallOperation operation)
        {
            var fetchResult = HandleFetch<T>(operation);
            // CONTAINS always succeeds and carries whether FETCH found the name. Exceptions from
            // the lookup, such as a bad name argument or an unsupported type, propagate instead.
            return new OperationResult<bool>(true, fetchResult.Success);
            
        }

        

        private static IOperationResult HandleParse<T>(CallOperation operation, string LoaderName, string fileExtension, string oldCacheDirectory, string newCacheDirectory)
        {
            string file = CacheOperation<T>(operation, LoaderName, fileExtension, oldCacheDirectory, newCacheDirectory);
            var (ValidatedJSON, isLintSuccess) = LintOperation<T>(file, LoaderName);
            // A lint failure returns success false with a null result before registration, so
            // content that fails the schema is never registered.
            if (!isLintSuccess) return CreateOperationResult<T>(false, null);
            object parseResult = RegisterOperationInfo<T>(operation, ValidatedJSON, file);
            // Success follows whether registration returned an object; a null return is reported
            // as failure.
            return CreateOperationResult<T>(parseResult != null, parseResult);
        }

        private static OperationResult<bool> HandleModify<T>(CallOperation operation, string LoaderName, string fileExtension, string oldCacheDirectory, string newCacheDirectory)
        {
            // MODIFY is handled exactly like ADD: it caches the supplied text again and always
            // reports true.
            return HandleAdd<T>(operation, LoaderName, fileExtension, oldCacheDirectory, newCacheDirectory);
        }


    }
}
