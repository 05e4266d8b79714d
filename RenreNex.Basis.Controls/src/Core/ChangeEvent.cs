/*
 * Keeps the handlers of one change event as two immutable delegate lists, split by whether a
 * handler's target is an IPropertyChainLink, and Raise runs the lists in a fixed order. The + and
 * - operators never change an instance: they return a new one, the same one, or null once both
 * lists are empty. The holder therefore reassigns its field, as in h = h + m, and must check it
 * for null before calling Raise.
 */
using System;

namespace Core
{
    /// <summary>
    /// Содержит пару обработчиков события изменения.
    /// </summary>
    public class ChangeEvent
    {
        private readonly ItemAddedHandler _append;
        private readonly ItemAddedHandler _delete;

        private ChangeEvent(ItemAddedHandler append, ItemAddedHandler delete)
        {
            _append = append;
            _delete = delete;
        }

        /// <summary>
        /// Комбинирует два обработчика события.
        /// </summary>
        private static ChangeEvent Create(ItemAddedHandler append, ItemAddedHandler delete)
        {
            // Both lists empty gives null, so removing the last handler puts the holder back in
            // its no-subscriber state.
            if (append == null && delete == null)
            {
                return null;
            }
            else
            {
                return new ChangeEvent(append, delete);
            }
        }

        /// <summary>
        /// Выполняет события.
        /// </summary>
        public void Raise(object sender, NodeEventArgs e)
        {
            // _append handlers always run before _delete handlers.
            if (_append != null)
            {
                _append.Invoke(sender, e);
            }
            // If a handler in _append throws, this list is not reached.
            if (_delete != null)
            {
                _delete.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Добавляет указанный метод к обработчику.
        /// </summary>
        public static ChangeEvent operator +(ChangeEvent h, ItemAddedHandler m)
        {
            if (m == null)
            {
                return h;
            }
            else if (h == null)
            {
                // Only handlers whose target is an IPropertyChainLink go in the first list. All
                // others run later.
                if (m.Target is IPropertyChainLink)
                {
                    return new ChangeEvent(m, null);
                }
                else
                {
                    return new ChangeEvent(null, m);
                }
            }
            else
            {
                // A static method has a null Target, so it fails this test and goes to _delete.
                if (m.Target is IPropertyChainLink)
                {
                    return Create((ItemAddedHandler)Delegate.Combine(h._append, m), h._delete);
                }
                else
                {
                    // Delegate.Combine appends m even if it is already present, so a handler added
                    // twice runs twice.
                    return Create(h._append, (ItemAddedHandler)Delegate.Combine(h._delete, m));
                }
            }
        }

        /// <summary>
        /// Удаляет указанный метод из обработчика.
        /// </summary>
        public static ChangeEvent operator -(ChangeEvent h, ItemAddedHandler m)
        {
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
                // Delegate.Remove drops the last occurrence of m and returns the list unchanged
                // when m is absent. The target test must give the same answer as it did at +, or m
                // is looked for in the wrong list and stays subscribed.
                return Create((ItemAddedHandler)Delegate.Remove(h._append, m), h._delete);
            }
            else
            {
                return Create(h._append, (ItemAddedHandler)Delegate.Remove(h._delete, m));
            }
        }
    }
}
