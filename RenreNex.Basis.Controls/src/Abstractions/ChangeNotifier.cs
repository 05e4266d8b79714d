/*
 * Keeps two lists of handlers, one for change and one for close notifications, which callers join
 * and leave through the add and remove methods. The protected OnChanged and OnClosed raise them,
 * and subclasses can override those to hook in. The stamp is set from NewStamp on construction and
 * on Reset, while CopyFrom takes the other notifier's current stamp instead.
 */
using System;

namespace Abstractions
{
    public partial class ChangeNotifier
    {
        private EventHandler changedHandlers;
        private EventHandler closedHandlers;

        public ChangeNotifier()
        {
            stamp = NewStamp();
        }

        protected virtual void OnChanged(EventArgs e)
        {
            // Raising is skipped when no handler was ever added, or when every added handler has
            // been removed again.
            if (changedHandlers != null)
            {
                changedHandlers(this, e);
            }
        }

        protected virtual void OnClosed(EventArgs e)
        {
            if (closedHandlers != null)
            {
                closedHandlers(this, e);
            }
        }

        public void AddChangedHandler(EventHandler handler)
        {
            changedHandlers += handler;
        }

        public void RemoveChangedHandler(EventHandler handler)
        {
            changedHandlers -= handler;
        }

        public void AddClosedHandler(EventHandler handler)
        {
            closedHandlers += handler;
        }

        public void RemoveClosedHandler(EventHandler handler)
        {
            closedHandlers -= handler;
        }

        public virtual void Reset()
        {
            stamp = NewStamp();
        }

        public virtual void CopyFrom(ChangeNotifier other)
        {
            stamp = other.CurrentStamp();
        }
    }
}
