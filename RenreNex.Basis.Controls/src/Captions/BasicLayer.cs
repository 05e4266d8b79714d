/*
 * BasicLayer is a polygon figure that defaults to three sides and an interior weight of 1. Its
 * factory is reached through the shared static Instance and builds a new BasicLayer on every
 * CreateElement call.
 */
using Flows;
using Model;

namespace Captions
{
    public class BasicLayer : PolygonFigure
    {
        public BasicLayer()
        {
        }

        protected override int GetDefaultSides()
        {
            return 3;
        }

        protected override int GetDefaultInteriorWeight()
        {
            return 1;
        }
    }

    public class BasicLayerFactory : PolygonFigureFactory
    {
        public static readonly BasicLayerFactory Instance = new BasicLayerFactory();

        protected BasicLayerFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new BasicLayer();
        }
    }
}
