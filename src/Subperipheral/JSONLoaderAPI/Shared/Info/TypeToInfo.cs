/*
 * Maps each schema type to the game type its results carry, which the operation handler uses to
 * build OperationResult<> by reflection.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using JSONLoader3.Cores.JSONLoaderV1Support.Schemas;
using JSONLoader3.Cores.JSONLoaderV2Support.Schemas;
using static InscryptionAPI.Card.TribeManager;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Info
{
    public class TypeToInfo
    {
        /// <summary>
        /// Deck and Tribe map to lists, while DeckData and TribeData map to a single
        /// StarterDeckInfo or TribeInfo. Both card schema versions map to CardInfo.
        /// </summary>
        private static readonly Dictionary<Type, Type> LoaderTypeAssociations = new()
        {
            {typeof(Cores.JSONLoaderV1Support.Schemas.Card), typeof(CardInfo) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.Card), typeof(CardInfo) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.Deck), typeof(List<StarterDeckInfo>) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.DeckData), typeof(StarterDeckInfo) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.Tribe), typeof(List<TribeInfo>) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.TribeData), typeof(TribeInfo) },
        };

        public static Type GetInfoFromType<T>()
        {
            return GetInfoFromType(typeof(T));
        }

        public static Type GetInfoFromType(Type type)
        {
            // Unmapped types throw NotSupportedException, so a request for one fails before any
            // result is built.
            if (LoaderTypeAssociations.TryGetValue(type, out var returnType)) return returnType;
            throw new NotSupportedException("No associated Info Type exists for " + type.FullName + ".");
        }
    }
}
