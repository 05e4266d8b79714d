/*
 * Holds shared XML parsers that read a relation as two strings plus a RelationFunctor, and builds
 * such parsers for a given RelationType. The Get methods only return the cached fields and never
 * build anything, so they yield null until code in the assembly assigns those fields. Each Build
 * method wraps a GraphSerializerSetup reader for the relation type in XmlDefaults.Default.Delay.
 */
using System;
using System.Xml;
using App.Contracts;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using XmlParsing;

namespace App.Events
{
    [Serializable]
    public class RelationReaders
    {
        internal static FSharpMap<string, string> labelMap;
        internal static FSharpFunc<XmlReader, ParseResult<Tuple<string, string, RelationFunctor>>> relationReaderCache;
        internal static FSharpFunc<XmlReader, ParseResult<Tuple<string, string, RelationFunctor>>> composedReaderCache;

        public static FSharpFunc<XmlReader, ParseResult<Tuple<string, string, RelationFunctor>>> GetRelationReader()
        {
            return relationReaderCache;
        }

        public static FSharpFunc<XmlReader, ParseResult<Tuple<string, string, RelationFunctor>>> GetComposedReader()
        {
            return composedReaderCache;
        }

        internal static FSharpFunc<XmlReader, ParseResult<Tuple<string, string, RelationFunctor>>> BuildRelationReader(RelationType relationType)
        {
            // Reads relations keyed by source guid. BuildComposedReader below uses
            // GraphSerializerSetup.SourceIdReader instead.
            return XmlDefaults.Default.Delay<Tuple<string, string, RelationFunctor>>(new GraphSerializerSetup.SourceGuidReader(relationType));
        }

        internal static FSharpFunc<XmlReader, ParseResult<Tuple<string, string, RelationFunctor>>> BuildComposedReader(RelationType relationType)
        {
            return XmlDefaults.Default.Delay<Tuple<string, string, RelationFunctor>>(new GraphSerializerSetup.SourceIdReader(relationType));
        }

        /// <summary>
        /// Runs before the first use of any static member and sets GraphSerializerSetup.InitStage
        /// to 0.
        /// </summary>
        static RelationReaders()
        {
            GraphSerializerSetup.InitStage = 0;
        }
    }
}
