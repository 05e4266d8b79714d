/*
 * Keeps StateHandler delegates in a dictionary keyed by the four static key objects, which match
 * only by reference, and invokes them with an ItemEventArgs for a node.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace App.TreeNodes;

public class ItemEvents {

    public static readonly object InsertedKey = new();

    public static readonly object RemovedKey = new();

    public static readonly object ModifiedKey = new();

    public static readonly object ResetKey = new();

    /// <summary>
    /// Returns the dictionary, which is new when null was passed, so callers must store the result.
    /// A missing key reads as null in the ListDictionary, and Combine turns that into just the new
    /// handler.
    /// </summary>
    public static IDictionary AddItemHandler(IDictionary handlers, object key, StateHandler handler) {
        if (handlers == null) {
            handlers = new ListDictionary();
            handlers.Add(key, handler);
        } else {
            handlers[key] = (StateHandler)Delegate.Combine((StateHandler)handlers[key], handler);
        }
        return handlers;
    }

    public static void RemoveItemHandler(IDictionary handlers, object key, StateHandler handler) {
        if (handlers != null) {
            // Removing the last handler leaves null stored under the key, which RaiseItemEvent
            // treats as no handlers.
            handlers[key] = (StateHandler)Delegate.Remove((StateHandler)handlers[key], handler);
        }
    }

    public static void RaiseItemEvent(IDictionary handlers, object key, object sender, TreeNode node) {
        if (handlers != null) {
            StateHandler handler = (StateHandler)handlers[key];

            if (handler != null) {
                handler(sender, new ItemEventArgs(node));
            }
        }
    }

}
