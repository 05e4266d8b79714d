using System;
using System.Reflection;

namespace RenreNex.Sheets
{
    /// <summary>
    /// The properties of a diagram element, as a property grid shows them. The sheet binds to
    /// the element's layers while someone listens to its change events, and tells them of every
    /// change of the element.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class PropertySheet : IPropertySheet
    {
        private EventHandler changing;
        private EventHandler changed;
        private EventHandler restructuring;
        private EventHandler restructured;
        private int listenerCount;

        protected PropertySheet()
        {
        }

        public event EventHandler PropertySheetChanging
        {
            add { AddListener(); changing += value; }
            remove { changing -= value; RemoveListener(); }
        }

        public event EventHandler PropertySheetChanged
        {
            add { AddListener(); changed += value; }
            remove { changed -= value; RemoveListener(); }
        }

        public event EventHandler PropertySheetRestructuring
        {
            add { restructuring += value; }
            remove { restructuring -= value; }
        }

        public event EventHandler PropertySheetRestructured
        {
            add { restructured += value; }
            remove { restructured -= value; }
        }

        /// <summary>
        /// Gets the name of the object whose properties the sheet shows.
        /// </summary>
        public virtual string GetObjectName()
        {
            return GetType().Name;
        }

        private void AddListener()
        {
            if (listenerCount++ == 0)
            {
                Bind();
            }
        }

        private void RemoveListener()
        {
            if (--listenerCount == 0)
            {
                Unbind();
            }
        }

        /// <summary>
        /// Starts following the element's layers.
        /// </summary>
        protected virtual void Bind()
        {
        }

        /// <summary>
        /// Stops following the element's layers.
        /// </summary>
        protected virtual void Unbind()
        {
        }

        protected virtual void OnPropertySheetChanging(EventArgs e)
        {
            if (changing != null)
            {
                changing(this, e);
            }
        }

        protected virtual void OnPropertySheetChanged(EventArgs e)
        {
            if (changed != null)
            {
                changed(this, e);
            }
        }

        protected virtual void OnPropertySheetRestructuring(EventArgs e)
        {
            if (restructuring != null)
            {
                restructuring(this, e);
            }
        }

        protected virtual void OnPropertySheetRestructured(EventArgs e)
        {
            if (restructured != null)
            {
                restructured(this, e);
            }
        }
    }
}
