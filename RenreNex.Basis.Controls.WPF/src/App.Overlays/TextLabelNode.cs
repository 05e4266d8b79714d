/*
 * Defines the text label node, whose shape, label and descriptive layers sit at element positions
 * 0, 1 and 2. Its property sheet reads the layers through the node on every access, adds an
 * editable Description, and between Bind and Unbind forwards the node's rectangle value and state
 * events and the descriptive layer's events as sheet changing and changed notifications.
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
    public class TextLabelNode : TextNodeBase, IPropertySheetProvider
    {
        public TextLabelNode(string name) : base(name)
        {
        }

        public override ShapeElement GetShapeLayer()
        {
            // These casts throw if an element is missing or the elements are in another order.
            return (ShapeElement)GetElements()[0];
        }

        public override LabelElement GetLabelLayer()
        {
            return (LabelElement)GetElements()[1];
        }

        public override DescribedItem GetDescriptiveLayer()
        {
            return (DescribedItem)GetElements()[2];
        }

        public IPropertySheet GetPropertySheet()
        {
            // Each call builds a new sheet bound to this node.
            return new NodePropertySheet(this);
        }

        // CLD Text

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : TextPropertySheet
        {
            private readonly TextNodeBase node;

            public NodePropertySheet(TextNodeBase node)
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
                // Both accessors delegate to the descriptive layer, so the sheet keeps no copy of
                // the text.
                get { return DescriptiveLayer.GetDescription(); }
                set { DescriptiveLayer.SetDescription(value); }
            }

            protected override void Bind()
            {
                // Casting through object to RectangleBase compiles regardless of how the static
                // types relate, but at run time it throws unless the node really is a
                // RectangleBase. Value changes map to the sheet's Changing event and state changes
                // to its Changed event.
                base.Bind();
                ((RectangleBase)(object)this.node).AddValueChanged(TextRectangleChanging);
                ((RectangleBase)(object)this.node).AddStateChanged(TextRectangleChanged);
                this.DescriptiveLayer.AddChanging(DescriptiveLayerChanging);
                this.DescriptiveLayer.AddChanged(DescriptiveLayerChanged);
            }

            protected override void Unbind()
            {
                // The same method groups are removed, so unbinding cancels each subscription Bind
                // made.
                base.Unbind();
                ((RectangleBase)(object)this.node).RemoveValueChanged(TextRectangleChanging);
                ((RectangleBase)(object)this.node).RemoveStateChanged(TextRectangleChanged);
                this.DescriptiveLayer.RemoveChanging(DescriptiveLayerChanging);
                this.DescriptiveLayer.RemoveChanged(DescriptiveLayerChanged);
            }

            private void TextRectangleChanging(RectangleBase node, Options member)
            {
                // The sender and member are dropped; the sheet signals only that it is changing.
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void TextRectangleChanged(RectangleBase node, Options member)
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
