/*
 * Looks up registered entries by name for FETCH and CONTAINS requests, choosing the lookup
 * function by the requested schema type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSONLoader3.Cores.JSONLoaderV1Support.Knowledge;
using JSONLoader3.Cores.JSONLoaderV1Support.Schemas;
using JSONLoader3.Cores.JSONLoaderV1Support.Utilities;
using JSONLoader3.Cores.JSONLoaderV2Support.Schemas;
using JSONLoader3.Cores.JSONLoaderV2Support.Utilities;
using DiskCardGame;
using InscryptionAPI.Card;
using static InscryptionAPI.Card.TribeManager;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Info
{
    public class InfoFetch
    {



        /// <summary>
        /// Each lookup scans its public list and returns the first match or null, so when names are
        /// duplicated the earliest entry wins. Tribes are matched on guid, underscore and name:
        /// guid mod.x and name Bird match mod.x_Bird. Only the entry types DeckData and TribeData
        /// are keyed here, not Deck or Tribe.
        /// </summary>
        private static readonly Dictionary<Type, Func<string, object>> InfoFetchAssociations = new()
        {
            {typeof(Cores.JSONLoaderV1Support.Schemas.Card), name => Cores.JSONLoaderV1Support.Utilities.CardUtils.allJLDRCardsPublic.FirstOrDefault(x => x.name == name) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.Card), name => Cores.JSONLoaderV2Support.Utilities.CardUtils.allJLDR2CardsPublic.FirstOrDefault(x => x.name == name) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.DeckData), name => DeckUtils.allJLDR2DecksPublic.FirstOrDefault(x => x.name == name) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.TribeData), name => TribeUtils.allJLDR2TribesPublic.FirstOrDefault(x => x.guid + "_" + x.name == name) },
        };

        public static object FetchInfo<T>(string name)
        {
            return FetchInfo(typeof(T), name);
        }

        public static object FetchInfo(Type type, string name)
        {
            // An unkeyed type throws NotSupportedException instead of returning null, so an
            // unsupported type is not mistaken for a missing name.
            if (InfoFetchAssociations.TryGetValue(type, out var getInfo)) return getInfo(name);
            throw new NotSupportedException("No associated Info Fetch exists for " + type.FullName);
        }

        
    }
}
