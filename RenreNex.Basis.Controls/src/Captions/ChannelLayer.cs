/*
 * ChannelLayer keeps every ShapeElement default. ChannelLayerFactory is reached through its static
 * Instance4, since its constructor is protected, and returns a new ChannelLayer from each
 * CreateElement call.
 */
using Flows;
using Model;

namespace Captions
{
    public class ChannelLayer : ShapeElement
    {
        public ChannelLayer()
        {
        }
    }

    public class ChannelLayerFactory : ShapeFactory
    {
        public static readonly ChannelLayerFactory Instance4 = new ChannelLayerFactory();

        protected ChannelLayerFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new ChannelLayer();
        }
    }
}
