/*
 * Shape element whose only override sets its default to no border.
 */
using Flows;

namespace App.Series
{
    public class InertProduct : ShapeElement
    {
        protected override bool GetDefaultBordered()
        {
            return false;
        }

        public InertProduct()
        {
        }
    }
}
