/*
 * Gives a graph node its plot (layer 0) and description layer (layer 1) and a property sheet over
 * them. The sheet exposes the description text as Description. While bound, it relays rectangle
 * and description-layer changes as sheet changing and changed events.
 */
using System;
using System.ComponentModel;
using System.Reflection;

using Adapters;
using ValueSource = Adapters.ValueSource;
using App.Selection;
using Collections;
using Modifications;
using RenreNex.Diagrams.Charts.Sheets;
using RenreNex.Sheets;

using Plot = Diagrams.Parameters.Plot;

namespace App.Diagrams.Nodes
{
    public partial class GraphNode : GraphNodeBase, IPropertySheetProvider
    {
        public override Plot GetPlot()
        {
            // The cast throws InvalidCastException if layer 0 is not a Plot, so this layer order
            // is a fixed rule for the node.
            return (Plot)GetLayers()[0];
        }

        public override DescriptionLayer GetGraphDescriptionLayer()
        {
            return (DescriptionLayer)GetLayers()[1];
        }

        // Get the property sheet
        public IPropertySheet GetPropertySheet()
        {
            // Built fresh on every call.
            return new NodePropertySheet(this);
        }

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : GraphPropertySheet
        {
            /// <summary>
            /// No layer is kept; each member calls GetGraphDescriptionLayer anew, so it has to
            /// return the same object in Bind and Unbind for removal to find the added handlers.
            /// </summary>
            private readonly GraphNodeBase node;

            public NodePropertySheet(GraphNodeBase node)
            {
                this.node = node;
            }

            [PropertyName("Description")]
            [Category("Graph")]
            [Description("The graph description")]
            [TypeConverter(typeof(TextPropertyConverter))]
            public string Description
            {
                // No text is stored in the sheet; get and set go straight to the layer.
                get { return node.GetGraphDescriptionLayer().GetText(); }
                set { node.GetGraphDescriptionLayer().SetText(value); }
            }

            protected override void Bind()
            {
                base.Bind();
                node.AddChanging(new RectangleChangedHandler(GraphRectangleChanging));
                node.AddChanged(new RectangleChangedHandler(GraphRectangleChanged));
                node.GetGraphDescriptionLayer().AddChanging(new NodeHandler(DescriptiveLayerChanging));
                node.GetGraphDescriptionLayer().AddChanged(new NodeHandler(DescriptiveLayerChanged));
            }

            protected override void Unbind()
            {
                base.Unbind();
                node.RemoveChanging(new RectangleChangedHandler(GraphRectangleChanging));
                node.RemoveChanged(new RectangleChangedHandler(GraphRectangleChanged));
                // New delegate instances are removed; they match the ones from Bind because
                // delegates compare equal when target and method are the same.
                node.GetGraphDescriptionLayer().RemoveChanging(new NodeHandler(DescriptiveLayerChanging));
                node.GetGraphDescriptionLayer().RemoveChanged(new NodeHandler(DescriptiveLayerChanged));
            }

            /// <summary>
            /// Arguments are ignored; the sheet only signals that its values as a whole may be
            /// changing.
            /// </summary>
            private void GraphRectangleChanging(ValueSource node, BorderFlags member)
            {
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void GraphRectangleChanged(ValueSource node, BorderFlags member)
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
