/*
 * Abstract node base; the parameterless constructor passes an empty string as the name.
 */
using App.Diagrams.Bases;

namespace App.Diagrams.Links
{
    public abstract class LabeledNodeBase : NodeBase
    {
        public LabeledNodeBase(string name) : base(name)
        {
        }

        protected LabeledNodeBase() : this(string.Empty)
        {
        }
    }
}
