using System;
using System.Xml;
using Editing;
using EventHandlers;

namespace Graph
{
    /// <summary>
    /// Represents the addition or removal of the relation between two nodes.
    /// </summary>
    [Serializable]
    public partial class RelationOperation : Operation
    {
        /// <summary>
        /// Applies the change of the relation to the nodes registered in the context.
        /// </summary>
        public override void Apply(A.Context context, A.IEditContext editContext)
        {
            // Uses the same level checks as the undoable edit, so a replayed operation throws at
            // the wrong level instead of changing links.
            if (innerTypeVar == (editContext.Tag == 1))
            {
                throw new Exception("Illegal inner level");
            }
            if (outerTypeVar != (editContext.Tag == 1))
            {
                throw new Exception("Illegal outer level");
            }
            if (RelationHelpers.IsPresent(editContext, innerRelationshipVar, context)
                && RelationHelpers.IsPresent(editContext, outerRelationshipVar, context))
            {
                GraphNode2 source = (GraphNode2)context.Elements[innerRelationshipVar];
                GraphNode2 target = (GraphNode2)context.Elements[outerRelationshipVar];
                // The linker is rebuilt from the saved names and direction, so removal relies on
                // value equality of linkers.
                a.EdgeLinker linker = new a.EdgeLinker(tag, source, target);
                if (operat.Tag == 1)
                {
                    source.Links.Remove(linker);
                }
                else
                {
                    source.Links.Add(linker);
                }
            }
        }

        /// <summary>
        /// Saves the object in the XML writer.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("op");
            writer.WriteAttributeString("name", OperationName);
            // Tag 1 is written as RemoveRelation and every other kind as AddRelation, keeping the
            // same split as Apply.
            writer.WriteAttributeString("op", operat.Tag == 1 ? "RemoveRelation" : "AddRelation");
            // XmlConvert writes the flags as lowercase "true" or "false", independent of culture.
            writer.WriteAttributeString("inner", XmlConvert.ToString(innerTypeVar));
            writer.WriteAttributeString("outer", XmlConvert.ToString(outerTypeVar));
            a.Serializer.WriteLink(writer, innerRelationshipVar, outerRelationshipVar, tag);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Gets the template of the operation.
        /// </summary>
        public override A.EditNode Kind
        {
            get
            {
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
