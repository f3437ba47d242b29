namespace JSONLoader3.Subperipheral.PostLoadUtils
{
    /// <summary>
    /// What a <see cref="CallOperation"/> asks its handler to do.
    /// </summary>
    public enum Operator
    {
        ADD,
        MODIFY,
        PARSE,
        VALIDATE,
        FETCH,
        CONTAINS,
        REMOVE,
        RELOAD
    }
}
