namespace JSONLoader3.Subperipheral.PostLoadUtils
{
    /// <summary>
    /// The untyped outcome of an operation handler.
    /// </summary>
    public interface IOperationResult
    {
        /// <summary>
        /// Whether the Operation was successfully performed.
        /// </summary>
        bool Success { get; }

        /// <summary>
        /// The Result of performing the operation.
        /// </summary>
        object Result { get; }
    }
}
