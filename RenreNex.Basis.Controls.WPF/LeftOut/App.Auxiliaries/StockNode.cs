namespace App.Auxiliaries;

using System.ComponentModel;

using RenreNex.Diagrams.SFM.Sheets;

/// <summary>
/// Represents an abstract base class for all stock nodes.
/// </summary>
public abstract class StockNodeBase : Nodes.ObservableNode3
{
    /// <summary>
    /// Handles the change of the stock layer before it happens.
    /// </summary>
    protected virtual void OnStockChanging(global::b.C member)
    {
    }

    /// <summary>
    /// Handles the change of the stock layer after it has happened.
    /// </summary>
    protected virtual void OnStockChanged(global::b.C member)
    {
    }

    /// <summary>
    /// Layer events are passed on to the virtual hooks, so subclasses override OnStockChanging and
    /// OnStockChanged instead of subscribing themselves.
    /// </summary>
    private void StockLayer_Changing(App.Containers.M layer, global::b.C member)
    {
        this.OnStockChanging(member);
    }

    private void StockLayer_Changed(App.Containers.M layer, global::b.C member)
    {
        this.OnStockChanged(member);
    }

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="eqText">The equation text given to the stock node.</param>
    protected StockNodeBase(string eqText) : base(eqText)
    {
        // add event handlers
        this.StockLayer.A(this.StockLayer_Changing);
        // Subscribed in the base constructor, this runs before derived constructors, so StockLayer
        // must be usable by this point.
        this.StockLayer.B(this.StockLayer_Changed);
    }
}

/// <summary>
/// Represents a SFM stock node.
/// </summary>
public partial class StockNode : J, RenreNex.Sheets.IPropertySheetProvider
{
    /// <summary>
    /// Gets the shape layer.
    /// </summary>
    public override App.Containers.d ShapeLayer3 => (App.Containers.d)((global::a.s)this).CF()[0];

    /// <summary>
    /// Gets the image layer.
    /// </summary>
    public override Switching.X ImageLayer3 => (Switching.X)((global::a.s)this).CF()[1];

    /// <summary>
    /// Gets the descriptive layer.
    /// </summary>
    private Switching.V DescriptiveLayer => (Switching.V)((global::a.s)this).CF()[2];

    /// <summary>
    /// Gets the stock layer.
    /// </summary>
    public override App.Containers.M StockLayer => (App.Containers.M)((global::a.s)this).CF()[3];

    /// <inheritdoc/>
    public RenreNex.Sheets.IPropertySheet GetPropertySheet()
    {
        // A new sheet is created on every call.
        return new NodePropertySheet(this);
    }

    /// <inheritdoc/>
    protected override void OnStockChanged(global::b.C member)
    {
        base.OnStockChanged(member);

        // synchronize the stock image with the stock type
        if (member == global::b.C.Type && this.ImageLayer3.D())
        {
            // B and au wrap the image update and take a message, and every B call here is followed
            // by a matching au.
            base.B("Synchronizing the stock image...", true);

            var t = App.Kinds.StockModelDescriptor.Instance;
            // The description and the image both come from the same descriptor for the current
            // type.
            this.SetDescription(t.Describe(this.StockLayer.p()));
            this.ImageLayer3.A(t.A(this.StockLayer.p()));

            base.au();
        }
    }

    /// <inheritdoc/>
    protected override void OnStockTypeChanged(global::a.Q member)
    {
        base.OnStockTypeChanged(member);

        // synchronize the stock type with the stock image
        if (member == global::a.Q.Image && this.ImageLayer3.D())
        {
            base.B("Synchronizing the stock type...", true);

            var t = App.Kinds.StockModelDescriptor.Instance;
            // Setting the type raises the stock events, and OnStockChanged may then push the type
            // back into the image.
            this.StockLayer.A(t.A(this.ImageLayer3.B()));

            base.au();
        }
    }

    /// <summary>
    /// Represents a property sheet for the node.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    protected partial class NodePropertySheet : StockPropertySheet
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="stockNode">The stock node to show in the property sheet.</param>
        public NodePropertySheet(StockNodeBase stockNode)
        {
            this.stockNode = stockNode;
            this.namedNode = stockNode.bp();
        }

        /// <summary>
        /// The shape layer of the node.
        /// </summary>
        protected override App.Containers.d ShapeLayer => this.stockNode.GetShapeLayer();

