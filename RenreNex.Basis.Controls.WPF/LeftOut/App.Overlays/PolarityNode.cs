/*
 * Exposes a node built from shape, label and descriptive layers, read from fixed positions 0, 1
 * and 2 of the host's layer list, and supplies a property sheet for it. The sheet reads each layer
 * through the node on every access, adds an editable Description, and between Bind and Unbind
 * relays the node's rectangle events and the descriptive layer's events as sheet-level changing
 * and changed notifications.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Abstractions;
using App.Axes;
using App.Layout;
using Captions;
using Flows;
using Model;
using RenreNex.Diagrams;
using RenreNex.Diagrams.CLD;
using RenreNex.Diagrams.CLD.Sheets;
using RenreNex.Sheets;

namespace App.Overlays
{
    public class PolarityNode : ShapeNodeBase, IPropertySheetProvider
    {
        public override ShapeElement GetShapeLayer()
        {
            // The node is cast to ElementHost to reach its layer list; a list with fewer than
            // three entries, or a layer of another type at these positions, makes these accessors
            // throw.
            return (ShapeElement)((ElementHost)this).GetLayers()[0];
        }

        public override LabelElement GetLabelLayer()
        {
            return (LabelElement)((ElementHost)this).GetLayers()[1];
        }

        public override DescribedItem GetDescriptiveLayer()
        {
            return (DescribedItem)((ElementHost)this).GetLayers()[2];
        }

        public IPropertySheet GetPropertySheet()
        {
            // Each call returns a new sheet bound to this node, so callers never share sheet
            // state.
            return new NodePropertySheet(this);
        }

        // CLD Arrow Polarity

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : PolarityPropertySheet
        {
            public NodePropertySheet(ShapeNodeBase node)
            {
                this.node = node;
            }

            protected override ShapeElement ShapeLayer => this.node.GetShapeLayer();
            protected override LabelElement LabelLayer => this.node.GetLabelLayer();
            protected DescribedItem DescriptiveLayer => this.node.GetDescriptiveLayer();

            [PropertyName("Description")]
            [Category("Label")]
            [Description("The label description")]
            [TypeConverter(typeof(TextPropertyConverter))]
            public string Description
            {
                // Reads and writes go straight to the descriptive layer, so the sheet keeps no
                // copy of the text.
                get { return DescriptiveLayer.GetDescription(); }
                set { DescriptiveLayer.SetDescription(value); }
            }

            protected override void Bind()
            {
                // The base subscriptions come first; then value changes on the node map to the
                // sheet's Changing event and state changes to its Changed event, and the
                // descriptive layer's events map the same way.
                base.Bind();
                ((RectangleBase)this.node).AddValueChanged(PolarityRectangleChanging);
                ((RectangleBase)this.node).AddStateChanged(PolarityRectangleChanged);
                this.DescriptiveLayer.AddChanging(DescriptiveLayerChanging);
                this.DescriptiveLayer.AddChanged(DescriptiveLayerChanged);
            }

            protected override void Unbind()
            {
                // The same method groups are removed, so a sheet that was bound and then unbound
                // leaves no handlers on the node or its layer.
                base.Unbind();
                ((RectangleBase)this.node).RemoveValueChanged(PolarityRectangleChanging);
                ((RectangleBase)this.node).RemoveStateChanged(PolarityRectangleChanged);
                this.DescriptiveLayer.RemoveChanging(DescriptiveLayerChanging);
                this.DescriptiveLayer.RemoveChanged(DescriptiveLayerChanged);
            }

            private void PolarityRectangleChanging(RectangleBase node, Options member)
            {
                // The sender and member are dropped; listeners learn only that something on the
                // sheet is about to change.
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void PolarityRectangleChanged(RectangleBase node, Options member)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }

            private void DescriptiveLayerChanging(DescribedItem layer, Item member)
            {
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void DescriptiveLayerChanged(DescribedItem layer, Item member)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }
        }
    }
}
