/*
 * LoopLayer keeps every ShapeElement default, and the shared LoopLayerFactory.Instance6 creates a
 * new one each time CreateElement is called.
 */
using Flows;
using Model;

namespace Captions
{
    public class LoopLayer : ShapeElement
    {
        public LoopLayer()
        {
        }
    }

    public class LoopLayerFactory : ShapeFactory
    {
        public static readonly LoopLayerFactory Instance6 = new LoopLayerFactory();

        protected LoopLayerFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new LoopLayer();
        }
    }
}
