/*
 * Fills a Model.Domain from a subdomain XML element, the reverse of SubdomainWriter, letting the
 * domain's content read each child element it recognizes.
 */
namespace RenreNex.Domains {
    using System.Text;
    using RenreNex.Lang;
    
    
    public class SubdomainReader {
        
        private static readonly string invalidSubdomainIdMessage;
        
        protected readonly Model.Domain subdomain;
        
        static SubdomainReader() {
            // Loaded once from the class's resources.
            System.Resources.ResourceManager temp_manager = new System.Resources.ResourceManager(typeof(SubdomainReader));
            invalidSubdomainIdMessage = temp_manager.GetString("invalidSubdomainId");
        }
        
        public SubdomainReader(Model.Domain subdomain) {
            this.subdomain = subdomain;
        }
        
        /// <summary>
        /// Reads the subdomain element the reader stands on: the caption from its text-id and
        /// text attributes, then the content from its child elements. Returns the id, which must
        /// be a positive whole number.
        /// </summary>
        public virtual int Read(System.Xml.XmlReader reader) {
            reader.MoveToContent();
            int subdomainId;
            // NumberStyles.None accepts digits only: a missing id, +5, 5 with spaces, 1.0 or a
            // value above int.MaxValue all fail to parse, and 0 fails the check after it.
            if (!int.TryParse(reader.GetAttribute("id"), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out subdomainId) || subdomainId <= 0) {
                throw new System.Xml.XmlException(invalidSubdomainIdMessage);
            }
            this.subdomain.GetCaption().SetTextId(reader.GetAttribute("text-id"));
            this.subdomain.GetCaption().SetText(reader.GetAttribute("text"));
            // An empty element has no end tag, so Read alone steps past it and ReadStartElement is
            // not used.
            if (reader.IsEmptyElement) {
                reader.Read();
                return subdomainId;
            }
            reader.ReadStartElement("subdomain");
            while (reader.MoveToContent() == System.Xml.XmlNodeType.Element) {
                // When ReadXml returns true it must already have moved past the element, since the
                // loop does not advance the reader in that case; false skips the element and its
                // subtree.
                if (!this.subdomain.GetContent().ReadXml(reader)) {
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
            return subdomainId;
        }
    }
}
