/*
 * Public entry points for the operation queues. QueueOperation adds to the API-call list,
 * QueueReturningOperation adds to the returning list, and RemoveOperationFromQueue clears an
 * operation from both. ExecuteOperation skips the queues and runs an operation at once through the
 * executor. ExecuteOrQueueOperationAsReturningCall runs an action immediately when its condition
 * allows, and otherwise wraps it as a returning call to be retried during post-load.
 */
using System;

namespace JSONLoader3.Subperipheral.PostLoadUtils
{
    /// <summary>
    /// Manages standard operations for queueing and removing <see cref="CallOperation"></see>.
    /// </summary>
    public class OperationManager
    {
        /// <summary>
        /// Adds a <see cref="CallOperation"/> to the Call queue.
        /// </summary>
        public static void QueueOperation(CallOperation operation)
        {
            // Adding an operation that is already present, as judged by Contains, has no effect.
            OperationStorage.AddOperationAsAPICall(operation);
        }

        /// <summary>
        /// Adds a "Returning" <see cref="CallOperation"/> to the Call queue.
        /// Returning calls are intended for the same purpose as normal calls,
        /// but are not used up on Pre-Load, and remain after a reload.
        /// </summary>
        internal static void QueueReturningOperation(CallOperation operation)
        {
            OperationStorage.AddOperationAsReturningCall(operation);
        }

        /// <summary>
        /// Removes a <see cref="CallOperation"/> from the shared Call queues.
        /// </summary>
        public static void RemoveOperationFromQueue(CallOperation operation)
        {
            // Removing from a list that does not hold the operation does nothing, so this works
            // whichever queue the operation is in.
            OperationStorage.RemoveOperationAsAPICall(operation);
            OperationStorage.RemoveOperationAsReturningCall(operation);
        }

        /// <summary>
        /// Executes a CallOperation immediately, bypassing the queue system.
        /// This allows external code to run operations on demand without waiting for the Post Load stage.
        /// </summary>
        /// <param name="operation">The operation to execute.</param>
        public static IOperationResult ExecuteOperation(CallOperation operation)
        {
            // Throws InvalidOperationException when the condition is not met or when no handler
            // exists for the operation's type.
            return OperationExecutor.ExecuteOperation(operation);
        }

        /// <summary>
        /// Executes a CallOperation immediately and casts the result to the specified type.
        /// </summary>
        /// <typeparam name="T">The expected return type of the operation.</typeparam>
        /// <param name="operation">The operation to execute.</param>
        public static OperationResult<T> ExecuteOperation<T>(CallOperation operation)
        {
            var result = ExecuteOperation(operation);
            // The runtime result type must be exactly OperationResult<T>. The Action handler
            // returns OperationResult<bool>, so ExecuteOperation<bool> succeeds while
            // ExecuteOperation<object> throws.
            if (result is OperationResult<T> typedResult)
                return typedResult;

            throw new InvalidOperationException($"The operation did not return the expected Result Type of {typeof(T).FullName}.");
        }

        /// <summary>
        /// For Internal Use Only. 
        /// Runs an immediate action, if no Condition is set or if the Condition is met. If the Condition is not met, the action is queued as a Returning Call, which will be added back to the call list on reload.
        /// </summary>
        internal static void ExecuteOrQueueOperationAsReturningCall(Func<bool> condition, Action action, Operator operation = Operator.MODIFY, int priority = 0, Func<string> diagnostic = null)
        {
            // The condition is evaluated here once; if it passes, the action runs immediately and
            // nothing is queued.
            if (condition == null || condition())
            {
                action();
                return;
            }

            // The action is wrapped with typeof(Action) so the built-in action handler runs it.
            // The condition is kept so that each post-load pass checks it again.
            QueueReturningOperation(new CallOperation(operation, typeof(Action), [action], priority, condition, diagnostic));
        }
    }
}
