/*
 * Holds the two static operation lists: API calls queued by OperationManager, and returning calls
 * that wait for their conditions. Operations move from the first list to the second during the
 * API-call pass, and each pass reads a list back sorted by priority. PostLoadHandler empties both
 * lists when post-load finishes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSONLoader3.Subperipheral.PostLoadUtils
{
    public class OperationStorage
    {
        private static List<CallOperation> allAPICalls = [];
        private static List<CallOperation> allReturningCalls = [];
        /// <summary>
        /// These wrap the live lists, so they reflect later additions and removals, and Contains
        /// checks see current membership.
        /// </summary>
        public static ReadOnlyCollection<CallOperation> allAPICallsPublic => allAPICalls.AsReadOnly();
        public static ReadOnlyCollection<CallOperation> allReturningCallsPublic => allReturningCalls.AsReadOnly();

        internal static void AddOperationAsAPICall(CallOperation operation)
        {
            // Duplicate adds are ignored, so an operation appears in each list at most once.
            if (!allAPICalls.Contains(operation))
                allAPICalls.Add(operation);
        }

        internal static void AddOperationAsReturningCall(CallOperation operation)
        {
            if (!allReturningCalls.Contains(operation))
                allReturningCalls.Add(operation);
        }

        internal static void RemoveOperationAsAPICall(CallOperation operation)
        {
            allAPICalls.Remove(operation);
        }

        internal static void RemoveOperationAsReturningCall(CallOperation operation)
        {
            allReturningCalls.Remove(operation);
        }

        /// <summary>
        /// Used when an API call's condition is unmet; it moves the call to the list that the retry
        /// passes read.
        /// </summary>
        internal static void MoveOperationFromAPICallToReturningCall(CallOperation operation)
        {
            RemoveOperationAsAPICall(operation);
            AddOperationAsReturningCall(operation);
        }

        internal static void MoveOperationFromReturningCallToAPICall(CallOperation operation)
        {
            RemoveOperationAsReturningCall(operation);
            AddOperationAsAPICall(operation);
        }

        internal static List<CallOperation> GetQueuedAPICallOperations()
        {
            // OrderBy is stable, so lower priorities come first and equal priorities keep
            // insertion order. The result is a new list, so callers may change storage while
            // iterating over it.
            return allAPICallsPublic.OrderBy(x => x.Priority).ToList();
        }

        internal static List<CallOperation> GetQueuedReturningCallOperations()
        {
            return allReturningCallsPublic.OrderBy(x => x.Priority).ToList();
        }

        internal static void ClearAPICallOperations()
        {
            allAPICalls.Clear();
        }

        internal static void ClearReturningCallOperations()
        {
            allReturningCalls.Clear();
        }

        internal static void ClearOperations()
        {
            ClearAPICallOperations();
            ClearReturningCallOperations();
        }
    }
}
