/*
 * LabelFactory whose CreateElement returns a new DefaultLabel on each call; Instance17 is the
 * shared instance.
 */
using Flows;
using Model;

namespace Captions
{
    public class DefaultProvider : LabelFactory
    {
        protected DefaultProvider()
        { }
        public override IShape CreateElement()
        {
            return new DefaultLabel();
        }
        public static readonly DefaultProvider Instance17 = new DefaultProvider();
    }
}
