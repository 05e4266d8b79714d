using System.Collections;
using Microsoft.FSharp.Collections;
using System.Collections.Generic;

namespace App.Events
{
/// <summary>
/// Represents a collection of the non-prototype nodes associated with the parent node.
/// </summary>
[global::System.Serializable, global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public partial class Graph : global::System.Collections.IEnumerable {
    /// <summary>
    /// Determines whether the specified node belongs to the collection.
    /// </summary>
    public bool MatchesTag(global::App.Bases.GraphNode domain)
    {
        // Prototype nodes belong to TaskGraph instead; the two views split a parent's children by
        // this flag.
        if (domain.IsPrototype())
        {
            return false;
        }
        else
        {
            // A node with no parent, or one whose parent is not this collection's ParentElement,
            // is not a member.
            global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.Node> cm = domain.Parent2();
                        
            if (cm != null)
                {
                    global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.Node> cm2 = cm;
                    // Parent match uses F# structural equality, not reference equality, so an
                    // equal but distinct parent also counts.
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::App.Bases.Node>(cm2.@Value, this.@ParentElement))
                    {
                        return true;
                    }
                }
            return false;
        }
    }
    /// <summary>
    /// Copies the specified nodes to this collection.
    /// </summary>
    public void AttachMarkers(global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode> domains)
    {
        // Filtering runs before the marker is created, so only nodes passing FilterPredicate for
        // this collection get tagged and transferred; an empty result skips the transfer entirely.
        var array = global::Microsoft.FSharp.Collections.SeqModule.ToArray<global::App.Bases.GraphNode>(global::Microsoft.FSharp.Collections.SeqModule.Filter(new global::XmlParsing.GraphSerializerSetup.FilterPredicate(this), domains));
        if (!global::Microsoft.FSharp.Collections.SeqModule.IsEmpty(array))
        {
            // A fresh object is used as a per-call marker key, so it cannot collide with any
            // existing attribute key or with the marker of another concurrent or nested call.
            var obj = new object();
            try
            {
                for (int i = 0; i < array.Length; i++)
                {
                    var item = array[i];
                    // Each selected node is tagged with the marker so that ContainsPredicate can
                    // pick out exactly these nodes during the transfer; a node already holding
                    // this key would throw, but the key is new for every call.
                    item.Attributes().Add(obj, obj);
                }
                // The final argument is false here, while TaskGraph.Attach passes true; that flag
                // is the only difference between the two transfers besides the predicates.
                NodeTransfer.Transfer(this.ParentElement, array, new global::XmlParsing.GraphSerializerSetup.ContainsPredicate(obj), false);
            }
            finally
            {
                // The markers are removed in finally so that no node keeps the temporary key if
                // Transfer throws; removal goes over the same array, so every tagged node is
                // untagged.
                for (int i = 0; i < array.Length; i++)
                {
                    var item = array[i];
                    item.Attributes().Remove(obj);
                }
            }
        }
    }
    /// <summary>
    /// Deletes the filtered nodes of the collection from the parent node.
    /// </summary>
    public void SubmitFiltered()
    {
        // The filtered nodes are copied to an array before removal, so the removal does not
        // enumerate this collection while the parent's contents are changing.
        this.ParentElement.Mode().Remove(global::Microsoft.FSharp.Collections.SeqModule.ToArray<global::App.Bases.GraphNode>(global::Microsoft.FSharp.Collections.SeqModule.Filter(global::XmlParsing.GraphSerializerSetup.NotFolderPredicate.Instance, this)));
    }
    /// <summary>
    /// Returns all nodes of the collection and the associated relations.
    /// </summary>
    public global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<RelationPair>> Split()
    {
        // Passes a predicate that accepts everything; the expanded views pass folder predicates
        // instead.
        return NodePartition.Split(this.@ParentElement, this, global::XmlParsing.GraphSerializerSetup.AlwaysTruePredicate.Instance);
    }
}
/// <summary>
/// Represents a collection of the expanded non-prototype nodes associated with the parent node.
/// </summary>
[global::System.Serializable, global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public partial class PendingGraph : global::System.Collections.IEnumerable {
    /// <summary>
    /// Determines whether the specified node belongs to the collection.
    /// </summary>
    public bool MatchesPendingTag(global::App.Bases.GraphNode domain)
    {
        if (domain.IsPrototype())
        {
            return false;
        }
        else if (!domain.IsExpanded())
        {
            return false;
        }
        else
        {
            global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.Node> cm = domain.Parent2();
                        
            if (cm != null)
                {
                    global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.Node> cm2 = cm;
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::App.Bases.Node>(cm2.@Value, this.@ParentElement))
                    {
                        return true;
                    }
                }
            return false;
        }
    }
    /// <summary>
    /// Returns all nodes of the collection and the associated relations.
    /// </summary>
    public global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<RelationPair>> Split()
    {
        // Uses a folder predicate, unlike Graph.Split, which accepts every node.
        return NodePartition.Split(this.@ParentElement, this, global::XmlParsing.GraphSerializerSetup.IsFolderPredicateFourth.Instance);
    }
}
/// <summary>
/// Represents a collection of the prototype nodes associated with the parent node.
/// </summary>
[global::System.Serializable, global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public partial class TaskGraph : global::System.Collections.IEnumerable {
    /// <summary>
    /// Determines whether the specified node belongs to the collection.
    /// </summary>
    public bool MatchesTaskTag(global::App.Bases.GraphNode domain)
    {
        if (!domain.IsPrototype())
        {
            return false;
        }
        else
        {
            global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.Node> cm = domain.Parent2();
                        
            if (cm != null)
                {
                    global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.Node> cm2 = cm;
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::App.Bases.Node>(cm2.@Value, this.@ParentElement))
                    {
                        return true;
                    }
                }
            return false;
        }
    }
    /// <summary>
    /// Registers the specified nodes with the parent node.
    /// </summary>
    public void Register(global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode> domains)
    {
        // An empty sequence raises no registering or registered callbacks at all.
        if (!global::Microsoft.FSharp.Collections.SeqModule.IsEmpty(domains))
        {
            // One batch is shared by all three calls, so the callbacks before and after
            // registration see the same set of nodes.
            var batch = new NodeBatch(domains);
            // The order is fixed: notify before, register, then notify after; RegisterNodes runs
            // only if OnNodesRegistering returns without throwing.
            this.ParentElement.OnNodesRegistering(batch);
            this.ParentElement.RegisterNodes(batch);
            this.ParentElement.OnNodesRegistered(batch);
        }
    }
    /// <summary>
    /// Copies the specified nodes to this collection.
    /// </summary>
    public void Attach(global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode> domains)
    {
        var array = global::Microsoft.FSharp.Collections.SeqModule.ToArray<global::App.Bases.GraphNode>(global::Microsoft.FSharp.Collections.SeqModule.Filter(new global::XmlParsing.GraphSerializerSetup.FilterPredicateSecond(this), domains));
        if (!global::Microsoft.FSharp.Collections.SeqModule.IsEmpty(array))
        {
            var obj = new object();
            try
            {
                for (int i = 0; i < array.Length; i++)
                {
                    var item = array[i];
                    // Same marker scheme as Graph.AttachMarkers: only nodes that passed
                    // FilterPredicateSecond carry the key that ContainsPredicateAlt looks for.
                    item.Attributes().Add(obj, obj);
                }
                // Passes true as the last argument, unlike the non-prototype Graph, which passes
                // false.
                NodeTransfer.Transfer(this.ParentElement, array, new global::XmlParsing.GraphSerializerSetup.ContainsPredicateAlt(obj), true);
            }
            finally
            {
                // Runs even when Transfer fails, so the temporary key never stays on the nodes.
                for (int i = 0; i < array.Length; i++)
                {
                    var item = array[i];
                    item.Attributes().Remove(obj);
                }
            }
        }
    }
    /// <summary>
    /// Deletes the filtered nodes of the collection from the parent node.
    /// </summary>
    public void Submit()
    {
        // The array is built before Remove so enumeration of this view finishes before the parent
        // is modified.
        this.ParentElement.Layout().Remove(global::Microsoft.FSharp.Collections.SeqModule.ToArray<global::App.Bases.GraphNode>(global::Microsoft.FSharp.Collections.SeqModule.Filter(global::XmlParsing.GraphSerializerSetup.NotFolderPredicateAlt.Instance, this)));
    }
    /// <summary>
    /// Returns all nodes of the collection and the associated relations.
    /// </summary>
    public global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<RelationPair>> Split()
    {
        return NodePartition.Split(this.@ParentElement, this, global::XmlParsing.GraphSerializerSetup.AlwaysTruePredicateAlt.Instance);
    }
}
/// <summary>
/// Represents a collection of the expanded prototype nodes associated with the parent node.
/// </summary>
[global::System.Serializable, global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public partial class CompletedGraph : global::System.Collections.IEnumerable {
    /// <summary>
    /// Determines whether the specified node belongs to the collection.
    /// </summary>
    public bool MatchesCompletedTag(global::App.Bases.GraphNode domain)
    {
        if (!domain.IsPrototype())
        {
            return false;
        }
        else if (!domain.IsExpanded())
        {
            return false;
        }
        else
        {
            global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.Node> cm = domain.Parent2();
                        
            if (cm != null)
                {
                    global::Microsoft.FSharp.Core.FSharpOption<global::App.Bases.Node> cm2 = cm;
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::App.Bases.Node>(cm2.@Value, this.@ParentElement))
                    {
                        return true;
                    }
                }
            return false;
        }
    }
    /// <summary>
    /// Returns all nodes of the collection and the associated relations.
    /// </summary>
    public global::System.Tuple<global::System.Collections.Generic.IEnumerable<global::App.Bases.GraphNode>, global::System.Collections.Generic.IEnumerable<RelationPair>> Split()
    {
        // Uses a folder predicate, unlike TaskGraph.Split, which accepts every node.
        return NodePartition.Split(this.@ParentElement, this, global::XmlParsing.GraphSerializerSetup.IsFolderPredicateFifth.Instance);
    }
}
}
