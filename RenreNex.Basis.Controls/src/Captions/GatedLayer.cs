/*
 * GatedLayer overrides four ShapeElement defaults: an ellipse shape, a border turned on, a border
 * width of 2, and fill turned on. GatedLayerFactory exposes the shared Instance7 behind a
 * protected constructor and builds a new GatedLayer on each CreateElement call.
 */
using Flows;
using Model;

namespace Captions
{
    public class GatedLayer : ShapeElement
    {
        public GatedLayer()
        {
        }

        protected override Margin GetDefaultShape()
        {
            return Margin.Ellipse;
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

    public class GatedLayerFactory : ShapeFactory
    {
        public static readonly GatedLayerFactory Instance7 = new GatedLayerFactory();

        protected GatedLayerFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new GatedLayer();
        }
    }
}
