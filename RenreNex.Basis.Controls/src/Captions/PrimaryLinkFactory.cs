/*
 * Provides one shared factory whose CreateElement returns a new DefaultLabel on each call.
 */
using Flows;
using Model;

namespace Captions
{
    /// <summary>
    /// Creates the label of a boundary.
    /// </summary>
    public class PrimaryLinkFactory : LabelFactory
    {
        public static readonly PrimaryLinkFactory Instance12 = new PrimaryLinkFactory();

        /// <summary>
        /// Protected, so code outside subclasses uses Instance12.
        /// </summary>
        protected PrimaryLinkFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new DefaultLabel();
        }
    }
}
