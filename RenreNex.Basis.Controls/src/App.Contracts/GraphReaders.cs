using System;
using System.Collections.Generic;
using System.Xml;
using App.Bases;
using App.Events;
using Microsoft.FSharp.Core;

namespace App.Contracts
{
    /// <summary>
    /// The readers of a graph and of its nodes and relations, set up by GraphSerializerSetup.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public static class GraphReaders
    {
        /// <summary>
        /// The "nodes" and "relations" children of the current element, nodes by guid.
        /// </summary>
        internal static FSharpFunc<XmlReader, ParseResult<Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>>>> NodesAndRelations;

        /// <summary>
        /// The same in the older format, nodes by id.
        /// </summary>
        internal static FSharpFunc<XmlReader, ParseResult<Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>>>> NodesAndRelationsAlt;

        /// <summary>
        /// A "graph" element into a new graph.
        /// </summary>
        internal static FSharpFunc<XmlReader, ParseResult<Node>> Graph;

        static GraphReaders()
        {
            global::XmlParsing.GraphSerializerSetup.InitStage = 0;
        }

        public static FSharpFunc<XmlReader, ParseResult<Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>>>> ReadContents()
        {
            return NodesAndRelations;
        }
    }
}
