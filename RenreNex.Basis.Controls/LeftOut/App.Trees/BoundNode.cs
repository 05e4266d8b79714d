/*
 * Content node that marks itself active as soon as it is constructed.
 */
using App.Core;

namespace App.Trees
{
    public class BoundNode : ContentNodeBase
    {
        public BoundNode(ElementKey element)
            : base(element)
        {
            this.SetActive(true);
        }
    }
}
