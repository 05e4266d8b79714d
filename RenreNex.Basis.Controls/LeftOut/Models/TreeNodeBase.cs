/*
 * Abstract data node that only forwards its element to DataNodeBase.
 */
using App.Core;
using Data;

namespace Models
{
    public abstract class TreeNodeBase : DataNodeBase
    {
        protected TreeNodeBase(ElementKey element)
            : base(element)
        {
        }
    }
}
