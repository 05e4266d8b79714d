/*
 * Abstract auxiliary node whose constructor hands the name to AuxiliaryNodeBase.
 */
namespace SfmNodes;

using Nodes;

using System;

public abstract partial class AuxiliaryNode : AuxiliaryNodeBase
{
    public AuxiliaryNode(String name)
        : base(name)
    {
    }
}
