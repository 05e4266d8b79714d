/*
 * SimpleGate is a CurveShape with no overrides, and SimpleGateFactory's static Instance2 returns a
 * new one from each CreateElement call.
 */
using App.Layout;
using Model;

namespace Captions
{
    public class SimpleGate : CurveShape
    {
        public SimpleGate()
        {
        }
    }

    public class SimpleGateFactory : CurveFactory
    {
        public static readonly SimpleGateFactory Instance2 = new SimpleGateFactory();

        protected SimpleGateFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new SimpleGate();
        }
    }
}
