/*
 * Builds the CallOperation that the APIs run. Its OperationInfo holds, in the order that
 * OperationHandleMaker.GetOperationInfo unpacks them, the JSON texts, the sending assembly, the
 * cache flag and the extra arguments.
 */
using JSONLoader3.Subperipheral.PostLoadUtils;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Operations
{
    public class CallOperationMaker
    {
        public static CallOperation CreateOperation<T>(Operator operation, Assembly sender, string jsonSource = null, bool cache = false, int priority = 0, Func<bool> condition = null, List<object> opArguments = null)
        {
            List<string> json = jsonSource == null ? new() : new() { jsonSource };
            return new CallOperation(operation, typeof(T), new List<object> { json, sender, cache, opArguments ?? new List<object>() }, priority, condition);
        }
    }
}
