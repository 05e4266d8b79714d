/*
 * Shape element whose defaults are an Ellipse shape, a border of width 2 and a fill. Each override
 * supplies one of these defaults to ShapeElement.
 */
using Flows;
using Model;

namespace Captions
{
    public class AlternateProduct : ShapeElement
    {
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

        public AlternateProduct()
        {
        }
    }
}
