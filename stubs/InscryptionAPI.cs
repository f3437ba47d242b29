// Stand-in for the community modding API: the card, tribe and starter deck registries, the list of
// languages, and the texture helper. The registries keep plain in-memory lists.
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using UnityEngine;

namespace InscryptionAPI.Card
{
    public static class CardManager
    {
        private static readonly List<CardInfo> newCards = new();

        /// <summary>A few cards that the game itself ships.</summary>
        public static List<CardInfo> BaseGameCards { get; } = new()
        {
            new CardInfo { name = "Squirrel", displayedName = "Squirrel", baseHealth = 1, tribes = { Tribe.Squirrel } },
            new CardInfo { name = "Stoat", displayedName = "Stoat", baseAttack = 1, baseHealth = 3, cost = 1 },
            new CardInfo { name = "Bullfrog", displayedName = "Bullfrog", baseAttack = 1, baseHealth = 2, cost = 1, abilities = { Ability.Reach } },
        };

        public static List<CardInfo> AllCardsCopy => BaseGameCards.Concat(newCards).ToList();

        public static int SyncCount { get; private set; }

        public static void Add(string modPrefix, CardInfo newCard)
        {
            newCard.modPrefix = modPrefix;
            if (!newCards.Contains(newCard)) newCards.Add(newCard);
        }

        public static void Remove(CardInfo card) => newCards.Remove(card);

        /// <summary>
        /// This stub only counts calls, whereas the API's SyncCardList rebuilds its card list.
        /// </summary>
        public static void SyncCardList() => SyncCount++;
    }

    public static class TribeManager
    {
        public class TribeInfo
        {
            public string guid;
            public string name;
            public Tribe tribe;
            public Sprite icon;
            public bool tribeChoice;
            public Texture2D cardback;
        }

        private static readonly List<TribeInfo> tribes = new();

        public static IReadOnlyList<TribeInfo> NewTribes => tribes;

        public static Tribe Add(string guid, string name, Texture2D tribeIcon = null, bool appearInTribeChoices = false, Texture2D choiceCardbackTexture = null)
        {
            // Tribe numbers here are 100 plus the tribes added so far, so the first tribe gets 100
            // and the second 101, depending on order. The API's TribeManager takes the number from
            // its GuidManager by guid and name instead.
            var info = new TribeInfo
            {
                guid = guid,
                name = name,
                tribe = (Tribe)(100 + tribes.Count),
                icon = tribeIcon == null ? null : Sprite.Create(tribeIcon, new Rect(0, 0, tribeIcon.width, tribeIcon.height), new Vector2(0.5f, 0.5f)),
                tribeChoice = appearInTribeChoices,
                cardback = choiceCardbackTexture
            };
            tribes.Add(info);
            return info.tribe;
        }

        public static TribeInfo GetCustomTribeInfo(Tribe tribe) => tribes.FirstOrDefault(x => x.tribe == tribe);
    }
}

namespace InscryptionAPI.Ascension
{
    public static class StarterDeckManager
    {
        private static readonly List<StarterDeckInfo> decks = new();

        public static IReadOnlyList<StarterDeckInfo> NewDecks => decks;

        public static int SyncCount { get; private set; }

        public static void Add(string pluginGuid, StarterDeckInfo info)
        {
            if (!decks.Contains(info)) decks.Add(info);
        }

        public static void SyncDeckList() => SyncCount++;
    }
}

namespace InscryptionAPI.Localizing
{
    public enum Language { English = 0, French = 1, German = 2, Japanese = 3 }

    public static class LocalizationManager
    {
        public class CustomLanguage
        {
            public string LanguageCode;
            public Language Language;
        }

        public static List<CustomLanguage> AllLanguages { get; } = new()
        {
            new CustomLanguage { LanguageCode = "en", Language = Language.English },
            new CustomLanguage { LanguageCode = "fr", Language = Language.French },
            new CustomLanguage { LanguageCode = "de", Language = Language.German },
            new CustomLanguage { LanguageCode = "ja", Language = Language.Japanese },
        };

        public static Language CodeToLanguage(string code)
            => AllLanguages.FirstOrDefault(x => x.LanguageCode == code)?.Language ?? Language.English;
    }
}

namespace InscryptionAPI.Helpers
{
    public static class TextureHelper
    {
        public static Sprite ConvertTexture(Texture2D texture)
            => Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
