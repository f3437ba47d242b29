/*
 * Hands the found files to the loaders' queues and runs them: tribes first, so that cards can name
 * the new tribes, then V1 and V2 cards, then decks, which name cards.
 */
using JSONLoader3.Cores.JSONLoaderV2Support.Utilities;
using V1CardUtils = JSONLoader3.Cores.JSONLoaderV1Support.Utilities.CardUtils;

namespace JSONLoader3.Peripheral.FILE_Loader
{
    public class LoadFiles
    {
        /// <summary>
        /// Forgets what was found, together with the queues that the found files went into, so a
        /// file deleted since is not loaded again.
        /// </summary>
        public static void ClearDiscoveredFiles()
        {
            FindFiles.FoundFiles.Clear();
            TribeUtils.TribesToLoad.Clear();
            V1CardUtils.CardsToLoad.Clear();
            CardUtils.CardsToLoad.Clear();
            DeckUtils.DecksToLoad.Clear();
        }

        public static void LoadFoundFiles(bool force = false)
        {
            foreach (var (kind, modFolder, file) in FindFiles.FoundFiles)
            {
                var queue = kind switch
                {
                    DefinitionKind.Tribe => TribeUtils.TribesToLoad,
                    DefinitionKind.Deck => DeckUtils.DecksToLoad,
                    DefinitionKind.V1Card => V1CardUtils.CardsToLoad,
                    _ => CardUtils.CardsToLoad
                };
                if (!queue.Contains((modFolder, file))) queue.Add((modFolder, file));
            }

            TribeUtils.HandleTribes(force);
            V1CardUtils.HandleCards(force);
            CardUtils.HandleCards(force);
            DeckUtils.HandleDecks(force);
        }
    }
}
