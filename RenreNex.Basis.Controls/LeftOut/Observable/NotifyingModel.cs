/*
 * Model with a label that is copied into its bound item and announced through a label-changed
 * event. SetLabel acts only when the value differs. It pushes the text into the item first, then
 * stores it, then raises the event, so handlers see both the item and the field already updated.
 * The nested LabeledItem likewise ignores equal text and calls f() on a change.
 */
using System;

namespace Observable
{
    public class NotifyingModel : global::Contexts.ModelBase, global::Domains.IBindableObject
    {
        private string label;
        private EventHandler labelChanged;

        protected BindableItem GetItem()
        {
            // Throws InvalidCastException if e() does not return a BindableItem.
            return (BindableItem)e();
        }

        protected global::Contexts.ObservableBase AsObservable()
        {
            return (global::Contexts.ObservableBase)F();
        }

        public string GetLabel()
        {
            return label;
        }

        public void SetLabel(string value)
        {
            // Strings compare by value, so setting "a" twice does nothing the second time, while
            // null to "a" counts as a change. The item must be a LabeledItem, or the cast throws
            // before the field changes or the event fires.
            if (label != value)
            {
                ((LabeledItem)GetItem()).SetText(value);
                label = value;
                OnLabelChanged(EventArgs.Empty);
            }
        }

        public void AddLabelChanged(EventHandler handler)
        {
            labelChanged += handler;
        }

        public void RemoveLabelChanged(EventHandler handler)
        {
            labelChanged -= handler;
        }

        protected virtual void OnLabelChanged(EventArgs e)
        {
            // No event is raised while no handler is registered.
            if (labelChanged != null)
            {
                labelChanged(this, e);
            }
        }

        internal class LabeledItem : BindableItem
        {
            private string text;

            internal string GetText()
            {
                return text;
            }

            internal void SetText(string value)
            {
                // Equal text is ignored, so f() runs only on a real change.
                if (text != value)
                {
                    text = value;
                    f();
                }
            }
        }

        internal class DefaultItem : global::Contexts.ObservableBase
        {
            internal DefaultItem()
            {
                A("}");
            }
        }
    }
}
