/*
 * Wraps one T0 item as an ElementSource.IObservableNode and a Box.IItemVisitor. The node members
 * expose the item's Source() dictionary and Completed() value, and let handlers subscribe to a
 * change event and a removal event. After b() is called, each Updated event from the item is
 * re-raised as the change event with the wrapper as sender; C() ends that forwarding and raises
 * the removal event. The visitor members ask the item's Matches about a Box or Point built from
 * the query object.
 */
using System;
using System.Runtime.CompilerServices;
using App.Bases;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Contracts
{
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Serializable]
    internal class ObservedItem<T0> : Box.IItemVisitor, ElementSource.IObservableNode where T0 : IChangeContext
    {
        [SpecialName]
        System.Collections.IDictionary ElementSource.IObservableNode.A()
        {
            // initState becomes 1 only as the constructor's last step, so a call made while the
            // wrapper is still being built goes to FailInit, which raises an error instead of
            // reading unset fields.
            if (this.initState >= 1)
            {
                return this.item.Source();
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
                return this.item.Source();
            }
        }

        [SpecialName]
        int ElementSource.IObservableNode.a()
        {
            if (this.initState >= 1)
            {
                return this.item.Completed();
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
                return this.item.Completed();
            }
        }

        [SpecialName]
        void ElementSource.IObservableNode.A(System.EventHandler<System.EventArgs> handler)
        {
            if (this.initState >= 1)
            {
                // Handlers added here hear the item's updates only once b() has been called.
                this.changedEvent.Publish.AddHandler(handler);
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
                this.changedEvent.Publish.AddHandler(handler);
            }
        }

        [SpecialName]
        void ElementSource.IObservableNode.a(System.EventHandler<System.EventArgs> handler)
        {
            if (this.initState >= 1)
            {
                this.changedEvent.Publish.RemoveHandler(handler);
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
                this.changedEvent.Publish.RemoveHandler(handler);
            }
        }

        [SpecialName]
        void ElementSource.IObservableNode.B(System.EventHandler<System.EventArgs> handler)
        {
            if (this.initState >= 1)
            {
                // Handlers added here are raised on each C() call, with the wrapper as sender and
                // EventArgs.Empty.
                this.removedEvent.Publish.AddHandler(handler);
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
                this.removedEvent.Publish.AddHandler(handler);
            }
        }

        [SpecialName]
        void ElementSource.IObservableNode.b(System.EventHandler<System.EventArgs> handler)
        {
            if (this.initState >= 1)
            {
                this.removedEvent.Publish.RemoveHandler(handler);
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
                this.removedEvent.Publish.RemoveHandler(handler);
            }
        }

        bool Box.IItemVisitor.A(Matcher area)
        {
            if (this.initState >= 1)
            {
                T0 current = this.item;
                // The box takes area.X(), area.Y(), area.Flush() and area.Height() in that order,
                // and the answer is the item's own Matches result.
                return current.Matches(new Box(area.X(), area.Y(), area.Flush(), area.Height()));
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
                T0 current = this.item;
                return current.Matches(new Box(area.X(), area.Y(), area.Flush(), area.Height()));
            }
        }

        bool Box.IItemVisitor.A(ElementSource point)
        {
            if (this.initState >= 1)
            {
                T0 current = this.item;
                // The point's coordinates come from point.RemoveAll() and point.Size(), in that
                // order.
                return current.Matches(new Point(point.RemoveAll(), point.Size()));
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
                T0 current = this.item;
                return current.Matches(new Point(point.RemoveAll(), point.Size()));
            }
        }

        internal ObservedItem(T0 item)
        {
            this.item = item;
            // owner starts empty and is then pointed at the wrapper itself.
            this.owner = new FSharpRef<ObservedItem<T0>>(null);
            this.owner.contents = this;
            this.changedEvent = new FSharpEvent<System.EventHandler<System.EventArgs>, System.EventArgs>();
            this.removedEvent = new FSharpEvent<System.EventHandler<System.EventArgs>, System.EventArgs>();
            // Set last, after both events exist, which the initState checks in every member rely
            // on.
            this.initState = 1;
        }

        /// <summary>
        /// Starts forwarding the item's updates as this wrapper's change event.
        /// </summary>
        internal void b()
        {
            // Each call adds another subscription, so calling b() twice makes every item update
            // raise the change event twice.
            this.item.Updated().AddHandler(this.OnItemUpdated);
        }

        /// <summary>
        /// Stops forwarding the item's updates and raises the removal event.
        /// </summary>
        internal void C()
        {
            // Removal finds the subscription because a delegate built from the same method on the
            // same instance compares equal to the one added in b().
            this.item.Updated().RemoveHandler(this.OnItemUpdated);
            this.removedEvent.Trigger(this, System.EventArgs.Empty);
        }

        private void OnItemUpdated(object sender, System.EventArgs e)
        {
            // Re-raises with the wrapper, not the item, as sender and passes the original event
            // args through.
            this.changedEvent.Trigger(this, e);
        }

        internal T0 item;
        internal FSharpRef<ObservedItem<T0>> owner;
        internal FSharpEvent<System.EventHandler<System.EventArgs>, System.EventArgs> changedEvent;
        internal FSharpEvent<System.EventHandler<System.EventArgs>, System.EventArgs> removedEvent;
        internal int initState;
    }
}
