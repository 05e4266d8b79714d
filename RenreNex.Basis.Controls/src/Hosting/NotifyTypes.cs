/*
 * Declares the Hosting notification contracts: a source with bounds, a count and a handler
 * dictionary; builders that accept or reject listeners and expose a target; listeners that hold a
 * subscription rectangle and can subscribe to a builder; a collection that gathers entries by
 * rectangle, point or numeric range; and small enums. Change, update, listen, pause and resume
 * subscriptions use the standard EventHandler<EventArgs>. Several single-method interfaces each
 * expose one related object: a builder, target, listener, owner sequence, state or context.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;

namespace Hosting
{
    public interface INotifySource
    {
        global::App.Core.RectangleD Bounds();

        int Count();

        System.Collections.IDictionary Handlers();

        void AddChanged(System.EventHandler<EventArgs> handler);

        void RemoveChanged(System.EventHandler<EventArgs> handler);

        void AddUpdated(System.EventHandler<EventArgs> handler);

        void RemoveUpdated(System.EventHandler<EventArgs> handler);
    }

    /// <summary>
    /// Returns a yes/no decision for each source it is given.
    /// </summary>
    public delegate bool NotifyFilter(INotifySource source);

    public interface INotifyBuilder
    {
        /// <summary>
        /// Accept returns bool and Reject returns nothing, so only acceptance reports an outcome to
        /// the caller.
        /// </summary>
        bool Accept(INotifyListener listener);

        void Reject(INotifyListener listener);

        INotifyTarget Sink();
    }

    public interface INotifyTarget
    {
        global::App.Core.PointD Origin();
    }

    public interface INotifyEntry
    {
        INotifyListener Entry();
    }

    /// <summary>
    /// As in the other enums here, lower-case names are distinct members: Off 0, off 1, Info 2,
    /// info 3. The default value is Off.
    /// </summary>
    public enum NotifyLevel
    {
        Off,

        off,

        Info,

        info
    }

    public enum NotifyPriority
    {
        Low,

        low,

        Normal,

        normal
    }

    public interface INotifyOwner
    {
        IStateSequence Owner();
    }

    public interface INotifyChannel
    {
        INotifyState Channel();
    }

    public interface INotifyRoute
    {
        IContextSequence Route();
    }

    public interface INotifyTopic
    {
        INotifyContext Topic();
    }

    public interface INotifyCollection : global::System.Collections.ICollection, global::System.Collections.IEnumerable
    {
        bool Matches(INotifySource source);

        /// <summary>
        /// Each Collect method returns a non-generic IEnumerable whose items must be cast; every
        /// query also takes a NotifyMode, whose only members are Manual (0) and manual (1).
        /// </summary>
        System.Collections.IEnumerable Collect(global::App.Core.RectangleD bounds, NotifyMode mode);

        System.Collections.IEnumerable CollectByKey(global::App.Core.PointD point, NotifyMode mode);

        System.Collections.IEnumerable CollectRange(double start, double end, NotifyMode mode);
    }

    public delegate int NotifyCallback();

    public enum NotifyMode
    {
        Manual,

        manual
    }

    public enum NotifyChange
    {
        Added,

        added,

        Removed,

        removed,

        /// <summary>
        /// Modified has no lower-case twin, so its value is 4, after Added 0, added 1, Removed 2
        /// and removed 3.
        /// </summary>
        Modified
    }

    public enum NotifyScope
    {
        Global,

        global,

        Local,

        local,

        Shared
    }

    public interface INotifyProvider
    {
        INotifyBuilder Provider();
    }

    public interface INotifyListener
    {
        global::App.Core.RectangleD Subscription();

        void AddListened(System.EventHandler<EventArgs> handler);

        void RemoveListened(System.EventHandler<EventArgs> handler);

        void AddPaused(System.EventHandler<EventArgs> handler);

        void RemovePaused(System.EventHandler<EventArgs> handler);

        void AddResumed(System.EventHandler<EventArgs> handler);

        void RemoveResumed(System.EventHandler<EventArgs> handler);

        /// <summary>
        /// IsSubscribed lets a caller check a builder before calling Subscribe on it.
        /// </summary>
        bool IsSubscribed(INotifyBuilder builder);

        void Subscribe(INotifyBuilder builder);
    }

    public interface INotifyHandle
    {
        void Notify(global::App.Core.PointD point);

        BoundsList Handle { get; }

        NotifyPriority Dispatcher { get; }
    }

    public enum NotifyKind
    {
        Plain,

        plain,

        Rich,

        rich,

        Urgent
    }

    public interface INotifyState
    {
        FontInfo Snapshot();

        void Restore(FontInfo font);

        bool IsDirty();
    }

    public interface INotifyContext
    {
        ImageData Context();

        string Label();

        global::App.Adapters.ImageKey Scope();

        global::App.Adapters.ImageTable Mode();

        void SetContext(ImageData context);

        void SetLabel(string label);

        void SetScope(global::App.Adapters.ImageKey scope);

        bool IsEnabled();

        bool IsActive();
    }
}
