/*
 * Writes one subdomain as an XML element with its id and caption attributes, followed by whatever
 * its content writes inside.
 */
namespace Contracts {
    using System;
    using RenreNex.Lang;
    using System.Xml;
    
    
    public class SubdomainWriter {
        
        /// <summary>A subdomain.</summary>
        protected readonly Model.Domain Subdomain;
        
        public SubdomainWriter(Model.Domain subdomain) {
            this.Subdomain = subdomain;
        }
        
        /// <summary>
        /// Attributes go first because XmlWriter accepts them only before child nodes; the id comes
        /// from the caller, and SubdomainReader.Read rejects any below 1.
        /// </summary>
        public virtual void Write(XmlWriter writer, int subdomainId) {
            writer.WriteStartElement("subdomain");
            writer.WriteAttributeString("id", System.Convert.ToString(subdomainId));
            writer.WriteAttributeString("text-id", this.Subdomain.GetCaption().GetTextId());
            writer.WriteAttributeString("text", this.Subdomain.GetCaption().GetText());
            this.Subdomain.GetContent().WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
