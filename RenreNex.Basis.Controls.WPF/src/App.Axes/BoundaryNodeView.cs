/*
 * Gives a boundary node typed access to its shape, image and description elements. It also
 * supplies a property sheet that exposes the description and turns rectangle and description-layer
 * notifications into property-sheet changing and changed events. Bind adds four handlers after the
 * base binding, and Unbind removes handlers built from the same four methods after the base
 * unbinding.
 */
namespace App.Axes;

using System;
using System.ComponentModel;
using System.Reflection;

using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;

using global::Abstractions;
using App.Layout;
using Captions;
using Flows;
using global::Model;
using Presentation;

public class BoundaryNodeView : BoundaryNode, IPropertySheetProvider
{
    public BoundaryNodeView(string name)
        : base(name)
    {
    }

    /// <summary>
    /// Element order is fixed: 0 is the shape, 1 the image and 2 the description. A different
    /// element type at any of these indexes makes the cast throw.
    /// </summary>
    public override ShapeElement GetShapeLayer() => (ShapeElement)GetElements()[0];

    public override ImageItem GetImageLayer() => (ImageItem)GetElements()[1];

    public override DescribedItem GetDescriptiveLayer() => (DescribedItem)GetElements()[2];

    public IPropertySheet GetPropertySheet() => new BoundaryNodeView.NodePropertySheet(this);

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    protected class NodePropertySheet : BoundaryPropertySheet
    {
        /// <summary>
        /// The sheet keeps the node it was created for and reads every layer through it on each
        /// access, rather than caching the layers.
        /// </summary>
        private BoundaryNode node;

        public NodePropertySheet(BoundaryNode node)
        {
            this.node = node;
        }

        protected override ShapeElement ShapeLayer => node.GetShapeLayer();

        protected override ImageItem ImageLayer => node.GetImageLayer();

        protected DescribedItem DescriptiveLayer => node.GetDescriptiveLayer();

        /// <summary>
        /// Reads and writes go straight to the node's description layer, with no buffering in the
        /// sheet.
        /// </summary>
        [PropertyName("Description")]
        [Category("SFM Boundary")]
        [Description("The boundary description")]
        [TypeConverter(typeof(TextPropertyConverter))]
        public string Description
        {
            get => DescriptiveLayer.GetDescription();
            set => DescriptiveLayer.SetDescription(value);
        }

        protected override void Bind()
        {
            base.Bind();
            ((RectangleBase)(object)node).AddValueChanged(new RectangleChangedEventHandler(BoundaryRectangleChanging));
            ((RectangleBase)(object)node).AddStateChanged(new RectangleChangedEventHandler(BoundaryRectangleChanged));
            node.GetDescriptiveLayer().AddChanging(new ResizeHandler(DescriptiveLayerChanging));
            node.GetDescriptiveLayer().AddChanged(new ResizeHandler(DescriptiveLayerChanged));
        }

        protected override void Unbind()
        {
            base.Unbind();
            ((RectangleBase)(object)node).RemoveValueChanged(new RectangleChangedEventHandler(BoundaryRectangleChanging));
            ((RectangleBase)(object)node).RemoveStateChanged(new RectangleChangedEventHandler(BoundaryRectangleChanged));
            node.GetDescriptiveLayer().RemoveChanging(new ResizeHandler(DescriptiveLayerChanging));
            node.GetDescriptiveLayer().RemoveChanged(new ResizeHandler(DescriptiveLayerChanged));
        }

        /// <summary>
        /// Every rectangle or description-layer notification, whatever member changed, is reported
        /// as a change to the whole sheet.
        /// </summary>
        private void BoundaryRectangleChanging(RectangleBase node, Options member) => OnPropertySheetChanging(EventArgs.Empty);

        private void BoundaryRectangleChanged(RectangleBase node, Options member) => OnPropertySheetChanged(EventArgs.Empty);

        private void DescriptiveLayerChanging(DescribedItem layer, Item member) => OnPropertySheetChanging(EventArgs.Empty);

        private void DescriptiveLayerChanged(DescribedItem layer, Item member) => OnPropertySheetChanged(EventArgs.Empty);
    }
}
