/*
 * Gives element nodes a handle whose layer order is one fixed value shared by every handle of this
 * kind. CreateElementHandle is the override that builds that handle for the element.
 */
using App.Arrows;

namespace App.Elements
{
    /// <summary>
    /// The base element that creates its own handle.
    /// </summary>
    public abstract class ElementBase : ComponentNode
    {
        public ElementBase(string name)
            : base(name)
        {
        }

        protected override HandleBase CreateElementHandle()
        {
            return new ElementHandle(this);
        }

        protected class ElementHandle : GraphicElement.OffsetLayout
        {
            /// <summary>
            /// Static, so every ElementHandle reports the same order. It is set to 20 once, by the
            /// static constructor, before first use.
            /// </summary>
            private static int layerOrder;

            public ElementHandle(ElementBase element)
                : base(element)
            {
                Owner = element;
            }

            public override int GetLayerOrder()
            {
                return layerOrder;
            }

            static ElementHandle()
            {
                layerOrder = 20;
            }
        }
    }
}
