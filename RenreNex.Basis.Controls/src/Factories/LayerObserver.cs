using System;

namespace Factories
{
    /// <summary>
    /// A view that observes an element while it is active, through bindings that read and write
    /// the element's values.
    /// </summary>
    public abstract class LayerObserver : Model.ShapeView
    {
        /// <summary>
        /// The observed element.
        /// </summary>
        protected readonly ElementBase element;

        protected LayerObserver(ElementBase element)
        {
            this.element = element;
        }

        /// <summary>
        /// Gets the observed element.
        /// </summary>
        public ElementBase GetElement()
        {
            return element;
        }

        /// <summary>
        /// A value of the observed element, as shown by a control.
        /// </summary>
        public abstract class Binding
        {
            private readonly LayerObserver owner;
            private EventHandler changed;
            private int updating;

            protected Binding(LayerObserver owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Gets the observed element.
            /// </summary>
            protected ElementBase GetOwner()
            {
                return owner.element;
            }

            /// <summary>
            /// Adds a handler told when the value shown by the binding changes.
            /// </summary>
            public virtual void AddChangeListener(EventHandler handler)
            {
                changed += handler;
            }

            public virtual void RemoveChangeListener(EventHandler handler)
            {
                changed -= handler;
            }

            public abstract bool IsEnabled();

            public abstract object GetValue();

            /// <summary>
            /// Writes a value to the element; a read-only binding refuses it.
            /// </summary>
            public virtual void SetValue(object value)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Tells whether the binding is writing to the element now.
            /// </summary>
            public bool IsUpdating()
            {
                return updating > 0;
            }

            protected void BeginUpdate()
            {
                updating++;
            }

            protected void EndUpdate()
            {
                updating--;
            }

            /// <summary>
            /// Tells the controls showing the value that whether it can be edited has changed.
            /// </summary>
            public void RefreshEnabled()
            {
                Refresh();
            }

            /// <summary>
            /// Tells the controls showing the value that it has changed.
            /// </summary>
            public void Refresh()
            {
                if (changed != null)
                {
                    changed(this, EventArgs.Empty);
                }
            }
        }
    }
}
