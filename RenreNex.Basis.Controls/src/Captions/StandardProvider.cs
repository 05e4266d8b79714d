/*
 * ShapeFactory whose CreateElement returns a new StandardProduct on each call; Instance15 is the
 * shared instance.
 */
using Flows;
using Model;

namespace Captions
{
    public class StandardProvider : ShapeFactory
    {
        protected StandardProvider()
        {}

        public override IShape CreateElement()
        {
            return new StandardProduct();
        }
        public static readonly StandardProvider Instance15 = new StandardProvider();
    }
}
