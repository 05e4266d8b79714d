/*
 * ShapeFactory whose CreateElement returns a new InertProduct on each call; Instance19 is its
 * shared instance.
 */
using Flows;
using Model;

namespace App.Series
{
    public class InertProvider : ShapeFactory
    {
        protected InertProvider()
        { }
        public override IShape CreateElement()
        {
            return new InertProduct();
        }
        public static readonly InertProvider Instance19 = new InertProvider();
    }
}
