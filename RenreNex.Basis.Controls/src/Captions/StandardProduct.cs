/*
 * Shape element whose defaults are a Rectangle shape, a border of width 2 and a fill. Each
 * override supplies one of these defaults to ShapeElement.
 */
using Flows;
using Model;

namespace Captions
{
    public class StandardProduct : ShapeElement
    {
        protected override Margin GetDefaultShape()
        {
            return Margin.Rectangle;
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

        public StandardProduct()
        {
        }
    }
}
