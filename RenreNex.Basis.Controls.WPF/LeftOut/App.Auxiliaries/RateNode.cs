namespace App.Auxiliaries;

using System.ComponentModel;

using RenreNex.Diagrams.SFM.Sheets;

/// <summary>
/// Represents a SFM rate node.
/// </summary>
public partial class RateNode : e, RenreNex.Sheets.IPropertySheetProvider
{
    /// <summary>
    /// Gets the shape layer.
    /// </summary>
    public override App.Containers.d ShapeLayer2 => (App.Containers.d)((global::a.s)this).CF()[0];

    /// <summary>
    /// Gets the image layer.
    /// </summary>
    public override Switching.X ImageLayer2 => (Switching.X)((global::a.s)this).CF()[1];

    /// <summary>
    /// Gets the descriptive layer.
    /// </summary>
    private Switching.V DescriptiveLayer => (Switching.V)((global::a.s)this).CF()[2];

    /// <inheritdoc/>
    public RenreNex.Sheets.IPropertySheet GetPropertySheet()
    {
        // A new sheet is created on every call, so each caller gets its own sheet with its own
        // event subscriptions.
        return new NodePropertySheet(this);
    }

    /// <summary>
    /// Represents a property sheet for the node.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    protected partial class NodePropertySheet : RatePropertySheet
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="rateNode">The rate node to show in the property sheet.</param>
        public NodePropertySheet(Nodes.DiagramNodeBase rateNode)
        {
            // The node itself answers the shape, image and description queries, while the named
            // and flow nodes derived from it supply the label and the flow layer.
            this.rateNode = rateNode;
            this.namedNode = rateNode.bp();
            this.flowNode = rateNode.GetStyle();
        }

        /// <summary>
        /// The shape layer of the node.
        /// </summary>
        protected override App.Containers.d ShapeLayer => this.rateNode.GetShapeLayer();

        /// <summary>
        /// The image layer of the node.
        /// </summary>
        protected override Switching.X ImageLayer => this.rateNode.GetImageLayer();

        /// <summary>
        /// The flow layer of the node.
        /// </summary>
        protected App.Containers.K FlowLayer => this.flowNode.bV();

        /// <summary>
        /// The flow layer adapter of the node.
        /// </summary>
        protected B.X FlowAdapter => this.flowNode.bV().z();

