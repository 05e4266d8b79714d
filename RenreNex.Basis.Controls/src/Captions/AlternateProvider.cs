/*
 * ShapeFactory whose CreateElement returns a new AlternateProduct on each call; Instance16 is the
 * shared instance.
 */
using Flows;
using Model;

namespace Captions
{
    public class AlternateProvider : ShapeFactory
    {
        protected AlternateProvider()
        { }
        public override IShape CreateElement()
        {
            return new AlternateProduct();
        }
        public static readonly AlternateProvider Instance16 = new AlternateProvider();
    }
}
