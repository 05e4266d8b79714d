/*
 * Exposes a node's three layers by fixed position in its layer list (shape, label, description)
 * and offers a property sheet over them. The sheet adds an editable Description text. While bound,
 * it relays changes of the node's rectangle and of its description layer as sheet changing and
 * changed events.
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
    public class PolarityNode : INodeHost, IPropertySheetProvider
    {
        // ShapeLayer Property
        public override ShapeLayer GetShapeLayer()
        {
            // Assumes the layer list holds these layers in this order; the cast throws
            // InvalidCastException if the entry at this index is of another type.
            return (ShapeLayer)GetLayers()[0];
        }

        // LabelLayer Property
        public override LabelLayer GetLabelLayer()
        {
            return (LabelLayer)GetLayers()[1];
        }

        // DescriptiveLayer Property
        public override DescriptionLayer GetDescriptionLayer()
        {
            return (DescriptionLayer)GetLayers()[2];
        }

        // Get the property sheet
        public IPropertySheet GetPropertySheet()
        {
            // Each call builds a new sheet over this node; nothing is cached.
            return new NodePropertySheet(this);
        }

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : PolarityPropertySheet
        {
            /// <summary>
            /// Kept as the interface, so the layers are looked up through the node on every access.
            /// </summary>
            private readonly INodeHost node;

            public NodePropertySheet(INodeHost node)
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
                get { return node.GetDescriptionLayer(); }
            }

            [PropertyName("Description")]
            [Category("Label")]
            [Description("The label description")]
            [TypeConverter(typeof(TextPropertyConverter))]
            public string Description
            {
                get { return DescriptiveLayer.GetText(); }
                set { DescriptiveLayer.SetText(value); }
            }

            /// <summary>
            /// Bind and Unbind work as a pair, and both reach the description layer through
            /// DescriptiveLayer, so it has to be the same object at both times for the handlers to
            /// be removed.
            /// </summary>
            protected override void Bind()
            {
                base.Bind();
                node.AddChanging(new RectangleChangedHandler(PolarityRectangleChanging));
                node.AddChanged(new RectangleChangedHandler(PolarityRectangleChanged));
                DescriptiveLayer.AddChanging(new NodeHandler(DescriptiveLayerChanging));
                DescriptiveLayer.AddChanged(new NodeHandler(DescriptiveLayerChanged));
            }

            protected override void Unbind()
            {
                base.Unbind();
                // Fresh delegates are passed for removal; .NET delegates to the same method on the
                // same instance compare equal, which is what lets them match the ones added in
                // Bind.
                node.RemoveChanging(new RectangleChangedHandler(PolarityRectangleChanging));
                node.RemoveChanged(new RectangleChangedHandler(PolarityRectangleChanged));
                DescriptiveLayer.RemoveChanging(new NodeHandler(DescriptiveLayerChanging));
                DescriptiveLayer.RemoveChanged(new NodeHandler(DescriptiveLayerChanged));
            }

            /// <summary>
            /// All four handlers ignore their arguments and just report that the sheet as a whole
            /// is changing or has changed.
            /// </summary>
            private void PolarityRectangleChanging(ValueSource node, BorderFlags member)
            {
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void PolarityRectangleChanged(ValueSource node, BorderFlags member)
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
