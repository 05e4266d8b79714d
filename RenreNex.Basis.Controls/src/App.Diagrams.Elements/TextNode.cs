/*
 * Gives a labeled text node its shape, label and description layers, taken by fixed index 0, 1 and
 * 2 from the layer list, and a property sheet over them. The sheet publishes the description text
 * as an editable Description property. Between Bind and Unbind, it turns rectangle and
 * description-layer notifications into sheet changing and changed events.
 */
using System;
using System.ComponentModel;
using System.Reflection;

using Adapters;
using ValueSource = Adapters.ValueSource;
using App.Diagrams.Links;
using App.Selection;
using Collections;
using Modifications;
using RenreNex.Diagrams.CLD.Sheets;
using RenreNex.Sheets;

namespace App.Diagrams.Elements
{
    public class TextNode : LabeledNodeBase, IPropertySheetProvider
    {
        // ShapeLayer Property
        public override ShapeLayer GetShapeLayer()
        {
            // The cast throws InvalidCastException if the layer stored at index 0 is not a
            // ShapeLayer; the other two getters rely on the same fixed order.
            return (ShapeLayer)GetLayers()[0];
        }

        // LabelLayer Property
        public override LabelLayer GetLabelLayer()
        {
            return (LabelLayer)GetLayers()[1];
        }

        // DescriptiveLayer Property
        public override DescriptionLayer GetTextDescriptionLayer()
        {
            return (DescriptionLayer)GetLayers()[2];
        }

        // Get the property sheet
        public IPropertySheet GetPropertySheet()
        {
            // A new sheet is made per call, with this node passed as its LabeledNodeBase.
            return new NodePropertySheet(this);
        }

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : TextPropertySheet
        {
            private readonly LabeledNodeBase node;

            public NodePropertySheet(LabeledNodeBase node)
            {
                this.node = node;
            }

            protected override ShapeLayer ShapeLayer
            {
                get { return node.GetShapeLayer(); }
            }

            protected override LabelLayer LabelLayer
            {
                get { return node.GetLabelLayer(); }
            }

            protected DescriptionLayer DescriptiveLayer
            {
                // Read through the node each time, so Bind and Unbind reach whatever layer is at
                // index 2 when they run.
                get { return node.GetTextDescriptionLayer(); }
            }

            [PropertyName("Description")]
            [Category("Label")]
            [Description("The label description")]
            [TypeConverter(typeof(TextPropertyConverter))]
            public string Description
            {
                // Reads and writes go straight to the layer; the sheet keeps no copy of the text.
                get { return DescriptiveLayer.GetText(); }
                set { DescriptiveLayer.SetText(value); }
            }

            protected override void Bind()
            {
                base.Bind();
                node.AddChanging(new RectangleChangedHandler(TextRectangleChanging));
                node.AddChanged(new RectangleChangedHandler(TextRectangleChanged));
                DescriptiveLayer.AddChanging(new NodeHandler(DescriptiveLayerChanging));
                DescriptiveLayer.AddChanged(new NodeHandler(DescriptiveLayerChanged));
            }

            protected override void Unbind()
            {
                base.Unbind();
                // Removal uses new delegate instances; they equal the added ones because .NET
                // delegate equality compares target and method.
                node.RemoveChanging(new RectangleChangedHandler(TextRectangleChanging));
                node.RemoveChanged(new RectangleChangedHandler(TextRectangleChanged));
                DescriptiveLayer.RemoveChanging(new NodeHandler(DescriptiveLayerChanging));
                DescriptiveLayer.RemoveChanged(new NodeHandler(DescriptiveLayerChanged));
            }

            /// <summary>
            /// Arguments are not looked at; every rectangle or description change maps to the same
            /// sheet-wide event.
            /// </summary>
            private void TextRectangleChanging(ValueSource node, BorderFlags member)
            {
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void TextRectangleChanged(ValueSource node, BorderFlags member)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }

            private void DescriptiveLayerChanging(DescriptionLayer layer, FlowKind member)
            {
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void DescriptiveLayerChanged(DescriptionLayer layer, FlowKind member)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }
        }
    }
}
