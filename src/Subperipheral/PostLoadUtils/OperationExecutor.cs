/*
 * Runs operations by looking up a handler keyed on each operation's exact OperationType. The
 * API-call pass moves every operation whose condition is not yet met to the returning list and
 * runs the rest. The returning-call pass runs only the operations that are now ready and reports
 * how many it ran, so PostLoadHandler can repeat it. Both passes iterate over sorted copies of the
 * storage lists and remove an operation before running it. If processing an operation throws, that
 * operation is dropped from both queues.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSONLoader3.Subperipheral.PostLoadUtils
{
    /// <summary>
    /// Handles the actual execution of queued <see cref="CallOperation"/>s using registered handlers.
    /// </summary>
    public class OperationExecutor
    {
        /// <summary>
        /// Keyed by exact Type, so a handler registered for a base type is not used for a derived
        /// OperationType.
        /// </summary>
        private static readonly Dictionary<Type, Func<CallOperation, IOperationResult>> allOperationHandlers = [];

        /// <summary>
        /// A read-only view over the live dictionary, so it shows handlers that are registered or
        /// removed later.
        /// </summary>
        public static readonly IReadOnlyDictionary<Type, Func<CallOperation, IOperationResult>> allOperationHandlersPublic = new ReadOnlyDictionary<Type, Func<CallOperation, IOperationResult>>(allOperationHandlers);

        /// <summary>
        /// Registers the typeof(Action) handler before any member is used; the queued actions built
        /// by OperationManager depend on it.
        /// </summary>
        static OperationExecutor()
        {
            // Register default handlers
            RegisterOperationHandler(typeof(Action), HandleActionOperation);
        }

        internal static void RegisterOperationHandler(Type operationType, Func<CallOperation, IOperationResult> operationHandler)
        {
            // The first handler registered for a type stays, and later registrations for the same
            // type are ignored.
            if (!allOperationHandlers.ContainsKey(operationType))
                allOperationHandlers.Add(operationType, operationHandler);
        }

        internal static void DeregisterOperationHandler(Type operationType)
        {
            allOperationHandlers.Remove(operationType);
        }

        internal static IOperationResult ExecuteOperation(CallOperation operation)
        {
            // Unlike the queue passes, a direct call does not defer an unmet operation; it throws
            // instead.
            if (!operation.CanExecute)
                throw new InvalidOperationException("The Operation's Condition has not been met.");

            return InvokeOperationHandler(operation);
        }

        private static IOperationResult InvokeOperationHandler(CallOperation operation)
        {
            if (!allOperationHandlers.TryGetValue(operation.OperationType, out var handler))
                throw new InvalidOperationException($"No Operation Handler exists for {operation.OperationType.FullName}.");

            return handler(operation);
        }

        internal static void ProcessAPICallOperations()
        {
            foreach (CallOperation operation in OperationStorage.GetQueuedAPICallOperations())
            {
                try
                {
                    // The list being iterated is a copy, so an operation removed earlier in this
                    // pass, for example by another operation's action, is still enumerated and
                    // must be skipped here.
                    if (!OperationStorage.allAPICallsPublic.Contains(operation))
                    {
                        // This operation is no longer in the API Calls list, so we don't need to process it.
                        continue;
                    }
                    if (!operation.CanExecute)
                    {
                        // Not ready yet, so it moves to the returning list, where the returning
                        // passes retry it later.
                        OperationStorage.MoveOperationFromAPICallToReturningCall(operation);
                        continue;
                    }

                    // The operation is removed before its handler runs, so a failing handler does
                    // not leave it queued.
                    OperationStorage.RemoveOperationAsAPICall(operation);
                    IOperationResult result = InvokeOperationHandler(operation);

                    if (!result.Success)
                        JSONLoader3.FormatLogger("ERROR", "OperationExecutor", $"Failed to execute {operation.Operation} for {operation.OperationType.Name}.");
                }
                catch (Exception ex)
                {
                    // Clears the operation from both lists, whichever step threw.
                    OperationManager.RemoveOperationFromQueue(operation);
                    JSONLoader3.FormatLogger("ERROR", "OperationExecutor", $"Failed to process API Call: {operation.GetDiagnostic()}\n{ex}");
                }
            }
        }

        internal static int ProcessReturningCallOperations()
        {
            var executedCount = 0;
            foreach (CallOperation operation in OperationStorage.GetQueuedReturningCallOperations())
            {
                try
                {
                    if (!OperationStorage.allReturningCallsPublic.Contains(operation))
                    {
                        // This operation is no longer in the Returning Call List, so we can ignore it.
                        continue;
                    }
                    // An unmet condition leaves the operation in the returning list for the next
                    // pass.
                    if (!operation.CanExecute)
                    {
                        continue;
                    }

                    OperationStorage.RemoveOperationAsReturningCall(operation);
                    // Counts the operations run in this pass, and a count of zero stops PostLoad's
                    // loop. Example: A (priority 0) waits on B (priority 5). Pass 1 skips A and
                    // runs B, returning 1; pass 2 runs A, returning 1; pass 3 returns 0.
                    ++executedCount;

                    IOperationResult result = InvokeOperationHandler(operation);

                    if (!result.Success)
                        JSONLoader3.FormatLogger("ERROR", "OperationExecutor", $"Failed to execute returning {operation.Operation} for {operation.OperationType.Name}.");
                }
                catch (Exception ex)
                {
                    OperationManager.RemoveOperationFromQueue(operation);
                    JSONLoader3.FormatLogger("ERROR", "OperationExecutor", $"Failed to process Returning Call: {operation.GetDiagnostic()}\n{ex}");
                }
            }
            return executedCount;
        }

        private static IOperationResult HandleActionOperation(CallOperation operation)
        {
            // Expects the first argument to be the Action itself, as OperationManager stores it.
            // The handler reports success with a true result whenever the action returns without
            // throwing.
            var action = (Action)operation.OperationInfo[0];
            action();
            return new OperationResult<bool>(true, true);
        }
    }
}
