/*
 * Adds no members of its own: it passes the name through to TextAuxiliaryNode and serves as the
 * base for AuxiliaryNodeView.
 */
namespace Auxiliaries;

using System;

using SfmNodes;

public abstract class LabeledAuxiliaryNode : TextAuxiliaryNode
{
    public LabeledAuxiliaryNode(String name)
        : base(name)
    {
    }
}
