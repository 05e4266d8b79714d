using System.Collections.Generic;
using Domain;

namespace Flows
{
    /// <summary>
    /// The flows linked to a stock, each side in its own order: the inflows on the left, the
    /// outflows on the right.
    /// </summary>
    public class FlowConnections
    {
        private readonly List<IChartElement> inflows = new List<IChartElement>();
        private readonly List<IChartElement> outflows = new List<IChartElement>();

        /// <summary>
        /// The flows of a side, as the stock holds them; any side but the left is the outflows.
        /// </summary>
        public IList<IChartElement> GetFlows(Alignment side)
        {
            return side == Alignment.Left ? inflows : outflows;
        }

        /// <summary>
        /// Links a flow to a side of the stock, after the flows it already has there.
        /// </summary>
        public void Connect(Alignment side, IChartElement flow)
        {
            IList<IChartElement> flows = GetFlows(side);
            if (!flows.Contains(flow))
            {
                flows.Add(flow);
            }
        }

        /// <summary>
        /// Unlinks a flow from the side it is on.
        /// </summary>
        public void Disconnect(Alignment side, IChartElement flow)
        {
            GetFlows(side).Remove(flow);
        }
    }
}
