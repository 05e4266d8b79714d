using System;
using System.Threading;
using System.Collections;
using App.Adapters;
using Wrappers;

namespace App.Core
{
    /// <summary>
    /// Provides a dispatcher that receives task events from a source 
    /// and passes them in batches of the specified size to the processing method.
    /// </summary>
    public abstract class Dispatcher : IDisposable
    {
        /// <summary>
        /// Determines whether this object is disposed.
        /// </summary>
        private bool isDisposing;

        /// <summary>
        /// Determines whether the dispatching continues.
        /// </summary>
        private bool isCollected = true;

        /// <summary>
        /// Gets the tasks received
        /// </summary>
        private Queue inputTasks = new Queue();

        /// <summary>
        /// Gets the tasks waiting to be processed.
        /// </summary>
        private Queue outputTasks = new Queue();

        /// <summary>
        /// Holds the source of the tasks.
        /// </summary>
        private IEventSource tasks;

        /// <summary>
        /// Occurs before detaching from the source.
        /// </summary>
        private EventHandler detaching;

        /// <summary>
        /// Occurs after attaching to the source.
        /// </summary>
        private EventHandler attaching;

        /// <summary>
        /// Processes a batch of tasks.
        /// </summary>
        protected abstract void DispatchBatch(Operation[] batch);

        /// <summary>
        /// Gets an indication of whether the object is disposed.
        /// </summary>
        public bool IsDisposed()
        {
            return this.isDisposing;
        }

