using System;
using System.Collections;
using System.Xml;

namespace Model
{
    /// <summary>
    /// A subdomain of the model: the part that is simulated when the subdomain is chosen. Its
    /// name is the identifier of its caption.
    /// </summary>
    public class Subdomain : Domain
    {
        private readonly Hashtable tags = new Hashtable();
        private bool active = true;

        public Subdomain(App.Views.ViewModelBase content)
            : base(content)
        {
        }

        /// <summary>
        /// Gets the name of the subdomain.
        /// </summary>
        public string GetName()
        {
            return GetCaption().GetTextId();
        }

        /// <summary>
        /// Gets the tags that other objects attach to the subdomain.
        /// </summary>
        public IDictionary GetTags()
        {
            return tags;
        }

        /// <summary>
        /// Tells whether the subdomain is still active, that is, not deactivated.
        /// </summary>
        public bool IsActive()
        {
            return active;
        }

        /// <summary>
        /// Deactivates the subdomain before it leaves the model.
        /// </summary>
        public void Deactivate()
        {
            OnDeactivating(EventArgs.Empty);
            active = false;
            OnDeactivated(EventArgs.Empty);
        }

        protected virtual void OnDeactivating(EventArgs e)
        {
        }

        protected virtual void OnDeactivated(EventArgs e)
        {
        }

        public virtual void LogMessage(string message)
        {
        }

        public virtual void LogMessageWithFlag(string message, bool flag)
        {
        }

        public virtual void LogSeparator()
        {
        }

        public virtual void LogFlag(bool flag)
        {
        }

        /// <summary>
        /// Writes the subdomain with the specified id.
        /// </summary>
        public void WriteXml(XmlWriter writer, int id)
        {
            new Contracts.SubdomainWriter(this).Write(writer, id);
        }

        /// <summary>
        /// Reads the subdomain and returns its id.
        /// </summary>
        public int ReadXml(XmlReader reader)
        {
            return new RenreNex.Domains.SubdomainReader(this).Read(reader);
        }
    }
}
