/*
 * Holds the handlers of a collection-changed event, which take CollectionEventArgs, in two
 * immutable delegate lists. Handlers whose target is an IPropertyChainLink go in _delete and all
 * others go in _append, and Raise runs _append first. The + and - operators return a new instance,
 * the same one, or null when both lists end up empty. The holder therefore reassigns its field and
 * checks it for null before raising.
 */
using System;

namespace Core
{
    /// <summary>
    /// Содержит обработчик события.
    /// </summary>
    public class CollectionChangedEvent
    {
        private readonly RecordRemovedHandler _append;
        private readonly RecordRemovedHandler _delete;

        private CollectionChangedEvent(RecordRemovedHandler append, RecordRemovedHandler delete)
        {
            _append = append;
            _delete = delete;
        }

        /// <summary>
        /// Комбинирует два обработчика события.
        /// </summary>
        private static CollectionChangedEvent Create(RecordRemovedHandler append, RecordRemovedHandler delete)
        {
            // Returning null instead of an empty instance keeps "no subscribers" as a single state
            // that callers can test with a null check.
            if (append == null && delete == null)
            {
                return null;
            }
            else
            {
                return new CollectionChangedEvent(append, delete);
            }
        }

        /// <summary>
        /// Выполняет события.
        /// </summary>
        public void Raise(object sender, CollectionEventArgs e)
        {
            // _append runs first, then _delete.
            if (_append != null)
            {
                _append.Invoke(sender, e);
            }
            // An exception from an _append handler stops Raise before these handlers run.
            if (_delete != null)
            {
                _delete.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Добавляет указанный метод к обработчику.
        /// </summary>
        public static CollectionChangedEvent operator +(CollectionChangedEvent h, RecordRemovedHandler m)
        {
            if (m == null)
            {
                return h;
            }
            else if (h == null)
            {
                // Only targets that are an IPropertyChainLink go in the later list. The default
                // is the first list.
                if (m.Target is IPropertyChainLink)
                {
                    return new CollectionChangedEvent(null, m);
                }
                else
                {
                    return new CollectionChangedEvent(m, null);
                }
            }
            else
            {
                // A static handler has a null Target, so it fails this test and lands in _append.
                if (m.Target is IPropertyChainLink)
                {
                    // Combine appends at the end, so handlers within _delete run in subscription
                    // order.
                    return Create(h._append, (RecordRemovedHandler)Delegate.Combine(h._delete, m));
                }
                else
                {
                    return Create((RecordRemovedHandler)Delegate.Combine(h._append, m), h._delete);
                }
            }
        }

        /// <summary>
        /// Удаляет указанный метод из обработчика.
        /// </summary>
        public static CollectionChangedEvent operator -(CollectionChangedEvent h, RecordRemovedHandler m)
        {
            // A null m returns h as it is, even when h is itself null.
            if (m == null)
            {
                return h;
            }
            else if (h == null)
            {
                return null;
            }
            else if (m.Target is IPropertyChainLink)
            {
                // Example: with _delete = a + b and m = a, Create gets b and keeps _append. If
                // _delete were just a and _append were null, Create would return null.
                return Create(h._append, (RecordRemovedHandler)Delegate.Remove(h._delete, m));
            }
            else
            {
                return Create((RecordRemovedHandler)Delegate.Remove(h._append, m), h._delete);
            }
        }
    }
}