        /// <summary>
        /// Gets an indication of whether the dispatching continues.
        /// </summary>
        public bool IsRunning()
        {
            return this.isCollected;
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        /// <remarks>This method invokes the virtual method <see cref="Release(bool)"/>.
        /// </remarks>
        public void Dispose()
        {
            // Release runs before the flag is set. If Release throws, the object stays undisposed
            // and a later Dispose tries again.
            if (!this.isDisposing)
            {
                this.Release(true);
                this.isDisposing = true;
            }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        /// <param name="disposing">
        /// Specifies whether the managed resources should be disposed or not.
        /// </param>
        /// <remarks>This method stops the dispatching and wakes up the waiting threads.
        /// </remarks>
        protected virtual void Release(bool disposing)
        {
            if (disposing)
            {
                // The flag is cleared before PulseAll, so every thread waiting in DispatchUpTo
                // wakes, sees the flag and returns. Pulsing requires holding the lock, hence the
                // lock.
                this.isCollected = false;
                lock (this.inputTasks)
                {
                    Monitor.PulseAll(this.inputTasks);
                }
            }
        }

        /// <summary>
        /// Takes the specified number of tasks and returns the number processed. 
        /// This method has a blocking nature and doesn't continue executing the current CLR thread 
        /// until it will receive this number of tasks or the dispatching stops.
        /// </summary>
        public int DispatchUpTo(int numberOfTasks)
        {
            // outputTasks is taken inside inputTasks only while moving tasks, never the other way
            // round; otherwise each lock is held alone. The method returns fewer
            // than numberOfTasks only when dispatching stopped, and a zero or negative count
            // returns 0 at once.
            int collected = 0;
            while ((collected < numberOfTasks) && this.isCollected)
            {
                //Dequeue the tasks and preserve them into a local task queue
                Operation[] collectedTasks = null;
                var thisOutputTasks = this.outputTasks;
                bool entered = false;
                try
                {
                    // The Enter overload with a ref flag ensures the finally block exits only a
                    // lock that was actually taken.
                    Monitor.Enter(thisOutputTasks, ref entered);

                    if (this.outputTasks.Count > 0 && this.isCollected)
                    {
                        // The batch takes no more than is still needed. For example, numberOfTasks
                        // 10 with 7 already collected and 5 waiting gives a batch of 3 and leaves
                        // 2 queued.
                        int len = Math.Min(this.outputTasks.Count, numberOfTasks - collected);
                        collectedTasks = new Operation[len];
                        for (int i = 0; i < collectedTasks.Length; i++)
                        {
                            collectedTasks[i] = (Operation)this.outputTasks.Dequeue();
                        }
                        collected += collectedTasks.Length;
                    }
                }
                finally
                {
                    if (entered)
                    {
                        Monitor.Exit(thisOutputTasks);
                    }
                }

                //Process the tasks if they exist
                if (collectedTasks != null)
                {
                    // The batch runs outside any lock, so producers keep enqueuing and other
                    // callers can take batches meanwhile. An exception here reaches the caller,
                    // and the batch is already dequeued by then.
                    this.DispatchBatch(collectedTasks);
                    collectedTasks = null;
                }

                if (collected < numberOfTasks && this.isCollected)
                {
                    thisOutputTasks = this.inputTasks;
                    entered = false;
                    try
                    {
                        Monitor.Enter(thisOutputTasks, ref entered);
                        // The conditions are rechecked after each wake-up. This handles a wake-up
                        // that finds the queues still empty as well as a stop from Release.
                        while ((this.inputTasks.Count == 0) && (this.outputTasks.Count == 0) && this.isCollected)
                        {
                            //Wait for arriving a new task
                            Monitor.Wait(this.inputTasks);
                        }
                        // Everything received is moved, possibly more than is still needed. The
                        // surplus stays in outputTasks for the next pass or the next caller.
                        while (this.inputTasks.Count > 0 && this.isCollected)
                        {
                            lock (this.outputTasks)
                            {
                                this.outputTasks.Enqueue(this.inputTasks.Dequeue());
                            }
                        }
                        if (this.outputTasks.Count > numberOfTasks - collected)
                        {
                            Monitor.PulseAll(this.inputTasks);
                        }
                    }
                    finally
                    {
                        if (entered)
                        {
                            Monitor.Exit(thisOutputTasks);
                        }
                    }
                }
            }

            return collected;
        }

        private void Enqueue(Operation task)
        {
            lock (this.inputTasks)
            {
                this.inputTasks.Enqueue(task); //add the new task
                // Pulse wakes one waiting consumer. Wait must reacquire the lock, so the consumer
                // sees the task only after this block exits.
                Monitor.Pulse(this.inputTasks); //activate one thread from the queue
            }
        }

        /// <summary>
        /// Gets the source of the tasks.
        /// </summary>
        public IEventSource GetTasks()
        {
            return this.tasks;
        }

        /// <summary>
        /// Sets the source of the tasks.
        /// </summary>
        public void SetTasks(IEventSource value)
        {
            // The comparison is by reference. Setting the current source again does nothing, so
            // handlers are never attached twice.
            if (tasks != value)
            {
                // Holding the input lock makes Enqueue from source events wait until the swap
                // finishes. The locks inside OnDetaching and OnAttaching re-enter the same
                // monitor.
                lock (this.inputTasks)
                {
                    this.OnDetaching(EventArgs.Empty);
                    this.tasks = value;
                    this.OnAttaching(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Adds a handler called before detaching from the source.
        /// </summary>
        public void AddDetaching(EventHandler value)
        {
            // This uses the same compare-and-swap pattern as the record events, so a concurrent
            // add and remove do not lose handlers.
            EventHandler current = this.detaching;
            EventHandler original;

            do
            {
                original = current;
                EventHandler source = (EventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref this.detaching, source, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Removes a handler called before detaching from the source.
        /// </summary>
        public void RemoveDetaching(EventHandler value)
        {
            EventHandler current = this.detaching;
            EventHandler original;

            do
            {
                original = current;
                EventHandler source = (EventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref this.detaching, source, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Adds a handler called after attaching to the source.
        /// </summary>
        public void AddAttaching(EventHandler value)
        {
            EventHandler current = this.attaching;
            EventHandler original;

            do
            {
                original = current;
                EventHandler source = (EventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref this.attaching, source, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Removes a handler called after attaching to the source.
        /// </summary>
        public void RemoveAttaching(EventHandler value)
        {
            EventHandler current = this.attaching;
            EventHandler original;

            do
            {
                original = current;
                EventHandler source = (EventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref this.attaching, source, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Detaches from the source and fires the detaching handlers.
        /// </summary>
        protected virtual void OnDetaching(EventArgs e)
        {
            lock (this.inputTasks)
            {
                if (this.tasks != null)
                {
                    // Method-group delegates built for the same method and instance compare equal,
                    // so these calls remove the ones attached in OnAttaching.
                    this.tasks.DetachOnValueChanged(this.HandleValueChanged);
                    this.tasks.DetachOnSaved(this.HandleSaved);
                    this.tasks.DetachOnLoaded(this.HandleLoaded);
                    this.tasks.DetachOnErrorRaised(this.HandleErrorRaised);
                    this.tasks.DetachOnClosed(this.HandleClosed);
                    this.tasks.DetachOnResized(this.HandleResized);
                    this.tasks.DetachOnOpened(this.HandleOpened);
                    this.tasks.DetachOnStarted(this.HandleStarted);
                    this.tasks.DetachOnStopped(this.HandleStopped);
                    this.tasks.DetachOnPaused(this.HandlePaused);
                    this.tasks.DetachOnResumed(this.HandleResumed);
                }
            }

            // User handlers run after the source handlers are removed. When called from SetTasks,
            // they still run inside the input lock.
            if (this.detaching != null)
            {
                this.detaching(this, e);
            }
        }

        /// <summary>
        /// Attaches to the source and fires the attaching handlers.
        /// </summary>
        protected virtual void OnAttaching(EventArgs e)
        {
            lock (this.inputTasks)
            {
                if (this.tasks != null)
                {
                    this.tasks.AttachOnValueChanged(this.HandleValueChanged);
                    this.tasks.AttachOnSaved(this.HandleSaved);
                    this.tasks.AttachOnLoaded(this.HandleLoaded);
                    this.tasks.AttachOnErrorRaised(this.HandleErrorRaised);
                    this.tasks.AttachOnClosed(this.HandleClosed);
                    this.tasks.AttachOnResized(this.HandleResized);
                    this.tasks.AttachOnOpened(this.HandleOpened);
                    this.tasks.AttachOnStarted(this.HandleStarted);
                    this.tasks.AttachOnStopped(this.HandleStopped);
                    this.tasks.AttachOnPaused(this.HandlePaused);
                    this.tasks.AttachOnResumed(this.HandleResumed);
                }
            }

            // This runs after the new source is wired, so a handler can already receive task
            // events.
            if (this.attaching != null)
            {
                this.attaching(this, e);
            }
        }

        /// <summary>
        /// Each source event becomes one queued operation with its own Phase. Record events carry
        /// the record, and collection events carry the collection.
        /// </summary>
        private void HandleValueChanged(object sender, ItemEventArgs e)
        {
            this.Enqueue(new TaskOperation(Phase.Alpha, e.Item()));
        }

        private void HandleSaved(object sender, ItemEventArgs e)
        {
            this.Enqueue(new TaskOperation(Phase.Beta, e.Item()));
        }

        private void HandleLoaded(object sender, ItemEventArgs e)
        {
            this.Enqueue(new TaskOperation(Phase.Gamma, e.Item()));
        }

        private void HandleErrorRaised(object sender, CollectionEventArgs e)
        {
            this.Enqueue(new CollectionOperation(Phase.Delta, e.Collection()));
        }

        private void HandleClosed(object sender, CollectionEventArgs e)
        {
            this.Enqueue(new CollectionOperation(Phase.Epsilon, e.Collection()));
        }

        private void HandleResized(object sender, CollectionEventArgs e)
        {
            this.Enqueue(new CollectionOperation(Phase.Zeta, e.Collection()));
        }

        private void HandleOpened(object sender, ItemEventArgs e)
        {
            this.Enqueue(new TaskOperation(Phase.Eta, e.Item()));
        }

        private void HandleStarted(object sender, ItemEventArgs e)
        {
            this.Enqueue(new TaskOperation(Phase.Theta, e.Item()));
        }

        private void HandleStopped(object sender, ItemEventArgs e)
        {
            this.Enqueue(new TaskOperation(Phase.Iota, e.Item()));
        }

        private void HandlePaused(object sender, ItemEventArgs e)
        {
            this.Enqueue(new TaskOperation(Phase.Kappa, e.Item()));
        }

        private void HandleResumed(object sender, ItemEventArgs e)
        {
            this.Enqueue(new TaskOperation(Phase.Lambda, e.Item()));
        }
    }

    /// <summary>
    /// Provides a base abstraction class for defining tasks to be dispatched.
    /// </summary>
    public abstract class Operation
    {
        /// <summary>
        /// The task kind.
        /// </summary>
        protected readonly Phase kind;

        /// <summary>
        /// Gets the task kind.
        /// </summary>
        public Phase GetKind()
        {
            return this.kind;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected Operation(Phase kind)
        {
            this.kind = kind;
        }
    }
}

namespace App.Adapters
{
    using App.Core;

    /// <summary>
    /// Provides a task about several records.
    /// </summary>
    public class CollectionOperation : Operation
    {
        /// <summary>
        /// The records.
        /// </summary>
        protected readonly ICollection collection;

        /// <summary>
        /// Gets the records.
        /// </summary>
        public new ICollection GetKind()
        {
            // This hides Operation.GetKind with new. Through an Operation reference the call
            // returns the Phase, and through a CollectionOperation it returns the records.
            return this.collection;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public CollectionOperation(Phase type, ICollection value) : base(type)
        {
            this.collection = value;
        }

        /// <summary>
        /// Returns the <see cref="System.String">string</see> representation of the object.
        /// </summary>
        public override string ToString()
        {
            // Assumes a non-null collection, because Count is read to build the text.
            return "{op = " + this.kind.ToString() + ", tasks (" + this.collection.Count.ToString() + ")}";
        }
    }

    /// <summary>
    /// Provides an individual task about a record.
    /// </summary>
    public class TaskOperation : Operation
    {
        /// <summary>
        /// The record.
        /// </summary>
        protected readonly IRecord task;

        /// <summary>
        /// Gets the record.
        /// </summary>
        public new IRecord GetKind()
        {
            // This hides Operation.GetKind as well, so the result depends on the static type of
            // the reference: the Phase through Operation, the record through TaskOperation.
            return this.task;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public TaskOperation(Phase type, IRecord value) : base(type)
        {
            this.task = value;
        }

        /// <summary>
        /// Returns the <see cref="System.String">string</see> representation of the object.
        /// </summary>
        public override string ToString()
        {
            // A null task is concatenated as empty text.
            return "{op = " + this.kind.ToString() + ", task = " + this.task + "}";
        }
    }
}

namespace App.Core
{
    /// <summary>
    /// Represents a record collection with the notification mechanism.
    /// </summary>
    public class Scheduler
    {
        /// <summary>
        /// Queue and GetTasks expose the same store, one for editing records and the other for its
        /// notifications.
        /// </summary>
        private SchedulerStore store = new SchedulerStore();

        /// <summary>
        /// Gets the inner collection.
        /// </summary>
        public IRecordSet Queue()
        {
            return this.store;
        }

        /// <summary>
        /// Gets the source of notifications.
        /// </summary>
        public IEventSource GetTasks()
        {
            return this.store.GetView();
        }

        /// <summary>
        /// Represents a collection that tracks the changes of its records.
        /// </summary>
        protected class SchedulerStore : MultiIndexCollection
        {
            /// <summary>
            /// Holds the changed records.
            /// </summary>
            private NodeList changed;

            /// <summary>
            /// Holds the added records.
            /// </summary>
            private NodeList added;

            /// <summary>
            /// Holds the removed records.
            /// </summary>
            private NodeList removed;

            /// <summary>
            /// Notifies on collection changes.
            /// </summary>
            private SchedulerView view;

            /// <summary>
            /// Initializes a new instance.
            /// </summary>
            public SchedulerStore()
            {
                // This runs after the base constructor has made the primary list at slot 0. All
                // three tracking lists share slot 1, so a record is in at most one of them.
                this.changed = new NodeList(this, base.GetIndexCount());
                this.added = new NodeList(this, base.GetIndexCount());
                this.removed = new NodeList(this, base.GetIndexCount());
                this.view = new SchedulerView(this);
            }

            /// <summary>
            /// Gets the notification mechanism.
            /// </summary>
            public IEventSource GetView()
            {
                return this.view;
            }

            /// <summary>
            /// Gets the number of internal lists that each record may belong to.
            /// </summary>
            protected override int GetIndexCount()
            {
                // This yields 2: slot 0 for the primary list and slot 1 for the tracking lists.
                // Add reads it at creation, so every node gets both slots.
                return 1 + base.GetIndexCount();
            }

            /// <summary>
            /// While the view reports IsReady, changes are collected for OnUpdateEnded instead of
            /// being reported per record. The base handlers still run at once.
            /// </summary>
            protected override void OnItemAdded(IRecord value)
            {
                base.OnItemAdded(value);
                if (this.view.IsReady())
                {
                    // The cast holds because only Nodes made by this collection raise these hooks.
                    this.TrackAdded((Node)value);
                    return;
                }

                this.view.NotifyItemAdded(value);
            }

            protected override void OnItemRemoved(IRecord value)
            {
                base.OnItemRemoved(value);
                if (this.view.IsReady())
                {
                    this.TrackRemoved((Node)value);
                    return;
                }

                this.view.NotifyItemRemoved(value);
            }

            protected override void OnItemMoved(IRecord value)
            {
                base.OnItemMoved(value);
                if (this.view.IsReady())
                {
                    this.TrackChanged((Node)value);
                    return;
                }

                this.view.NotifyItemUpdated(value);
            }

            protected override void OnItemUpdated(IRecord value)
            {
                base.OnItemUpdated(value);
                if (this.view.IsReady())
                {
                    this.TrackChanged((Node)value);
                    return;
                }

                this.view.NotifyItemValidated(value);
            }

            protected override void OnItemCompleted(IRecord value)
            {
                base.OnItemCompleted(value);
                if (this.view.IsReady())
                {
                    this.TrackChanged((Node)value);
                    return;
                }

                this.view.NotifyItemStatusChanged(value);
            }

            protected override void OnItemFailed(IRecord value)
            {
                base.OnItemFailed(value);
                if (this.view.IsReady())
                {
                    this.TrackChanged((Node)value);
                    return;
                }

                this.view.NotifyItemCompleted(value);
            }

            protected override void OnItemCanceled(IRecord value)
            {
                base.OnItemCanceled(value);
                if (this.view.IsReady())
                {
                    this.TrackChanged((Node)value);
                    return;
                }

                this.view.NotifyItemDeleted(value);
            }

            /// <summary>
            /// Remembers an added record.
            /// </summary>
            private void TrackAdded(Node operation)
            {
                this.added.Append(operation);
            }

            /// <summary>
            /// Remembers a removed record.
            /// </summary>
            private void TrackRemoved(Node operation)
            {
                // A record added and removed within one update cancels out and is reported in
                // neither list.
                if (this.added.Contains(operation))
                {
                    this.added.Remove(operation);
                    return;
                }

                if (!this.removed.Contains(operation))
                {
                    // The record must leave changed first, because the shared slot would otherwise
                    // make the Append to removed fail its assertion.
                    if (this.changed.Contains(operation))
                    {
                        this.changed.Remove(operation);
                    }

                    this.removed.Append(operation);
                }
            }

            /// <summary>
            /// Remembers a changed record.
            /// </summary>
            private void TrackChanged(Node operation)
            {
                // A record added in the same update is reported once, as added. Appending a record
                // that is already in changed is ignored by Append.
                if (!this.added.Contains(operation))
                {
                    this.changed.Append(operation);
                }
            }

            /// <summary>
            /// Reports the remembered changes of the collection.
            /// </summary>
            protected class SchedulerView : TaskNotifierBase
            {
                /// <summary>
                /// Points to the owner collection.
                /// </summary>
                protected readonly SchedulerStore owner;

                /// <summary>
                /// Initializes a new instance.
                /// </summary>
                public SchedulerView(SchedulerStore value)
                {
                    this.owner = value;
                }

                /// <summary>
                /// Reports the changes collected during the update.
                /// </summary>
                protected override void OnUpdateEnded()
                {
                    // The lists are copied and emptied before any notification, so changes made by
                    // handlers are tracked for the next update rather than cleared by this one.
                    base.OnUpdateEnded();
                    ICollection removed = null;
                    ICollection changed = null;
                    ICollection added = null;
                    NodeList removedOperations = this.owner.removed;
                    NodeList changedOperations = this.owner.changed;
                    NodeList addedOperations = this.owner.added;
                    if (removedOperations.Count > 0)
                    {
                        // ArrayList copies through NodeList.CopyTo, giving a snapshot in tracking
                        // order.
                        removed = new ArrayList(removedOperations);
                        removedOperations.Clear();
                    }

                    if (changedOperations.Count > 0)
                    {
                        changed = new ArrayList(changedOperations);
                        changedOperations.Clear();
                    }

                    if (addedOperations.Count > 0)
                    {
                        added = new ArrayList(addedOperations);
                        addedOperations.Clear();
                    }

                    // Changes are reported in the order removed, changed, added. A list with no
                    // records raises no notification.
                    if (removed != null)
                    {
                        this.NotifyCollectionRemoved(removed);
                    }

                    if (changed != null)
                    {
                        this.NotifyCollectionReset(changed);
                    }

                    if (added != null)
                    {
                        this.NotifyCollectionAdded(added);
                    }
                }
            }
        }
    }
}
