/*
 * Saves the partition state as nested XML. Only expanded nodes are written. An expanded and
 * selected node becomes a "selection" element with no children. Any other expanded node becomes an
 * "activation" element holding its children, written recursively. PartitionReader reads back this
 * layout.
 */
using System.Xml;
using Nodes;

namespace Core
{
    internal class PartitionWriter
    {
        /// <summary>
        /// Представляет сохранение описания разбиения.
        /// </summary>
        public static void WritePartition(XmlWriter writer, Partition context)
        {
            writer.WriteStartElement("partition");
            WriteNode(writer, context, context.GetParent());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Представляет сохранение описания разбиения.
        /// </summary>
        private static void WriteNode(XmlWriter writer, Partition context, IStorageProvider node)
        {
            NodeState status = context.GetPartitionState(node);
            // Nodes that are not expanded are left out with their whole subtree, so the reader
            // leaves them untouched.
            if (status.Expanded)
            {
                // A selected node ends the branch: its children are not written even when it can
                // hold some.
                if (status.Selected)
                {
                    writer.WriteStartElement("selection");
                    writer.WriteAttributeString("text-id", VersionedName.SafeDisplay(node.Name()));
                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteStartElement("activation");
                    writer.WriteAttributeString("text-id", VersionedName.SafeDisplay(node.Name()));
                    if (node is INodeSource)
                    {
                        foreach (IStorageProvider subNode in ((INodeSource)node).GetOwner())
                        {
                            WriteNode(writer, context, subNode);
                        }
                    }
                    writer.WriteEndElement();
                }
            }
        }
    }
}
