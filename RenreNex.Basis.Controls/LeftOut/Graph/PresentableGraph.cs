using System;
using System.Xml;
using Editing;

namespace Graph
{
    /// <summary>
    /// Represents the saved state of the node flag.
    /// </summary>
    [Serializable]
    public partial class PresentableGraph : Operation
    {
        /// <summary>
        /// Sets the saved flag on the node registered in the context.
        /// </summary>
        public override void Apply(A.Context context, A.IEditContext editContext)
        {
            ((Editing.GraphNode)context.Elements[tagId]).SetEnabledFlag(isIrreversible);
        }

        /// <summary>
        /// Saves the object in the XML writer.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            // The element carries the node label in the guid attribute and the flag as text,
            // written in the invariant form "true" or "false".
            writer.WriteStartElement("graph-presentable");
            writer.WriteAttributeString("guid", tagId);
            writer.WriteString(isIrreversible ? "true" : "false");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Gets the template of the operation.
        /// </summary>
        public override A.EditNode Kind
        {
            get
            {
                // Returns the same shared template as SharedKind, so every instance reports one
                // kind.
                return template;
            }
        }

        /// <summary>
        /// Gets the template shared by all operations of this kind.
        /// </summary>
        public static A.EditNode SharedKind
        {
            get
            {
                return template;
            }
        }
    }
}
