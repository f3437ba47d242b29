/*
 * Describes one deferred unit of work: an operator, an operation type that selects the handler,
 * the handler's arguments, a priority, and an optional condition and diagnostic text. The executor
 * runs it through the handler registered for its type once its condition holds. OperationResult<T>
 * carries the handler's outcome back in typed form while still exposing it through the untyped
 * interface.
 */
using System;
using System.Collections.Generic;

namespace JSONLoader3.Subperipheral.PostLoadUtils
{
    /// <summary>
    /// Stores information to tell the Loader to run some code on Post Load, if the Condition is met.
    /// </summary>
    /// <remarks>
    /// Only Post Load instances will be executed.
    /// </remarks>
    public class CallOperation
    {
        public Operator Operation { get; }
        /// <summary>
        /// Used as the exact key for the handler lookup in OperationExecutor; for example,
        /// typeof(Action) selects the built-in action handler.
        /// </summary>
        public Type OperationType { get; }
        public List<object> OperationInfo { get; }
        /// <summary>
        /// Lower values run first, because the storage sorts queued operations by this value in
        /// ascending order.
        /// </summary>
        public int Priority { get; }
        /// <summary>
        /// A null Condition counts as met, as CanExecute shows.
        /// </summary>
        public Func<bool> Condition { get; }
        public Func<string> Diagnostic { get; }

        /// <summary>
        /// Convenience method to check if the <see cref="CallOperation"/>'s Condition can be executed.
        /// </summary>
        public bool CanExecute => Condition?.Invoke() ?? true;

        /// <remarks>
        /// This constructor should not be used externally. Use <see cref="OperationManager.QueueOperation(CallOperation)"/> to actually queue an operation.
        /// </remarks>
        public CallOperation(Operator Operation, Type OperationType, List<object> OperationInfo, int Priority = 0, Func<bool> Condition = null, Func<string> Diagnostic = null)
        {
            this.Operation = Operation;
            this.OperationType = OperationType;
            // Copies the argument list so later changes to the caller's list do not alter the
            // stored arguments; the items themselves are still shared.
            this.OperationInfo = new(OperationInfo);
            this.Priority = Priority;
            this.Condition = Condition;
            this.Diagnostic = Diagnostic;
        }

        /// <summary>
        /// Returns a minimal diagnostic string with the basic information in this call operation.
        /// </summary>
        public string GetDiagnostic()
        {
            // Fallback text, for example "MODIFY Operation for Action with Priority 0."
            string basicDiagnostic = $"{Operation} Operation for {OperationType.Name} with Priority {Priority}.";

            try
            {
                string customDiagnostic = Diagnostic?.Invoke();
                // A custom diagnostic wins only when it returns non-empty text; null or "" falls
                // back to the basic line.
                return string.IsNullOrEmpty(customDiagnostic) ? basicDiagnostic : customDiagnostic;
            }
            catch (Exception ex)
            {
                // A throwing diagnostic delegate does not propagate; its message is appended to
                // the basic line instead.
                return $"{basicDiagnostic} Failed to retrieve diagnostic information: {ex.Message}";
            }
        }
    }

    /// <summary>
    /// A typed <see cref="IOperationResult"/> that returns a result of type <typeparamref name="T"/>
    /// as a result of performing an operation.
    /// </summary>
    /// <typeparam name="T"><inheritdoc path="/typeparam"/></typeparam>
    /// <param name="Success"><inheritdoc path="/param"/> true or false, as to whether the Operation was successfully performed.</param>
    /// <param name="Result"><inheritdoc path="/param"/> of performing the operation.</param>
    /// <seealso cref="OperationResult"/>
    public class OperationResult<T>(bool Success, T Result = default) : IOperationResult
    {
        /// <inheritdoc/>
        public bool Success { get; } = Success;
        /// <inheritdoc cref="Result"/>
        public T Result { get; } = Result;
        /// <inheritdoc/>
        object IOperationResult.Result => Result;
    }
}
