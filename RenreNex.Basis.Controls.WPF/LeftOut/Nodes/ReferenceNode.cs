namespace Nodes;

/// <summary>
/// Represents a SFM reference.
/// </summary>
public class ReferenceNode : ReferenceNodeBase, RenreNex.Sheets.IPropertySheetProvider
{
    /// <summary>
    /// Gets the shape layer.
    /// </summary>
    public override App.Containers.d ShapeLayer5 => (App.Containers.d)((global::a.s)this).CF()[0];

    /// <summary>
    /// Gets the label layer.
    /// </summary>
    public override Switching.IChannelSource LabelLayer2 => (Switching.IChannelSource)((global::a.s)this).CF()[1];

    /// <inheritdoc/>
    public RenreNex.Sheets.IPropertySheet GetPropertySheet()
    {
        // A new sheet is created on every call, and it subscribes only when Bind runs.
        return new NodePropertySheet(this);
    }

    /// <summary>
    /// Represents a property sheet for the node.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    protected class NodePropertySheet : RenreNex.Diagrams.SFM.Sheets.ReferencePropertySheet
    {
        private readonly ReferenceNodeBase node;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="node">The node to show in the property sheet.</param>
        public NodePropertySheet(ReferenceNodeBase node)
        {
            this.node = node;
        }

        /// <summary>
        /// The shape layer of the node.
        /// </summary>
        protected override App.Containers.d ShapeLayer => this.node.GetShapeLayer();

        /// <summary>
        /// The label layer of the node.
        /// </summary>
        protected override Switching.IChannelSource LabelLayer => this.node.GetLabelLayer();

        /// <inheritdoc/>
        protected override void Bind()
        {
            // These handlers must match the ones removed in Unbind exactly, or the node keeps this
            // sheet alive.
            base.Bind();

            // add the event handlers for referenced path
            this.node.CC().C(this.ReferencedPathChanging);
            this.node.CC().D(this.ReferencedPathChanged);

            // add the event handlers for rectangle
            this.node.AddChanging(this.ReferenceRectangleChanging);
            this.node.AddChanged(this.ReferenceRectangleChanged);
        }

        /// <inheritdoc/>
        protected override void Unbind()
        {
            base.Unbind();

            // remove the event handlers for referenced path
            this.node.CC().c(this.ReferencedPathChanging);
            this.node.CC().d(this.ReferencedPathChanged);

            // remove the event handlers for rectangle
            this.node.RemoveChanging(this.ReferenceRectangleChanging);
            this.node.RemoveChanged(this.ReferenceRectangleChanged);
        }

        /// <summary>
        /// The path event arguments are passed through unchanged, while the other handlers send
        /// EventArgs.Empty.
        /// </summary>
        private void ReferencedPathChanging(object sender, EventArgs e)
        {
            this.OnPropertySheetChanging(e);
        }

        private void ReferencedPathChanged(object sender, EventArgs e)
        {
            this.OnPropertySheetChanged(e);
        }

        private void ReferenceRectangleChanging(StockFlow.Labels.ShapeBase node, global::ShapeParameters.ShapeProperty member)
        {
            this.OnPropertySheetChanging(EventArgs.Empty);
        }

        private void ReferenceRectangleChanged(StockFlow.Labels.ShapeBase node, global::ShapeParameters.ShapeProperty member)
        {
            this.OnPropertySheetChanged(EventArgs.Empty);
        }
    }
}
