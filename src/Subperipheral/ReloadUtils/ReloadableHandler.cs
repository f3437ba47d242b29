/*
 * Ties the content reload together. ReloadAll rediscovers the data files and force-loads them.
 * ReloadableRunner then runs the post-load operations, resyncs cards and starter decks, and
 * restarts the game only when every operation resolved.
 */
using BepInEx.Configuration;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Ascension;
using JSONLoader3.Peripheral.FILE_Loader;
using JSONLoader3.Subperipheral.PostLoadUtils;

namespace JSONLoader3.Subperipheral.ReloadUtils
{
    /// <summary>
    /// <see cref="ReloadableHandler"/> deals with small "trigger" tasks that cause the Reloading of the Loader Content.
    /// </summary>
    public class ReloadableHandler
    {
        public static bool ReloadableRunner(bool reloadGame = true)
        {
            // The card list is synced before post-load so queued operations act on the freshly
            // loaded cards, and again after so any changes they make are picked up.
            CardManager.SyncCardList();
            bool postLoadResult = PostLoadHandler.PostLoad();
            CardManager.SyncCardList();
            StarterDeckManager.SyncDeckList();
            // Cards and decks are already synced by this point, so a failed post-load only skips
            // the game restart and reports false.
            if (!postLoadResult)
            {
                JSONLoader3.FormatLogger("Warning", "ReloadableHandler",
                    "Reloading could not be completed because there were unresolved Operations.");
                return false;
            }

            if (reloadGame) GameReloading.ReloadGame();
            return true;
        }

        public static bool ReloadAll(bool reloadGame = true)
        {
            JSONLoader3.FormatLogger("Info", "ReloadableHandler", "Beginning a complete reload of all Loaded Contents.");
            LoadFiles.ClearDiscoveredFiles();
            FindFiles.FindFilesToLoad();
            LoadFiles.LoadFoundFiles(force: true);
            return ReloadableRunner(reloadGame);
        }
    }
}
