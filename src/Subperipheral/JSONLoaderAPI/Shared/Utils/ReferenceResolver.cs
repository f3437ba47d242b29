/*
 * Runs a callback with a card or tribe that a definition refers to by name. When the target exists
 * the callback runs at once; otherwise it waits as a returning operation, with the given priority
 * and description, until a post-load pass finds the target.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using JSONLoader3.Subperipheral.PostLoadUtils;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Utils
{
    public class ReferenceResolver
    {
        public static void ResolveTribeReference(string tribeName, Action<TribeManager.TribeInfo> onResolved, int priority = -1, string description = null)
            => Resolve(() => TribeManager.NewTribes.FirstOrDefault(x => x.name == tribeName), onResolved, priority, description);

        public static void ResolveCardReference(string cardName, Action<CardInfo> onResolved, int priority = -1, string description = null)
            => Resolve(() => FindCard(cardName), onResolved, priority, description);

        /// <summary>
        /// A card loaded so far, this plugin's or the base game's, by its name.
        /// </summary>
        internal static CardInfo FindCard(string cardName) => CardManager.AllCardsCopy.FirstOrDefault(x => x.name == cardName);

        private static void Resolve<T>(Func<T> find, Action<T> onResolved, int priority, string description) where T : class
            => OperationManager.ExecuteOrQueueOperationAsReturningCall(
                () => find() != null, () => onResolved(find()), Operator.MODIFY, priority, description == null ? null : () => description);
    }

    public class ReloadableFieldResolver
    {
        /// <summary>
        /// The distinct property names found at the given level, in their order.
        /// </summary>
        public static List<string> GetReloadFields(List<(int, string, string)> tuples, int level = 1)
            => tuples.Where(x => x.Item1 == level).Select(x => x.Item2).Distinct().ToList();
    }
}