        /// <summary>
        /// The image layer of the node.
        /// </summary>
        protected override Switching.X ImageLayer => this.stockNode.GetImageLayer();

        /// <summary>
        /// Gets or sets a stock type.
        /// </summary>
        [RenreNex.Sheets.PropertyName("Stock Type")]
        [Category("SFM Stock")]
        [Description("The stock type")]
        public global::b.c StockType
        {
            // Writing the type goes through the stock layer, so its events trigger the image sync
            // in StockNode.
            get { return this.stockNode.StockLayer.p(); }
            set { this.stockNode.StockLayer.A(value); }
        }

        /// <summary>
        /// Gets or sets a stock name.
        /// </summary>
        [RenreNex.Sheets.PropertyName("Stock Name")]
        [Category("SFM Stock")]
        [Description("The stock name")]
        [TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
        public string StockName
        {
            get { return this.namedNode.GetLabelLayer().e(); }
            set { this.namedNode.GetLabelLayer().a(value); }
        }

        /// <summary>
        /// Gets or sets a stock description.
        /// </summary>
        [RenreNex.Sheets.PropertyName("Description")]
        [Category("SFM Stock")]
        [Description("The stock description")]
        [TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
        public string Description
        {
            get { return this.stockNode.GetDescription(); }
            set { this.stockNode.SetDescription(value); }
        }

        /// <inheritdoc/>
        protected override void Bind()
        {
            base.Bind();

            // add the event handlers for stock layer
            var componentLayer = this.stockNode.StockLayer;
            var labelLayer = this.namedNode.GetLabelLayer();
            // Every stock layer change refreshes the sheet, whichever member changed.
            componentLayer.A(this.StockLayerChanging);
            componentLayer.B(this.StockLayerChanged);
            labelLayer.A(this.NameLabelLayerChanging);
            labelLayer.B(this.NameLabelLayerChanged);

            // add the event handlers for stock rectangle
            this.stockNode.AddChanging(this.StockRectangleChanging);
            this.stockNode.AddChanged(this.StockRectangleChanged);

            // add the event handlers for stock description
            this.stockNode.AddDescriptionChanging(this.StockDescriptionChanging);
            this.stockNode.AddDescriptionChanged(this.StockDescriptionChanged);
        }

        /// <inheritdoc/>
        protected override void Unbind()
        {
            base.Unbind();

            // remove the event handlers for stock layer
            var componentLayer = this.stockNode.StockLayer;
            var labelLayer = this.namedNode.GetLabelLayer();
            componentLayer.a(this.StockLayerChanging);
            componentLayer.b(this.StockLayerChanged);
            labelLayer.a(this.NameLabelLayerChanging);
            labelLayer.b(this.NameLabelLayerChanged);

            // remove the event handlers for stock rectangle
            this.stockNode.RemoveChanging(this.StockRectangleChanging);
            this.stockNode.RemoveChanged(this.StockRectangleChanged);

            // remove the event handlers for stock description
            this.stockNode.RemoveDescriptionChanging(this.StockDescriptionChanging);
            this.stockNode.RemoveDescriptionChanged(this.StockDescriptionChanged);
        }

        /// <summary>
        /// Only label changes of this channel mode refresh the sheet, and other label channels are
        /// ignored.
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

        private void StockLayerChanging(App.Containers.M layer, global::b.C member)
        {
            this.OnPropertySheetChanging(EventArgs.Empty);
        }

        private void StockLayerChanged(App.Containers.M layer, global::b.C member)
        {
            this.OnPropertySheetChanged(EventArgs.Empty);
        }

        private void StockRectangleChanging(StockFlow.Labels.ShapeBase node, global::ShapeParameters.ShapeProperty member)
        {
            this.OnPropertySheetChanging(EventArgs.Empty);
        }

        private void StockRectangleChanged(StockFlow.Labels.ShapeBase node, global::ShapeParameters.ShapeProperty member)
        {
            this.OnPropertySheetChanged(EventArgs.Empty);
        }

        private void StockDescriptionChanging(object sender, EventArgs e)
        {
            this.OnPropertySheetChanging(EventArgs.Empty);
        }

        private void StockDescriptionChanged(object sender, EventArgs e)
        {
            this.OnPropertySheetChanged(EventArgs.Empty);
        }
    }
}
