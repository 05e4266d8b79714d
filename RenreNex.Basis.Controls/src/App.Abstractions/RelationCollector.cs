/*
 * Gathers the activatable items and graph nodes reported during a scope walk into two lists,
 * primary and secondary, which a caller drains once the walk ends. Items arrive through Enter and
 * Exit, and nodes through CollectPrimary and CollectSecondary. The two Collect methods group each
 * run of consecutive nodes into one RelationBatch, built with the collector's owner node and flag.
 * Both lists grow by prepending, so they hold the newest entry first until TakePrimary or
 * TakeSecondary reverses them.
 */
using System;
using App.Bases;
using App.Events;
using App.Model;
using Microsoft.FSharp.Collections;

namespace App.Abstractions
{
    [Serializable]
    public partial class RelationCollector : IScopeListener
    {
        internal bool flagged;
        internal FSharpList<IActivatable> primaryItems;
        internal FSharpList<IActivatable> secondaryItems;

        /// <summary>
        /// Returns a reversed list in arrival order and leaves the stored list unchanged, so a
        /// second call yields the same items.
        /// </summary>
        internal FSharpList<IActivatable> TakePrimary()
        {
            return ListModule.Reverse(primaryItems);
        }

        internal FSharpList<IActivatable> TakeSecondary()
        {
            return ListModule.Reverse(secondaryItems);
        }

        public void Enter(IActivatable item)
        {
            primaryItems = FSharpList<IActivatable>.Cons(item, primaryItems);
        }

        public void Exit(IActivatable item)
        {
            secondaryItems = FSharpList<IActivatable>.Cons(item, secondaryItems);
        }

        public void CollectPrimary(GraphNode node)
        {
            // TailOrNull is null only on the empty F# list, so the check below asks whether any
            // entry exists yet.
            var items = primaryItems;

            if (items.TailOrNull != null)
            {
                // If the newest entry is already a batch, the node joins it instead of starting a
                // new one. CollectPrimary(a) then CollectPrimary(b) gives one batch holding [b;
                // a]. An Enter between the two calls would force a second batch.
                var batch = items.HeadOrDefault as RelationBatch;

                if (batch != null)
                {
                    batch.items = FSharpList<GraphNode>.Cons(node, batch.items);
                    return;
                }
            }

            // Each new batch takes the owner node and the flagged value, so every batch from one
            // collector shares them.
            IActivatable newBatch = new RelationBatch(ownerNode, flagged, FSharpList<GraphNode>.Cons(node, FSharpList<GraphNode>.Empty));
            primaryItems = FSharpList<IActivatable>.Cons(newBatch, primaryItems);
        }

        public void CollectSecondary(GraphNode node)
        {
            var items = secondaryItems;

            if (items.TailOrNull != null)
            {
                var batch = items.HeadOrDefault as RelationBatch;

                if (batch != null)
                {
                    batch.items = FSharpList<GraphNode>.Cons(node, batch.items);
                    return;
                }
            }

            IActivatable newBatch = new RelationBatch(ownerNode, flagged, FSharpList<GraphNode>.Cons(node, FSharpList<GraphNode>.Empty));
            secondaryItems = FSharpList<IActivatable>.Cons(newBatch, secondaryItems);
        }

        /// <summary>
        /// When called through the interface, an exited item is recorded in the primary list, next
        /// to the nodes reported by ExitNode.
        /// </summary>
        void IScopeListener.Exit(IActivatable item)
        {
            primaryItems = FSharpList<IActivatable>.Cons(item, primaryItems);
        }

        /// <summary>
        /// When called through the interface, an entered item goes to the secondary list, next to
        /// the nodes reported by EnterNode.
        /// </summary>
        void IScopeListener.Enter(IActivatable item)
        {
            secondaryItems = FSharpList<IActivatable>.Cons(item, secondaryItems);
        }

        void IScopeListener.ExitNode(GraphNode node)
        {
            CollectPrimary(node);
        }

        void IScopeListener.EnterNode(GraphNode node)
        {
            CollectSecondary(node);
        }
    }
}
