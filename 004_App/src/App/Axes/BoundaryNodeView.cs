namespace App.Axes;

using System;
using System.ComponentModel;
using System.Reflection;

using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;

using Abstractions;
using App.Layout;
using Captions;
using Flows;
using Model;
using Presentation;

/// <summary>
/// Boundary node with layers by position: 0 shape, 1 image, 2 description.
/// </summary>
public class BoundaryNodeView : BoundaryNode, IPropertySheetProvider
{
    public BoundaryNodeView(string name)
        : base(name)
    {
    }

    public override ShapeElement GetShapeLayer() => (ShapeElement)((ElementHost)this).Layers()[0];

    public override ImageItem GetImageLayer() => (ImageItem)((ElementHost)this).Layers()[1];

    public override DescribedItem GetDescriptiveLayer() => (DescribedItem)((ElementHost)this).Layers()[2];

    public IPropertySheet GetPropertySheet() => new BoundaryNodeView.NodePropertySheet(this);

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    protected class NodePropertySheet : BoundaryPropertySheet
    {
        private BoundaryNode node;

        public NodePropertySheet(BoundaryNode node)
        {
            this.node = node;
        }

        protected override ShapeElement ShapeLayer => node.GetShapeLayer();

        protected override ImageItem ImageLayer => node.GetImageLayer();

        protected DescribedItem DescriptiveLayer => node.GetDescriptiveLayer();

        [PropertyName("Description")]
        [Category("SFM Boundary")]
        [Description("The boundary description")]
        [TypeConverter(typeof(TextPropertyConverter))]
        public string Description
        {
            // The description is stored on the descriptive layer, not on the node.
            get => DescriptiveLayer.GetDescription();
            set => DescriptiveLayer.SetDescription(value);
        }

        /// <summary>
        /// Each handler added here must be removed in Unbind, or the sheet keeps receiving node
        /// events after it closes.
        /// </summary>
        protected override void Bind()
        {
            base.Bind();
            ((RectangleBase)node).AddValueChanged(new RectangularNodeEventHandler(BoundaryRectangleChanging));
            ((RectangleBase)node).AddStateChanged(new RectangularNodeEventHandler(BoundaryRectangleChanged));
            // The descriptive layer is looked up again here; Unbind must reach the same instance
            // for the removal to work.
            node.GetDescriptiveLayer().AddChanging(new ResizeHandler(DescriptiveLayerChanging));
            node.GetDescriptiveLayer().AddChanged(new ResizeHandler(DescriptiveLayerChanged));
        }

        protected override void Unbind()
        {
            base.Unbind();
            ((RectangleBase)node).RemoveValueChanged(new RectangularNodeEventHandler(BoundaryRectangleChanging));
            node.RemoveStateChanged(new RectangularNodeEventHandler(BoundaryRectangleChanged));
            node.GetDescriptiveLayer().RemoveChanging(new ResizeHandler(DescriptiveLayerChanging));
            node.GetDescriptiveLayer().RemoveChanged(new ResizeHandler(DescriptiveLayerChanged));
        }

        private void BoundaryRectangleChanging(RectangleBase node, Options member) => OnPropertySheetChanging(EventArgs.Empty);

        private void BoundaryRectangleChanged(RectangleBase node, Options member) => OnPropertySheetChanged(EventArgs.Empty);

        /// <summary>
        /// Every descriptive-layer change is forwarded, whatever member changed.
        /// </summary>
        private void DescriptiveLayerChanging(DescribedItem layer, Item member) => OnPropertySheetChanging(EventArgs.Empty);

        private void DescriptiveLayerChanged(DescribedItem layer, Item member) => OnPropertySheetChanged(EventArgs.Empty);
    }
}
