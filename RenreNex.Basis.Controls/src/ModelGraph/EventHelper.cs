/*
 * Stores event handlers in a lazily created dictionary keyed by object identity, and combines,
 * removes and invokes them by key. AddHandler creates a HybridDictionary on first use and returns
 * it, so callers must keep the returned reference; RemoveHandler and Raise do nothing when the
 * dictionary is null. Each overload set covers one delegate family: TermAction, three
 * interchangeable pair delegates, TermAssignHandler with a value and TermHandler with a runnable.
 * A key should hold one delegate type only, since the direct casts in AddHandler, RemoveHandler
 * and the non-pair Raise overloads throw InvalidCastException on a mismatch.
 */
using global::System;
using global::System.Collections;
using global::System.CodeDom.Compiler;

using global::System.Collections.Specialized;

namespace ModelGraph;

public class EventHelper
{
    /// <summary>
    /// With a null dictionary, a new one holding just this handler is created; otherwise the
    /// handler is appended to whatever delegate the key holds. A missing key reads back as null,
    /// and Delegate.Combine with null returns the handler itself, so the first add for a key needs
    /// no special case. Example: adding h1 then h2 under one key stores a single delegate that
    /// calls h1, then h2.
    /// </summary>
    public static global::System.Collections.IDictionary AddHandler(global::System.Collections.IDictionary handlers, object key, TermAction handler)
    {
        if (handlers == null)
        {
            // HybridDictionary starts as a small list and switches to a hash table as the key
            // count grows, which suits owners with few handlers.
            handlers = new global::System.Collections.Specialized.HybridDictionary();

            handlers.Add(key, handler);
        }
        else
        {
            handlers[key] = (TermAction)global::System.Delegate.Combine((TermAction)handlers[key], handler);
        }
        return handlers;
    }

    /// <summary>
    /// The remaining AddHandler overloads repeat that logic for one delegate type each; only the
    /// cast differs.
    /// </summary>
    public static global::System.Collections.IDictionary AddHandler(global::System.Collections.IDictionary handlers, object key, PairAction handler)
    {
        if (handlers == null)
        {
            handlers = new global::System.Collections.Specialized.HybridDictionary();

            handlers.Add(key, handler);
        }
        else
        {
            handlers[key] = (PairAction)global::System.Delegate.Combine((PairAction)handlers[key], handler);
        }
        return handlers;
    }

    public static global::System.Collections.IDictionary AddHandler(global::System.Collections.IDictionary handlers, object key, PairHandler handler)
    {
        if (handlers == null)
        {
            handlers = new global::System.Collections.Specialized.HybridDictionary();

            handlers.Add(key, handler);
        }
        else
        {
            handlers[key] = (PairHandler)global::System.Delegate.Combine((PairHandler)handlers[key], handler);
        }
        return handlers;
    }

    public static global::System.Collections.IDictionary AddHandler(global::System.Collections.IDictionary handlers, object key, PairCallback handler)
    {
        if (handlers == null)
        {
            handlers = new global::System.Collections.Specialized.HybridDictionary();

            handlers.Add(key, handler);
        }
        else
        {
            handlers[key] = (PairCallback)global::System.Delegate.Combine((PairCallback)handlers[key], handler);
        }
        return handlers;
    }

    public static global::System.Collections.IDictionary AddHandler(global::System.Collections.IDictionary handlers, object key, TermAssignHandler handler)
    {
        if (handlers == null)
        {
            handlers = new global::System.Collections.Specialized.HybridDictionary();

            handlers.Add(key, handler);
        }
        else
        {
            handlers[key] = (TermAssignHandler)global::System.Delegate.Combine((TermAssignHandler)handlers[key], handler);
        }
        return handlers;
    }

    public static global::System.Collections.IDictionary AddHandler(global::System.Collections.IDictionary handlers, object key, TermHandler handler)
    {
        if (handlers == null)
        {
            handlers = new global::System.Collections.Specialized.HybridDictionary();

            handlers.Add(key, handler);
        }
        else
        {
            handlers[key] = (TermHandler)global::System.Delegate.Combine((TermHandler)handlers[key], handler);
        }
        return handlers;
    }

    /// <summary>
    /// Removes the last matching occurrence of handler from the key's invocation list. When nothing
    /// is left, or the key was absent, null is written back, so the key stays in the dictionary
    /// with a null value and later Raise calls skip it.
    /// </summary>
    public static void RemoveHandler(global::System.Collections.IDictionary handlers, object key, TermAction handler)
    {
        if (handlers != null)
        {
            handlers[key] = (TermAction)global::System.Delegate.Remove((TermAction)handlers[key], handler);
        }
    }

    /// <summary>
    /// Same removal logic for each remaining delegate type.
    /// </summary>
    public static void RemoveHandler(global::System.Collections.IDictionary handlers, object key, PairAction handler)
    {
        if (handlers != null)
        {
            handlers[key] = (PairAction)global::System.Delegate.Remove((PairAction)handlers[key], handler);
        }
    }

    public static void RemoveHandler(global::System.Collections.IDictionary handlers, object key, PairHandler handler)
    {
        if (handlers != null)
        {
            handlers[key] = (PairHandler)global::System.Delegate.Remove((PairHandler)handlers[key], handler);
        }
    }

