/*
 * ShuntLayer turns the border on at width 2 and turns fill on, keeping the base default shape. Its
 * factory sits behind a protected constructor, is shared as the static Instance9, and returns a
 * new ShuntLayer from each CreateElement call.
 */
using Flows;
using Model;

namespace Captions
{
    public class ShuntLayer : ShapeElement
    {
        public ShuntLayer()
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

    public class ShuntLayerFactory : ShapeFactory
    {
        public static readonly ShuntLayerFactory Instance9 = new ShuntLayerFactory();

        protected ShuntLayerFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new ShuntLayer();
        }
    }
}
