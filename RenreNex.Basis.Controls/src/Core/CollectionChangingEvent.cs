/*
 * Holds the handlers of a collection-changing event, which take CollectionEventArgs, in two
 * immutable delegate lists. Handlers whose target is an IPropertyChainLink go in _enter and run
 * first, and all others go in _ok. The + and - operators never modify an instance: they return a
 * new one, the same one, or null once both lists are empty. The holder must reassign its field
 * after each change and check it for null before calling Raise.
 */
using System;

namespace Core
{
    /// <summary>
    /// Содержит обработчик события.
    /// </summary>
    public class CollectionChangingEvent
    {
        private readonly RecordRemovedHandler _enter;
        private readonly RecordRemovedHandler _ok;

        private CollectionChangingEvent(RecordRemovedHandler enter, RecordRemovedHandler ok)
        {
            _enter = enter;
            _ok = ok;
        }

        /// <summary>
        /// Комбинирует два обработчика события.
        /// </summary>
        private static CollectionChangingEvent Create(RecordRemovedHandler enter, RecordRemovedHandler ok)
        {
            // This null result lets removing the last handler leave the holder with null again.
            if (enter == null && ok == null)
            {
                return null;
            }
            else
            {
                return new CollectionChangingEvent(enter, ok);
            }
        }

        /// <summary>
        /// Выполняет события.
        /// </summary>
        public void Raise(object sender, CollectionEventArgs e)
        {
            if (_enter != null)
            {
                _enter.Invoke(sender, e);
            }
            // If an _enter handler throws, these handlers do not run.
            if (_ok != null)
            {
                _ok.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Добавляет указанный метод к обработчику.
        /// </summary>
        public static CollectionChangingEvent operator +(CollectionChangingEvent h, RecordRemovedHandler m)
        {
            if (m == null)
            {
                return h;
            }
            else if (h == null)
            {
                // Only targets that are an IPropertyChainLink run in the first list. The rest
                // go in the later list.
                if (m.Target is IPropertyChainLink)
                {
                    return new CollectionChangingEvent(m, null);
                }
                else
                {
                    return new CollectionChangingEvent(null, m);
                }
            }
            else
            {
                // A static method has a null Target, so it fails this test and goes to _ok.
                if (m.Target is IPropertyChainLink)
                {
                    // Adding the same handler twice puts it in _enter twice, and it then runs
                    // twice per Raise.
                    return Create((RecordRemovedHandler)Delegate.Combine(h._enter, m), h._ok);
                }
                else
                {
                    return Create(h._enter, (RecordRemovedHandler)Delegate.Combine(h._ok, m));
                }
            }
        }

        /// <summary>
        /// Удаляет указанный метод из обработчика.
        /// </summary>
        public static CollectionChangingEvent operator -(CollectionChangingEvent h, RecordRemovedHandler m)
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
                // The target must classify the same way as it did at +, because only the list
                // picked here is searched. If m is not found there, Delegate.Remove returns that
                // list unchanged.
                return Create((RecordRemovedHandler)Delegate.Remove(h._enter, m), h._ok);
            }
            else
            {
                // Example: with _ok = a + b and m = b, Create gets a and keeps _enter. If m is not
                // in _ok, the lists stay the same, but a new instance is still returned.
                return Create(h._enter, (RecordRemovedHandler)Delegate.Remove(h._ok, m));
            }
        }
    }
}
