/*
 * Keeps one delegate per event key in a lazily created dictionary, keys matching by reference, and
 * raises them with the registry as sender. The raise methods cast the stored delegate to
 * EventHandler or ActionHandler, so each key may only hold the type its raise method expects.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace App.TreeNodes;

public class NavigationEvents {
    public static readonly object ActivatedKey = new();

    public static readonly object DeactivatedKey = new();

    public static readonly object LoadingKey = new();

    public static readonly object LoadedKey = new();

    public static readonly object SavingKey = new();

    public static readonly object SavedKey = new();

    public static readonly object ClosingKey = new();

    public static readonly object ClosedKey = new();

    public static readonly object NavigatingKey = new();

    public static readonly object NavigatedKey = new();

    public static readonly object ChangedKey = new();

    /// <summary>
    /// Accepts any delegate type, but Combine throws if the handler already under the key has a
    /// different type. Returns the dictionary, new when null was passed.
    /// </summary>
    public static IDictionary AddEventHandler(IDictionary handlers, object key, Delegate handler) {
        if (handlers == null) {
            handlers = new ListDictionary();
            handlers.Add(key, handler);
        } else {
            handlers[key] = Delegate.Combine((Delegate)handlers[key], handler);
        }
        return handlers;
    }

    /// <summary>
    /// Removing the last handler stores null, which the raise methods skip.
    /// </summary>
    public static void RemoveEventHandler(IDictionary handlers, object key, Delegate handler) {
        if (handlers != null) {
            handlers[key] = Delegate.Remove((Delegate)handlers[key], handler);
        }
    }

    /// <summary>
    /// Casts to EventHandler, so a key holding an ActionHandler throws here; handlers get
    /// EventArgs.Empty.
    /// </summary>
    public static void RaiseEvent(IDictionary handlers, object key, ItemRegistry sender) {
        if (handlers != null) {
            var handler = (EventHandler)handlers[key];
            if (handler != null) {
                handler(sender, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Builds a NavigatingEventArgs with sender as the registry, from as Node and to as To.
    /// </summary>
    public static void RaiseNavigationEvent(IDictionary handlers, object key, ItemRegistry sender, global::Core.VersionedName from, global::Core.VersionedName to) {
        if (handlers != null) {
            var handler = (ActionHandler)handlers[key];

            if (handler != null) {
                handler(sender, new global::Nodes.NavigatingEventArgs(sender, from, to));
            }
        }
    }
}
