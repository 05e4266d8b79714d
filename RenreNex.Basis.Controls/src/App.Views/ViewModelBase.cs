using System;
using System.Xml;

namespace App.Views
{
    /// <summary>
    /// A named model node that is shown through an adapter and that reads and writes its content
    /// as XML.
    /// </summary>
    public abstract class ViewModelBase
    {
        private readonly string name;
        private Observable adapter;
        private EventHandler modelIterationInfoChanged;
        private EventHandler refreshed;

        protected ViewModelBase(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Gets the name of the node.
        /// </summary>
        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Gets the adapter that shows the node, creating it on first use.
        /// </summary>
        public Observable GetAdapter()
        {
            if (adapter == null)
            {
                adapter = CreateAdapter();
            }
            return adapter;
        }

        /// <summary>
        /// Creates the adapter that shows the node.
        /// </summary>
        protected abstract Observable CreateAdapter();

        /// <summary>
        /// Gets a value indicating whether the node cannot be edited.
        /// </summary>
        protected virtual bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Tells whether the node can be edited.
        /// </summary>
        public bool IsEditable()
        {
            return !IsReadOnly;
        }

        public void AddRefreshed(EventHandler handler)
        {
            refreshed += handler;
        }

        public void RemoveRefreshed(EventHandler handler)
        {
            refreshed -= handler;
        }

        /// <summary>
        /// Tells the listeners that the iteration information of the model has changed.
        /// </summary>
        protected void RaiseModelIterationInfoChanged()
        {
            if (modelIterationInfoChanged != null)
            {
                modelIterationInfoChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        public void Refresh()
        {
            OnRefreshed(EventArgs.Empty);
        }

        public virtual void OnRefreshed(EventArgs e)
        {
            if (refreshed != null)
            {
                refreshed(this, e);
            }
        }

        /// <summary>
        /// Resets the components of the node to their defaults.
        /// </summary>
        public virtual void ResetComponents()
        {
        }

        /// <summary>
        /// Writes the content of the node.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
        }

        /// <summary>
        /// Reads one element of the content of the node, if it is one of its own.
        /// </summary>
        public virtual bool ReadXml(XmlReader reader)
        {
            return false;
        }
    }
}
