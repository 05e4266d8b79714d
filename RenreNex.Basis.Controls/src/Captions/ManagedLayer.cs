/*
 * ManagedLayer changes three ShapeElement defaults: the border is on, the border width is 2, and
 * fill is on. The base default shape is kept. ManagedLayerFactory hands out new instances from
 * CreateElement through its shared static Instance14.
 */
using Flows;
using Model;

namespace Captions
{
    public class ManagedLayer : ShapeElement
    {
        public ManagedLayer()
        {
        }

        protected override bool GetDefaultBordered()
        {
            return true;
        }

        protected override int GetDefaultBorderWidth()
        {
            return 2;
        }

        protected override bool GetDefaultFilled()
        {
            return true;
        }
    }

    public class ManagedLayerFactory : ShapeFactory
    {
        public static readonly ManagedLayerFactory Instance14 = new ManagedLayerFactory();

        protected ManagedLayerFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new ManagedLayer();
        }
    }
}
