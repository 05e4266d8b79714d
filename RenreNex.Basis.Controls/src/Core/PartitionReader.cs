/*
 * Restores which nodes are selected and which are descended into from a "partition" element, the
 * nesting that PartitionWriter produces. Reading starts at the parent node that context returns.
 * At that root the text-id of each direct child is compared with the node's own name. Below the
 * root, names are looked up among the children of the current node. Each matching "activation"
 * recurses one level down the XML and the tree together. Elements that match no node, or that sit
 * below a non-matching activation, are read past and ignored.
 */
using System.Xml;
using Nodes;

namespace Core
{
    internal class PartitionReader
    {
        /// <summary>
        /// Представляет загрузку описания разбиения.
        /// </summary>
        public static bool TryReadPartition(XmlReader reader, Partition context)
        {
            // If the element is not "partition", false is returned and no child elements are read.
            if (reader.IsStartElement("partition"))
            {
                context.NotifyMessage("Reading the name partition");
                context.IsNotSuspended();
                ReadPartition(reader, context, context.GetParent());
                context.NotifyEmpty();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Представляет загрузку описания разбиения.
        /// </summary>
        private static void ReadPartition(XmlReader reader, Partition context, IStorageProvider node)
        {
            if (!reader.IsEmptyElement)
            {
                // The loop stops at the first node no deeper than the starting element, which is
                // its end tag, so each call consumes exactly its own subtree.
                int d = reader.Depth;
                while (reader.Read() && reader.Depth > d)
                {
                    // Only direct children are handled here. Deeper nodes are read by a recursive
                    // call or, when no call was made, are skipped by this check.
                    if (reader.Depth == d + 1)
                    {
                        if (reader.IsStartElement("selection"))
                        {
                            if (node.Name() == ReadTextId(reader))
                            {
                                context.Select(node);
                            }
                        }
                        else if (reader.IsStartElement("activation") && node.Name() == ReadTextId(reader) && node is INodeSource)
                        {
                            // The static type INodeSource selects the other overload, which looks
                            // names up among children instead of comparing with the root.
                            ReadPartition(reader, context, node as INodeSource);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Представляет загрузку описания разбиения.
        /// </summary>
        private static void ReadPartition(XmlReader reader, Partition context, INodeSource node)
        {
            if (!reader.IsEmptyElement)
            {
                int d = reader.Depth;
                while (reader.Read() && reader.Depth > d)
                {
                    if (reader.Depth == d + 1)
                    {
                        if (reader.IsStartElement("selection"))
                        {
                            // A name that is not found among the children gives null, and that
                            // selection is ignored.
                            IStorageProvider subNode = node.GetOwner().GetItem(ReadTextId(reader));
                            if (subNode != null)
                            {
                                context.Select(subNode);
                            }
                        }
                        else if (reader.IsStartElement("activation"))
                        {
                            IStorageProvider subNode = node.GetOwner().GetItem(ReadTextId(reader));
                            // Only children that can hold children of their own are descended
                            // into. For any other child, the subtree is skipped by the depth
                            // check.
                            if (subNode is INodeSource)
                            {
                                ReadPartition(reader, context, subNode as INodeSource);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает текстовый идентификатор элемента.
        /// </summary>
        private static VersionedName ReadTextId(XmlReader reader)
        {
            return VersionedName.Parse(reader.GetAttribute("text-id"));
        }
    }
}
