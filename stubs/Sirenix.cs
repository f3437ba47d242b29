// Stand-in for Sirenix.Utilities: the two emptiness checks the plugin calls.
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhitespace(this string text) => string.IsNullOrWhiteSpace(text);
    }

    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
    }
}
