/*
 * Carries the graph nodes that a change of a node list concerns to handlers of SourceEventHandler,
 * which read them through Source.
 */
using System;
using System.Collections.Generic;
using App.Bases;

namespace App.Events
{
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public delegate void SourceEventHandler(object sender, LinkChangedArgs e);

    /// <summary>
    /// The nodes that a change of a graph's node lists concerns.
    /// </summary>
    [Serializable]
    public class LinkChangedArgs : EventArgs
    {
        internal readonly IEnumerable<GraphNode> source;

        public LinkChangedArgs(IEnumerable<GraphNode> source)
        {
            this.source = source;
        }

        /// <summary>
        /// Returns the very sequence given to the constructor, so later changes to it show through.
        /// </summary>
        public IEnumerable<GraphNode> Source()
        {
            return this.source;
        }
    }
}
