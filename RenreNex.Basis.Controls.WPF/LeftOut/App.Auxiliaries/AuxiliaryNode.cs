/*
 * Gives an auxiliary node a property sheet that edits the node's name and description and reports
 * changes to them and to the node's shape. GetPropertySheet builds a sheet over the node. The
 * sheet reads and writes the name through the label layer of the node's named node. It reads and
 * writes the description on the node itself. Bind attaches handlers to the label layer, the shape
 * events and the description events, and each handler becomes the sheet's own changing or changed
 * notification. Unbind detaches the same handlers, so the two are meant to be called in pairs.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using App.Containers;
using App.Events;
using App.Model;
using Nodes;
using StockFlow.Labels;
using Switching;
using RenreNex.Diagrams.SFM.Sheets;
using RenreNex.Sheets;

namespace App.Auxiliaries
{
    /// <summary>
    /// The auxiliary node that provides its own property sheet.
    /// </summary>
    public class AuxiliaryNode : AuxiliaryNodeCore, IPropertySheetProvider
    {
        /// <summary>
        /// Layer 0 is taken as the shape layer; the cast throws InvalidCastException if that slot
        /// holds another layer type.
        /// </summary>
        public override ShapeLayerBase GetShapeLayer()
        {
            return (ShapeLayerBase)GetLayers()[0];
        }

        /// <summary>
        /// Layer 1 is taken as the image layer, with the same cast rule as the shape layer.
        /// </summary>
        public override ImageLayerBase GetImageLayer()
        {
            return (ImageLayerBase)GetLayers()[1];
        }

        public IPropertySheet GetPropertySheet()
        {
            // A new sheet is returned on every call, so each caller gets its own instance with its
            // own bindings.
            return new NodePropertySheet(this);
        }

        /// <summary>
        /// The property sheet of the auxiliary node.
        /// </summary>
        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : AuxiliaryPropertySheet
        {
            private AuxiliaryElement auxiliaryNode;
            /// <summary>
            /// Fetched once in the constructor. If the node later returns a different named node,
            /// this sheet keeps using the first one.
            /// </summary>
            private ConnectedNode namedNode;

            public NodePropertySheet(AuxiliaryElement auxiliaryNode)
            {
                this.auxiliaryNode = auxiliaryNode;
                namedNode = auxiliaryNode.GetNamedNode();
            }

            protected override ShapeLayerBase ShapeLayer
            {
                get
                {
                    return auxiliaryNode.GetShapeLayer();
                }
            }

            protected override ImageLayerBase ImageLayer
            {
                get
                {
                    return auxiliaryNode.GetImageLayer();
                }
            }

            [Category("SFM Auxiliary")]
            [PropertyName("Auxiliary Name")]
            [Description("The auxiliary name")]
            [TypeConverter(typeof(TextPropertyConverter))]
            public string AuxiliaryName
            {
                get
                {
                    return namedNode.GetLabelLayer().GetName();
                }
                set
                {
                    namedNode.GetLabelLayer().SetName(value);
                }
            }

            [Category("SFM Auxiliary")]
            [PropertyName("Description")]
            [Description("The auxiliary description")]
            [TypeConverter(typeof(TextPropertyConverter))]
            public string Description
            {
                get
                {
                    return auxiliaryNode.GetDescription();
                }
                set
                {
                    auxiliaryNode.SetDescription(value);
                }
            }

            /// <summary>
            /// Each handler is built from an instance method of this sheet. That lets Unbind remove
            /// it with a newly created delegate, since delegates over the same method and target
            /// compare equal.
            /// </summary>
            protected override void Bind()
            {
                base.Bind();
                IChannelSource layer = namedNode.GetLabelLayer();
                layer.AddChanging(new ChannelChangeHandler(NameLabelLayerChanging));
                layer.AddChanged(new ChannelChangeHandler(NameLabelLayerChanged));
                ((ShapeBase)auxiliaryNode).AddChanging(new ShapeEventHandler(AuxiliaryRectangleChanging));
                ((ShapeBase)auxiliaryNode).AddChanged(new ShapeEventHandler(AuxiliaryRectangleChanged));
                auxiliaryNode.AddDescriptionChanging(new EventHandler(AuxiliaryDescriptionChanging));
                auxiliaryNode.AddDescriptionChanged(new EventHandler(AuxiliaryDescriptionChanged));
            }

            /// <summary>
            /// The base unbinding runs first, then the handlers are removed in the same order Bind
            /// added them.
            /// </summary>
            protected override void Unbind()
            {
                base.Unbind();
                IChannelSource layer = namedNode.GetLabelLayer();
                layer.RemoveChanging(new ChannelChangeHandler(NameLabelLayerChanging));
                layer.RemoveChanged(new ChannelChangeHandler(NameLabelLayerChanged));
                ((ShapeBase)auxiliaryNode).RemoveChanging(new ShapeEventHandler(AuxiliaryRectangleChanging));
                ((ShapeBase)auxiliaryNode).RemoveChanged(new ShapeEventHandler(AuxiliaryRectangleChanged));
                auxiliaryNode.RemoveDescriptionChanging(new EventHandler(AuxiliaryDescriptionChanging));
                auxiliaryNode.RemoveDescriptionChanged(new EventHandler(AuxiliaryDescriptionChanged));
            }

            private void NameLabelLayerChanging(IChannelSource layer, ChannelMode member)
            {
                // Only text changes on the label layer reach the sheet; changes to any other
                // channel member are ignored.
                if (member == ChannelMode.Text)
                {
                    OnPropertySheetChanging(EventArgs.Empty);
                }
            }

            private void NameLabelLayerChanged(IChannelSource layer, ChannelMode member)
            {
                if (member == ChannelMode.Text)
                {
                    OnPropertySheetChanged(EventArgs.Empty);
                }
            }

            private void AuxiliaryRectangleChanging(ShapeBase node, ShapeProperty member)
            {
                // Every shape change is forwarded whatever member changed, unlike the label
                // handlers, which filter on text.
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void AuxiliaryRectangleChanged(ShapeBase node, ShapeProperty member)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }

            private void AuxiliaryDescriptionChanging(object sender, EventArgs e)
            {
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void AuxiliaryDescriptionChanged(object sender, EventArgs e)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }
        }
    }
}