        /// <summary>
        /// Gets or sets a valve name.
        /// </summary>
        [Category("SFM Valve")]
        [RenreNex.Sheets.PropertyName("Valve Name")]
        [Description("The valve name")]
        [TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
        public string ValveName
        {
            get { return this.namedNode.GetLabelLayer().e(); }
            set { this.namedNode.GetLabelLayer().a(value); }
        }

        /// <summary>
        /// Gets or sets a valve description.
        /// </summary>
        [Category("SFM Valve")]
        [RenreNex.Sheets.PropertyName("Description")]
        [Description("The valve description")]
        [TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
        public string Description
        {
            get { return this.rateNode.GetDescription(); }
            set { this.rateNode.SetDescription(value); }
        }

        /// <summary>
        /// Gets a value indicating whether the flow is bidirectional.
        /// </summary>
        [RenreNex.Sheets.PropertyName("Bidirectional")]
        [Description("Is the flow bidirectional?")]
        [Category("SFM Flow")]
        public bool IsFlowBidirectional
        {
            // Writes go straight to the flow layer, and the sheet hears of them through the flow
            // handlers registered in Bind.
            get { return this.FlowLayer.p(); }
            set { this.FlowLayer.A(value); }
        }

        /// <summary>
        /// Gets a value indicating whether the flow is inverted.
        /// </summary>
        [RenreNex.Sheets.PropertyName("Inverted")]
        [Description("Is the flow inverted?")]
        [Category("SFM Flow")]
        public bool IsFlowInverted
        {
            get { return this.FlowLayer.Q(); }
            set { this.FlowLayer.a(value); }
        }

        /// <summary>
        /// Gets a value indicating whether the inflow has a high priority.
        /// </summary>
        [Browsable(false)]
        public bool IsInflowPrioritized => this.FlowAdapter.B();

        /// <summary>
        /// Gets a value indicating whether the inflow is specialized.
        /// </summary>
        [Browsable(false)]
        public bool IsInflowSpecialized => this.FlowAdapter.D();

        /// <summary>
        /// Gets a value indicating whether the outflow has a high priority.
        /// </summary>
        [Browsable(false)]
        public bool IsOutflowPrioritized => this.FlowAdapter.a();

        /// <summary>
        /// Gets a value indicating whether the outflow is specialized.
        /// </summary>
        [Browsable(false)]
        public bool IsOutflowSpecialized => this.FlowAdapter.c();

        /// <inheritdoc/>
        protected override void Bind()
        {
            base.Bind();

            // add the event handlers for flow
            App.Containers.K flowLayer = this.flowNode.bV();
            // Unbind must remove exactly these delegates, or the layer keeps this sheet alive and
            // goes on raising its change events.
            flowLayer.A(this.FlowLayerChanging);
            flowLayer.B(this.FlowLayerChanged);

            // add the event handlers for name label
            Switching.IChannelSource labelLayer = this.namedNode.GetLabelLayer();
            labelLayer.A(this.NameLabelLayerChanging);
            labelLayer.B(this.NameLabelLayerChanged);

            // add the event handlers for rate rectangle
            this.rateNode.AddChanging(this.RateRectangleChanging);
            this.rateNode.AddChanged(this.RateRectangleChanged);

            // add the event handlers for rate description
            this.rateNode.AddDescriptionChanging(this.RateDescriptionChanging);
            this.rateNode.AddDescriptionChanged(this.RateDescriptionChanged);
        }

        /// <inheritdoc/>
        protected override void Unbind()
        {
            base.Unbind();

            // remove the event handlers for flow
            App.Containers.K flowLayer = this.flowNode.bV();
            flowLayer.a(this.FlowLayerChanging);
            flowLayer.b(this.FlowLayerChanged);

            // remove the event handlers for name label
            Switching.IChannelSource labelLayer = this.namedNode.GetLabelLayer();
            labelLayer.a(this.NameLabelLayerChanging);
            labelLayer.b(this.NameLabelLayerChanged);

            // remove the event handlers for rate rectangle
            this.rateNode.RemoveChanging(this.RateRectangleChanging);
            this.rateNode.RemoveChanged(this.RateRectangleChanged);

            // remove the event handlers for rate description
            this.rateNode.RemoveDescriptionChanging(this.RateDescriptionChanging);
            this.rateNode.RemoveDescriptionChanged(this.RateDescriptionChanged);
        }

        /// <summary>
        /// Only the two flow members behind the Bidirectional and Inverted properties refresh the
        /// sheet, and other flow changes are ignored.
        /// </summary>
        private void FlowLayerChanging(App.Containers.K layer, B.Z member)
        {
            if (member == B.Z.f || member == B.Z.a)
            {
                this.OnPropertySheetChanging(EventArgs.Empty);
            }
        }

        private void FlowLayerChanged(App.Containers.K layer, B.Z member)
        {
            if (member == B.Z.f || member == B.Z.a)
            {
                this.OnPropertySheetChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only label changes of this channel mode count as a rename, and the other label channels
        /// do not refresh the sheet.
        /// </summary>
        private void NameLabelLayerChanging(Switching.IChannelSource layer, global::Channels.ChannelMode member)
        {
            if (member == global::Channels.ChannelMode.h)
            {
                this.OnPropertySheetChanging(EventArgs.Empty);
            }
        }

        private void NameLabelLayerChanged(Switching.IChannelSource layer, global::Channels.ChannelMode member)
        {
            if (member == global::Channels.ChannelMode.h)
            {
                this.OnPropertySheetChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Every shape property change refreshes the sheet, whichever member changed.
        /// </summary>
        private void RateRectangleChanging(StockFlow.Labels.ShapeBase node, global::ShapeParameters.ShapeProperty member)
        {
            this.OnPropertySheetChanging(EventArgs.Empty);
        }

        private void RateRectangleChanged(StockFlow.Labels.ShapeBase node, global::ShapeParameters.ShapeProperty member)
        {
            this.OnPropertySheetChanged(EventArgs.Empty);
        }

        private void RateDescriptionChanging(object sender, EventArgs e)
        {
            this.OnPropertySheetChanging(EventArgs.Empty);
        }

        private void RateDescriptionChanged(object sender, EventArgs e)
        {
            this.OnPropertySheetChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Represents a base class for all node indicators.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    protected abstract class NodePropertyIndicator : RenreNex.Sheets.PropertyIndicator
    {
        /// <summary>
        /// Represents an indicator for the IsInflowPrioritized property.
        /// </summary>
        public class IsInflowPrioritized : NodePropertyIndicator
        {
            /// <inheritdoc/>
            public override bool Indicate(object value)
            {
                // The value is expected to be this node's own sheet, and any other object makes
                // the cast throw.
                return ((NodePropertySheet)value).IsInflowPrioritized;
            }
        }

        /// <summary>
        /// Represents an indicator for the IsInflowSpecialized property.
        /// </summary>
        public class IsInflowSpecialized : NodePropertyIndicator
        {
            /// <inheritdoc/>
            public override bool Indicate(object value)
            {
                return ((NodePropertySheet)value).IsInflowSpecialized;
            }
        }

        /// <summary>
        /// Represents an indicator for the IsOutflowPrioritized property.
        /// </summary>
        public class IsOutflowPrioritized : NodePropertyIndicator
        {
            /// <inheritdoc/>
            public override bool Indicate(object value)
            {
                return ((NodePropertySheet)value).IsOutflowPrioritized;
            }
        }

        /// <summary>
        /// Represents an indicator for the IsOutflowSpecialized property.
        /// </summary>
        public class IsOutflowSpecialized : NodePropertyIndicator
        {
            /// <inheritdoc/>
            public override bool Indicate(object value)
            {
                return ((NodePropertySheet)value).IsOutflowSpecialized;
            }
        }
    }
}
