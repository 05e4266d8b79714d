/*
 * Provides one shared factory whose CreateElement returns a new ShapeElement on each call.
 */
using Flows;
using Model;

namespace Captions
{
    /// <summary>
    /// Creates the shape of an auxiliary.
    /// </summary>
    public class PrimaryFlowFactory : ShapeFactory
    {
        public static readonly PrimaryFlowFactory Instance11 = new PrimaryFlowFactory();

        /// <summary>
        /// Protected, so code outside subclasses uses Instance11.
        /// </summary>
        protected PrimaryFlowFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new ShapeElement();
        }
    }
}
