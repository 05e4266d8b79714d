/*
 * Exposes a bridge control's element layers through typed accessors: layer 0 is the polygon figure
 * and layer 1 is the flow model, whose observer serves as the flow target. The property sheet it
 * returns reads both layers back through the node on every access.
 */
namespace SfmNodes;

using System.Reflection;

using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;

using App.Axes;
using App.Overlays;
using Contracts;
using Flows;
using Model;

public class FlowNodeView : BridgeControl, IPropertySheetProvider
{
    public override PolygonFigure GetPolygonalLayer() => (PolygonFigure)((ElementHost)this).Layers()[0];

    public override FlowModel GetFlowLayer() => (FlowModel)((ElementHost)this).Layers()[1];

    /// <summary>
    /// Indexes layer 1 directly instead of calling GetFlowLayer; a layer of another type makes the
    /// cast throw.
    /// </summary>
    public override ChangeContext GetFlowTarget() => ((FlowModel)((ElementHost)this).Layers()[1]).Observer();

    /// <summary>
    /// Each call builds a new sheet.
    /// </summary>
    public IPropertySheet GetPropertySheet() => new FlowNodeView.NodePropertySheet(this);

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    protected class NodePropertySheet : FlowPropertySheet
    {
        private FlowNodeBase flowNode;

        public NodePropertySheet(FlowNodeBase flowNode)
        {
            this.flowNode = flowNode;
        }

        protected override PolygonFigure PolygonalLayer => flowNode.GetPolygonalLayer();

        protected override FlowModel FlowLayer => flowNode.GetFlowLayer();
    }
}