    public static void RemoveHandler(global::System.Collections.IDictionary handlers, object key, PairCallback handler)
    {
        if (handlers != null)
        {
            handlers[key] = (PairCallback)global::System.Delegate.Remove((PairCallback)handlers[key], handler);
        }
    }

    public static void RemoveHandler(global::System.Collections.IDictionary handlers, object key, TermAssignHandler handler)
    {
        if (handlers != null)
        {
            handlers[key] = (TermAssignHandler)global::System.Delegate.Remove((TermAssignHandler)handlers[key], handler);
        }
    }

    public static void RemoveHandler(global::System.Collections.IDictionary handlers, object key, TermHandler handler)
    {
        if (handlers != null)
        {
            handlers[key] = (TermHandler)global::System.Delegate.Remove((TermHandler)handlers[key], handler);
        }
    }

    /// <summary>
    /// Invokes every handler combined under the key in the order added; a null dictionary or an
    /// empty key does nothing. An exception from one handler stops the rest of the chain.
    /// </summary>
    public static void Raise(global::System.Collections.IDictionary handlers, object key, object sender, DataUnit unit)
    {
        if (handlers != null)
        {
            TermAction handler = (TermAction)handlers[key];

            if (handler != null)
            {
                handler(sender, unit);
            }
        }
    }

    /// <summary>
    /// A pair key may hold a PairAction, PairHandler or PairCallback; the checks run in that order
    /// and the first match is invoked. A value of any other type, or none, is silently ignored.
    /// </summary>
    public static void Raise(global::System.Collections.IDictionary handlers, object key, object sender, DataUnit unit, DataUnit other)
    {

        if (handlers != null)
        {
            PairAction pairAction;
            PairHandler pairHandler;
            PairCallback pairCallback;

            // Read once as object, so a value of an unexpected type reaches the as-checks instead
            // of failing a cast.
            object handler = handlers[key];

            if ((pairAction = handler as PairAction) != null)
            {
                pairAction(sender, unit, other);
            }
            else if ((pairHandler = handler as PairHandler) != null)
            {
                pairHandler(sender, unit, other);
            }
            else if ((pairCallback = handler as PairCallback) != null)
            {
                pairCallback(sender, unit, other);
            }
        }
    }

    /// <summary>
    /// Passes the extra value through unchanged to every TermAssignHandler under the key.
    /// </summary>
    public static void Raise(global::System.Collections.IDictionary handlers, object key, object sender, DataUnit unit, object value)
    {


        if (handlers != null)
        {
            TermAssignHandler handler = (TermAssignHandler)handlers[key];

            if (handler != null)
            {
                handler(sender, unit, value);
            }
        }
    }

    /// <summary>
    /// Same as the single-unit form, with the runnable forwarded as the third argument.
    /// </summary>
    public static void Raise(global::System.Collections.IDictionary handlers, object key, object sender, DataUnit unit, IRunnable runnable)
    {
        if (handlers != null)
        {
            TermHandler handler = (TermHandler)handlers[key];

            if (handler != null)
            {
                handler(sender, unit, runnable);
            }
        }
    }

    /// <summary>
    /// Each key is a fresh object, so as a dictionary key it equals only itself, and no two keys
    /// collide even though none carries data.
    /// </summary>
    public static readonly object EventKeyAul = new object();

    public static readonly object EventKeyAum = new object();

    public static readonly object EventKeyB = new object();

    public static readonly object EventKeyLowerB = new object();

    public static readonly object EventKeyC = new object();

    public static readonly object EventKeyLowerC = new object();

    public static readonly object EventKeyD = new object();

    public static readonly object EventKeyLowerD = new object();

    public static readonly object EventKeyE = new object();

    public static readonly object EventKeyLowerE = new object();

    public static readonly object EventKeyF = new object();

    public static readonly object EventKeyLowerF = new object();

    public static readonly object EventKeyG = new object();

    public static readonly object EventKeyLowerG = new object();

    public static readonly object EventKeyH = new object();

    public static readonly object EventKeyLowerH = new object();

    public static readonly object EventKeyI = new object();

    public static readonly object EventKeyLowerI = new object();

    public static readonly object EventKeyJ = new object();

    public static readonly object EventKeyLowerJ = new object();

    public static readonly object EventKeyK = new object();

    public static readonly object EventKeyLowerK = new object();

    public static readonly object EventKeyL = new object();

    public static readonly object EventKeyLowerL = new object();

    public static readonly object EventKeyM = new object();

    public static readonly object EventKeyLowerM = new object();

    public static readonly object EventKeyN = new object();

    public static readonly object EventKeyLowerN = new object();

    public static readonly object EventKeyAun = new object();

    public static readonly object EventKeyO = new object();

    public static readonly object EventKeyP2 = new object();

    public static readonly object EventKeyP = new object();

    public static readonly object EventKeyQ2 = new object();

    public static readonly object EventKeyQ = new object();

    public static readonly object EventKeyR2 = new object();

    public static readonly object EventKeyR = new object();

    public static readonly object EventKeyS2 = new object();

    public static readonly object EventKeyS = new object();

    public static readonly object EventKeyT2 = new object();

    public static readonly object EventKeyT = new object();

    public static readonly object EventKeyU2 = new object();

    public static readonly object EventKeyU = new object();
}
