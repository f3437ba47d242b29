/*
 * Restarts whatever game mode the current save is in. ReloadGame reads the save's mode flags and
 * dispatches to one reload method. Kaycee's Mod runs get their own path through the configure
 * scene. Every other mode goes through ReloadFromMenu, which returns to the start screen and loads
 * the game again. Nothing happens when no save file is loaded.
 */
using DiskCardGame;
using UnityEngine;


namespace JSONLoader3.Subperipheral.ReloadUtils
{
    /// <summary>
    /// <see cref="GameReloading"/> is a general utility class that primarily deals with reloading the game.
    /// </summary>
    /// <remarks>
    /// This is a normal utility, as opposed to a subperipheral, because we do not define a config for reloading.
    /// </remarks>
    public class GameReloading
    {
        /// <summary>
        /// Determines the appropriate (if any) reload type for the current game state.
        /// </summary>
        public static void ReloadGame()
        {
            // With no save file there is no mode to restart, so the method returns without doing
            // anything.
            if (SaveManager.SaveFile == null) return;
            // The ascension check comes first, so a Kaycee's Mod run takes that path whatever part
            // flag is also set; if no flag matches, nothing is reloaded.
            if (SaveFile.IsAscension) ReloadKaycees();
            else if (SaveManager.SaveFile.IsPart1) ReloadPart1();
            else if (SaveManager.SaveFile.IsPart2) ReloadPart2();
            else if (SaveManager.SaveFile.IsPart3) ReloadPart3();
            else if (SaveManager.SaveFile.IsGrimora) ReloadGrimora();
            else if (SaveManager.SaveFile.IsMagnificus) ReloadMagnificus();
        }

        /// <summary>
        /// Shared reload path for every non-ascension mode: it turns frame loop iteration back on,
        /// goes back to the start screen, then loads the save again from the menu.
        /// </summary>
        public static void ReloadFromMenu()
        {
            FrameLoopManager.Instance.SetIterationDisabled(false);
            MenuController.ReturnToStartScreen();
            MenuController.LoadGameFromMenu(false);
        }

        /// <summary>
        /// Reload Act 1.
        /// </summary>
        public static void ReloadPart1()
        {
            ReloadFromMenu();
        }

        /// <summary>
        /// Reload Act 2.
        /// </summary>
        public static void ReloadPart2()
        {
            ReloadFromMenu();
        }

        /// <summary>
        /// Reload Act 3.
        /// </summary>
        public static void ReloadPart3()
        {
            ReloadFromMenu();
        }

        /// <summary>
        /// Reload Grimora.
        /// </summary>
        public static void ReloadGrimora()
        {
            ReloadFromMenu();
        }

        /// <summary>
        /// Reload Magnificus
        /// </summary>
        public static void ReloadMagnificus()
        {
            ReloadFromMenu();
        }

        /// <summary>
        /// Handles Kaycee's Mod reloads.
        /// </summary>
        public static void ReloadKaycees()
        {
            FrameLoopManager.Instance.SetIterationDisabled(false);
            // Loads the ascension configure scene first, then turns saving back on before loading
            // the game from the menu.
            SceneLoader.Load("Ascension_Configure");
            FrameLoopManager.Instance.SetIterationDisabled(false);
            SaveManager.savingDisabled = false;
            MenuController.LoadGameFromMenu(false);
        }
    }
}
