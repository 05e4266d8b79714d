/*
 * A do-nothing counterpart to FlowLayer: both submit methods accept an Orientation member and
 * ignore it.
 */
using Contracts;
using Factories;

namespace Flows
{
    public class NullFlowLayer : LayerObserver
    {
        public NullFlowLayer(FlowModel model) : base(model)
        {
        }

        public void Submit(Orientation member)
        {
        }

        public void SubmitInverse(Orientation member)
        {
        }
    }
}
