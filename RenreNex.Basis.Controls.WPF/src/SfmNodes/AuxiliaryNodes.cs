/*
 * Two abstract links in the auxiliary node chain, SizedAuxiliaryNode over AuxiliaryNode and
 * TextAuxiliaryNode over that, each only passing the name down to its base.
 */
namespace SfmNodes;

using System;

public abstract class SizedAuxiliaryNode : AuxiliaryNode
{
    public SizedAuxiliaryNode(String name)
        : base(name)
    {
    }
}

public abstract class TextAuxiliaryNode : SizedAuxiliaryNode
{
    public TextAuxiliaryNode(String name)
        : base(name)
    {
    }
}
