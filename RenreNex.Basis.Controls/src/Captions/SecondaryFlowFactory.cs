/*
 * Provides one shared factory whose CreateElement returns a new ShapeElement on each call, just as
 * PrimaryFlowFactory does.
 */
using Flows;
using Model;

namespace Captions
{
    /// <summary>
    /// Creates the shape of a boundary.
    /// </summary>
    public class SecondaryFlowFactory : ShapeFactory
    {
        public static readonly SecondaryFlowFactory Instance13 = new SecondaryFlowFactory();

        /// <summary>
        /// Protected, so code outside subclasses uses Instance13.
        /// </summary>
        protected SecondaryFlowFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new ShapeElement();
        }
    }
}
