using App.Bases;
using App.Events;
using Microsoft.FSharp.Collections;

namespace App.Abstractions
{
    /// <summary>
    /// What the rules collect for one graph: the nodes they take, in batches flushed into the
    /// graph's prototypes when the collection is flagged and into its ordinary nodes otherwise.
    /// </summary>
    public partial class RelationCollector
    {
        internal readonly Node ownerNode;

        public RelationCollector(Node ownerNode, bool flagged)
        {
            this.ownerNode = ownerNode;
            this.flagged = flagged;
            this.primaryItems = FSharpList<IActivatable>.Empty;
            this.secondaryItems = FSharpList<IActivatable>.Empty;
        }
    }
}
