/*
 * Keeps ItemAddedHandler delegates in two lists so that handlers whose target is an
 * IPropertyChainLink run after all other handlers. The + and - operators never change an instance.
 * Each returns a new one, or null once both lists are empty, so callers keep the result in a field
 * as they would a plain delegate.
 */
using System;

namespace Core
{
    /// <summary>
    /// Содержит пару обработчиков события.
    /// </summary>
    public class ActionEvent
    {
        /// <summary>
        /// Handlers whose target is not an IPropertyChainLink. Raise invokes them first.
        /// </summary>
        private readonly ItemAddedHandler _enter;
        /// <summary>
        /// Handlers whose target is an IPropertyChainLink. Raise invokes them after _enter.
        /// </summary>
        private readonly ItemAddedHandler _ok;

        private ActionEvent(ItemAddedHandler enter, ItemAddedHandler ok)
        {
            _enter = enter;
            _ok = ok;
        }

        /// <summary>
        /// Комбинирует два обработчика события.
        /// </summary>
        private static ActionEvent Create(ItemAddedHandler enter, ItemAddedHandler ok)
        {
            // Returning null when both lists are empty lets a field holding the result go back to
            // null after its last handler is removed.
            if (enter == null && ok == null)
            {
                return null;
            }
            else
            {
                return new ActionEvent(enter, ok);
            }
        }

        /// <summary>
        /// Выполняет события.
        /// </summary>
        public void Raise(object sender, NodeEventArgs e)
        {
            // The order of these two checks sets the running order: every handler in _enter runs
            // before any in _ok. An exception from a handler stops the handlers after it.
            if (_enter != null)
            {
                _enter.Invoke(sender, e);
            }
            if (_ok != null)
            {
                _ok.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Добавляет указанный метод к обработчику.
        /// </summary>
        public static ActionEvent operator +(ActionEvent h, ItemAddedHandler m)
        {
            // A null method changes nothing, so h is returned as it is, even when it is null.
            if (m == null)
            {
                return h;
            }
            else if (h == null)
            {
                // Handlers whose target is an IPropertyChainLink go in the later list. All other
                // handlers go in the first list.
                if (m.Target is IPropertyChainLink)
                {
                    return new ActionEvent(null, m);
                }
                else
                {
                    return new ActionEvent(m, null);
                }
            }
            else
            {
                // Delegate.Combine appends m to the chosen list. Adding the same m twice makes it
                // run twice.
                if (m.Target is IPropertyChainLink)
                {
                    return Create(h._enter, (ItemAddedHandler)Delegate.Combine(h._ok, m));
                }
                else
                {
                    return Create((ItemAddedHandler)Delegate.Combine(h._enter, m), h._ok);
                }
            }
        }

        /// <summary>
        /// Удаляет указанный метод из обработчика.
        /// </summary>
        public static ActionEvent operator -(ActionEvent h, ItemAddedHandler m)
        {
            if (m == null)
            {
                return h;
            }
            else if (h == null)
            {
                // A null instance holds no handlers, so there is nothing to remove.
                return null;
            }
            else if (m.Target is IPropertyChainLink)
            {
                // The list is chosen by the same target test as in +, so m is taken from the list
                // it was added to. Delegate.Remove drops its last occurrence, or does nothing if m
                // is absent. Create turns two emptied lists into null.
                return Create(h._enter, (ItemAddedHandler)Delegate.Remove(h._ok, m));
            }
            else
            {
                return Create((ItemAddedHandler)Delegate.Remove(h._enter, m), h._ok);
            }
        }
    }
}
