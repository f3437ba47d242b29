// Stand-in for the card game's own types (DiskCardGame): the card and starter deck data, the save
// state and the menu calls that a reload makes, and the enums that definition files name.
// Each enum holds only a few members, enough to exercise the plugin.
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class CardInfo : Object
    {
        public string modPrefix;
        public string displayedName;
        public string description;
        public List<CardMetaCategory> metaCategories = new();
        public CardComplexity cardComplexity;
        public CardTemple temple;
        public int baseAttack;
        public int baseHealth;
        public bool hideAttackAndHealth;
        public int cost;
        public int bonesCost;
        public int energyCost;
        public List<GemType> gemsCost = new();
        public SpecialStatIcon specialStatIcon;
        public List<Tribe> tribes = new();
        public List<Trait> traits = new();
        public List<Ability> abilities = new();
        public List<SpecialTriggeredAbility> specialAbilities = new();
        public EvolveParams evolveParams;
        public string defaultEvolutionName;
        public TailParams tailParams;
        public IceCubeParams iceCubeParams;
        public bool flipPortraitForStrafe;
        public bool onePerDeck;
        public List<CardAppearanceBehaviour.Appearance> appearanceBehaviour = new();
        public Sprite portraitTex;
        public Sprite alternatePortrait;
        public Sprite emissivePortrait;
        public Sprite alternateEmissivePortrait;
        public Sprite pixelPortrait;
        public Texture titleGraphic;
        public List<Texture> decals = new();
    }

    public class EvolveParams
    {
        public CardInfo evolution;
        public int turnsToEvolve;
    }

    public class TailParams
    {
        public CardInfo tail;
        public Texture tailLostPortrait;
    }

    public class IceCubeParams
    {
        public CardInfo creatureWithin;
    }

    public class StarterDeckInfo : Object
    {
        public string title;
        public Sprite iconSprite;
        public List<CardInfo> cards = new();
    }

    public class SaveFile
    {
        public static bool IsAscension { get; set; }
        public bool IsPart1 { get; set; }
        public bool IsPart2 { get; set; }
        public bool IsPart3 { get; set; }
        public bool IsGrimora { get; set; }
        public bool IsMagnificus { get; set; }
    }

    public static class SaveManager
    {
        public static SaveFile SaveFile { get; set; }
        public static bool savingDisabled;
    }

    public class FrameLoopManager
    {
        public static FrameLoopManager Instance { get; } = new();
        public bool IterationDisabled { get; private set; }

        public void SetIterationDisabled(bool disabled) => IterationDisabled = disabled;
    }

    /// <summary>
    /// Records each screen change it is asked for, since there are no screens here.
    /// </summary>
    public static class MenuController
    {
        public static List<string> History { get; } = new();

        public static void ReturnToStartScreen() => History.Add("StartScreen");

        public static void LoadGameFromMenu(bool newGameGBC) => History.Add("LoadGame");
    }

    public static class SceneLoader
    {
        /// <summary>
        /// This stub only appends "Scene:" and the scene name to MenuController.History, while the
        /// game's SceneLoader switches scenes.
        /// </summary>
        public static void Load(string sceneName) => MenuController.History.Add("Scene:" + sceneName);
    }

    public enum Ability { None = 0, Sharp = 1, Flying = 2, Reach = 3, Evolve = 4, DrawCopy = 5 }

    public enum SpecialTriggeredAbility { None = 0, Ant = 1, Mirror = 2 }

    public enum SpecialStatIcon { None = 0, Ants = 1, Mirror = 2, Bones = 3 }

    public enum Tribe { None = 0, Squirrel = 1, Bird = 2, Canine = 3, Hooved = 4, Reptile = 5, Insect = 6, NUM_TRIBES = 7 }

    public enum Trait { None = 0, Goat = 1, Terrain = 2, Uncuttable = 3 }

    public enum CardComplexity { Vanilla = 0, Simple = 1, Intermediate = 2, Advanced = 3 }

    public enum CardTemple { Nature = 0, Undead = 1, Tech = 2, Wizard = 3 }

    public enum GemType { Green = 0, Orange = 1, Blue = 2 }

    public enum CardMetaCategory { ChoiceNode = 0, TraderOffer = 1, Rare = 2 }

    public class CardAppearanceBehaviour
    {
        public enum Appearance { None = 0, RareCardBackground = 1, TerrainBackground = 2 }
    }
}
