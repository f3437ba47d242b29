/*
 * Hands validated entries to the parser that matches the requested schema type and returns what
 * that parser produces, which becomes the PARSE result.
 */
using System;
using System.Collections.Generic;

using JSONLoader3.Cores.JSONLoaderV1Support.Knowledge;
using JSONLoader3.Cores.JSONLoaderV1Support.Schemas;
using JSONLoader3.Cores.JSONLoaderV1Support.Utilities;
using JSONLoader3.Cores.JSONLoaderV2Support.Schemas;
using JSONLoader3.Cores.JSONLoaderV2Support.Utilities;

namespace JSONLoader3.Subperipheral.JSONLoaderAPI.Shared.Info
{
    public class InfoRegister
    {

        /// <summary>
        /// Each entry forwards the validated (int, string, string) entries, the cached file string
        /// and the plugin directory unchanged to ParseImmediate. Deck and Tribe are keyed here,
        /// while the lookups key DeckData and TribeData instead.
        /// </summary>
        private static readonly Dictionary<Type, Func<List<(int, string, string)>, string, string, object>> InfoRegisterAssociations = new()
        {
            {typeof(Cores.JSONLoaderV1Support.Schemas.Card), (x,y,z) => Cores.JSONLoaderV1Support.Utilities.CardUtils.ParseImmediate(x, y, z) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.Card), (x,y,z) => Cores.JSONLoaderV2Support.Utilities.CardUtils.ParseImmediate(x, y, z) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.Deck), (x,y,z) => DeckUtils.ParseImmediate(x, y, z) },
            {typeof(Cores.JSONLoaderV2Support.Schemas.Tribe), (x,y,z) => TribeUtils.ParseImmediate(x, y, z) },
        };
        public static object RegisterInfo<T>(List<(int, string, string)> JSON, string file, string pluginName)
        {
            return RegisterInfo(typeof(T), JSON, file, pluginName);
        }

        public static object RegisterInfo(Type type, List<(int, string, string)> JSON, string file, string pluginName)
        {
            // Types without a parser, including DeckData and TribeData, throw
            // NotSupportedException. The returned object is not checked here; the PARSE handler
            // treats a null return as failure.
            if (InfoRegisterAssociations.TryGetValue(type, out var registerInfo)) return registerInfo(JSON, file, pluginName);
            throw new NotSupportedException("No associated Info Register exists for " + type.FullName + ".");
        }

    }
}
