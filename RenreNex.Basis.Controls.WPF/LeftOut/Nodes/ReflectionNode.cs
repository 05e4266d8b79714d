namespace Nodes;

using System.ComponentModel;

/// <summary>
/// Represents a SFM reflection.
/// </summary>
public partial class ReflectionNode : ReflectionNodeBase, RenreNex.Sheets.IPropertySheetProvider
{
    /// <summary>
    /// Gets the shape layer.
    /// </summary>
    public override App.Containers.d ShapeLayer4 => (App.Containers.d)((global::a.s)this).CF()[0];

    /// <summary>
    /// Gets the image layer.
    /// </summary>
    public override Switching.X ImageLayer4 => (Switching.X)((global::a.s)this).CF()[1];

    /// <summary>
    /// Gets the descriptive layer.
    /// </summary>
    public override Switching.V DescriptiveLayer2 => (Switching.V)((global::a.s)this).CF()[2];

    /// <inheritdoc/>
    public RenreNex.Sheets.IPropertySheet GetPropertySheet()
    {
        return new NodePropertySheet(this);
    }

    /// <summary>
    /// Represents a property sheet for the node.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    protected partial class NodePropertySheet : RenreNex.Diagrams.SFM.Sheets.ReflectionPropertySheet
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="reflectionNode">The reflection node to show in the property sheet.</param>
        public NodePropertySheet(App.Elements.ReflectiveNode reflectionNode) : base()
        {
            // memorize the arguments
            this.reflectionNode = reflectionNode;
            // The label and the referenced path come from the node returned by bT, while shape,
            // image and description come from the reflection node itself.
            this.referenceNode = reflectionNode.bT();
        }

        /// <summary>
        /// The shape layer of the node.
        /// </summary>
        protected override App.Containers.d ShapeLayer => this.reflectionNode.GetShapeLayer();

        /// <summary>
        /// The image layer of the node.
        /// </summary>
        protected override Switching.X ImageLayer => this.reflectionNode.GetImageLayer();

        /// <summary>
        /// The descriptive layer of the node.
        /// </summary>
        protected Switching.V DescriptiveLayer => this.reflectionNode.CA();

        /// <summary>
        /// Gets or sets a reference name.
        /// </summary>
        [RenreNex.Sheets.PropertyName("Reference Nickname")]
        [Category("SFM Reference")]
        [Description("The reference nickname")]
        [TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
        public string ReferenceNickname
        {
            // The nickname is stored on the referenced node's label, so editing it here renames
            // that node.
            get { return this.referenceNode.GetLabelLayer().e(); }
            set { this.referenceNode.GetLabelLayer().a(value); }
        }

        /// <summary>
        /// Gets or sets a reference description.
        /// </summary>
        [RenreNex.Sheets.PropertyName("Description")]
        [Category("SFM Reference")]
        [Description("The reference description")]
        [TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
        public string Description
        {
            get { return this.reflectionNode.CA().i(); }
            set { this.reflectionNode.CA().B(value); }
        }

        /// <inheritdoc/>
        protected override void Bind()
        {
            base.Bind();

            // add the event handlers for referenced path
            referenceNode.CC().C(this.ReferencedPathChanging);
            referenceNode.CC().D(this.ReferencedPathChanged);

            // add the event handlers for label
            this.referenceNode.GetLabelLayer().A(this.ReferenceLabelChanging);
            this.referenceNode.GetLabelLayer().B(this.ReferenceLabelChanged);

            // add the event handlers for reflection rectangle
            this.reflectionNode.AddChanging(this.ReflectionRectangleChanging);
            this.reflectionNode.AddChanged(this.ReflectionRectangleChanged);

            // add the event handlers for descriptive layer
            this.reflectionNode.CA().A(this.ReflectionDescriptionChanging);
            this.reflectionNode.CA().B(this.ReflectionDescriptionChanged);
        }

        /// <inheritdoc/>
        protected override void Unbind()
        {
            base.Unbind();

            // remove the event handlers for referenced path
            referenceNode.CC().c(this.ReferencedPathChanging);
            referenceNode.CC().d(this.ReferencedPathChanged);

            // remove the event handlers for label
            this.referenceNode.GetLabelLayer().a(this.ReferenceLabelChanging);
            this.referenceNode.GetLabelLayer().b(this.ReferenceLabelChanged);

            // remove the event handlers for reflection rectangle
            this.reflectionNode.RemoveChanging(this.ReflectionRectangleChanging);
            this.reflectionNode.RemoveChanged(this.ReflectionRectangleChanged);

            // remove the event handlers for descriptive layer
            this.reflectionNode.CA().a(this.ReflectionDescriptionChanging);
            this.reflectionNode.CA().b(this.ReflectionDescriptionChanged);
        }

        private void ReferencedPathChanging(object sender, EventArgs e)
        {
            this.OnPropertySheetChanging(e);
        }

        private void ReferencedPathChanged(object sender, EventArgs e)
        {
            this.OnPropertySheetChanged(e);
        }

        private void ReflectionRectangleChanging(StockFlow.Labels.ShapeBase node, global::ShapeParameters.ShapeProperty member)
        {
            this.OnPropertySheetChanging(EventArgs.Empty);
        }

        private void ReflectionRectangleChanged(StockFlow.Labels.ShapeBase node, global::ShapeParameters.ShapeProperty member)
        {
            this.OnPropertySheetChanged(EventArgs.Empty);
        }

        private void ReflectionDescriptionChanging(Switching.V layer, global::a.N member)
        {
            this.OnPropertySheetChanging(EventArgs.Empty);
        }

        private void ReflectionDescriptionChanged(Switching.V layer, global::a.N member)
        {
            this.OnPropertySheetChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Only label changes of this channel mode refresh the sheet, matching the rate and stock
        /// sheets.
        /// </summary>
        private void ReferenceLabelChanging(Switching.IChannelSource layer, global::Channels.ChannelMode member)
        {
            if (member == global::Channels.ChannelMode.h)
            {
                this.OnPropertySheetChanging(EventArgs.Empty);
            }
        }

        private void ReferenceLabelChanged(Switching.IChannelSource layer, global::Channels.ChannelMode member)
        {
            if (member == global::Channels.ChannelMode.h)
            {
                this.OnPropertySheetChanged(EventArgs.Empty);
            }
        }
    }
}
