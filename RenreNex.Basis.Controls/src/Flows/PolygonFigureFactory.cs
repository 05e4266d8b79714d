/*
 * Makes new PolygonFigure instances through the shared Instance and names their kind "Polygon";
 * the constructor is protected, so only subclasses can create other factories.
 */
namespace Flows
{
    /// <summary>
    /// Creates the polygon data of a node.
    /// </summary>
    public class PolygonFigureFactory : Factories.FactoryBase
    {
        public static readonly PolygonFigureFactory Instance = new PolygonFigureFactory();

        protected PolygonFigureFactory()
        {
        }

        public override Model.IShape CreateElement()
        {
            return new PolygonFigure();
        }

        public override string GetDescription()
        {
            return "Polygon";
        }
    }
}
