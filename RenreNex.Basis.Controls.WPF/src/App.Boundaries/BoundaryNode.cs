/*
 * Gives a boundary element a property sheet whose description is the text of the element's
 * descriptive layer. The layers are read by position: shape at 0, image at 1 and descriptive at 2.
 * GetPropertySheet builds a new sheet over the node. Bind hooks that sheet to the node's shape
 * events and the descriptive layer's events, forwarding each as the sheet's changing or changed
 * notification. Unbind removes those handlers again.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using App.Arrows;
using App.Containers;
using App.Events;
using App.Model;
using ShapeParameters;
using StockFlow.Labels;
using Switching;
using RenreNex.Diagrams.SFM.Sheets;
using RenreNex.Sheets;

namespace App.Boundaries
{
    /// <summary>
    /// The boundary node that provides its own property sheet.
    /// </summary>
    public class BoundaryNode : ArrowBase, IPropertySheetProvider
    {
        public BoundaryNode(string name)
            : base(name)
        {
        }

        public override ShapeLayerBase GetShapeLayer()
        {
            return (ShapeLayerBase)GetLayers()[0];
        }

        public override ImageLayerBase GetImageLayer()
        {
            return (ImageLayerBase)GetLayers()[1];
        }

        public override DescriptiveLayerBase GetDescriptiveLayer()
        {
            // Index 2 is taken as the descriptive layer; the cast throws InvalidCastException if
            // that slot holds another type.
            return (DescriptiveLayerBase)GetLayers()[2];
        }

        public IPropertySheet GetPropertySheet()
        {
            return new NodePropertySheet(this);
        }

        /// <summary>
        /// The property sheet of the boundary node.
        /// </summary>
        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : BoundaryPropertySheet
        {
            /// <summary>
            /// Held as ArrowBase, so the sheet needs only the layer accessors rather than
            /// BoundaryNode itself.
            /// </summary>
            private ArrowBase node;

            public NodePropertySheet(ArrowBase node)
            {
                this.node = node;
            }

            protected override ShapeLayerBase ShapeLayer
            {
                get
                {
                    return node.GetShapeLayer();
                }
            }

            protected override ImageLayerBase ImageLayer
            {
                get
                {
                    return node.GetImageLayer();
                }
            }

            protected DescriptiveLayerBase DescriptiveLayer
            {
                get
                {
                    return node.GetDescriptiveLayer();
                }
            }

            [PropertyName("Description")]
            [Category("SFM Boundary")]
            [Description("The boundary description")]
            [TypeConverter(typeof(TextPropertyConverter))]
            public string Description
            {
                get
                {
                    // The layer is fetched from the node on each access rather than cached in the
                    // sheet.
                    return DescriptiveLayer.GetText();
                }
                set
                {
                    DescriptiveLayer.SetText(value);
                }
            }

            protected override void Bind()
            {
                // After the base bindings, the node is cast through object to ShapeBase. That
                // conversion is checked only at run time and throws InvalidCastException if the
                // node is not a ShapeBase.
                base.Bind();
                ((ShapeBase)(object)node).AddChanging(new ShapeEventHandler(BoundaryRectangleChanging));
                ((ShapeBase)(object)node).AddChanged(new ShapeEventHandler(BoundaryRectangleChanged));
                // The descriptive layer is fetched separately here and in Unbind. Removal reaches
                // these handlers only if both calls return the same layer object.
                node.GetDescriptiveLayer().AddChanging(new DescriptiveLayerHandler(DescriptiveLayerChanging));
                node.GetDescriptiveLayer().AddChanged(new DescriptiveLayerHandler(DescriptiveLayerChanged));
            }

            protected override void Unbind()
            {
                base.Unbind();
                ((ShapeBase)(object)node).RemoveChanging(new ShapeEventHandler(BoundaryRectangleChanging));
                ((ShapeBase)(object)node).RemoveChanged(new ShapeEventHandler(BoundaryRectangleChanged));
                node.GetDescriptiveLayer().RemoveChanging(new DescriptiveLayerHandler(DescriptiveLayerChanging));
                node.GetDescriptiveLayer().RemoveChanged(new DescriptiveLayerHandler(DescriptiveLayerChanged));
            }

            private void BoundaryRectangleChanging(ShapeBase node, ShapeProperty member)
            {
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void BoundaryRectangleChanged(ShapeBase node, ShapeProperty member)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }

            private void DescriptiveLayerChanging(DescriptiveLayerBase layer, DescriptiveMember member)
            {
                // Every descriptive-layer change is forwarded whatever member changed, and so is
                // every shape change.
                OnPropertySheetChanging(EventArgs.Empty);
            }

            private void DescriptiveLayerChanged(DescriptiveLayerBase layer, DescriptiveMember member)
            {
                OnPropertySheetChanged(EventArgs.Empty);
            }
        }
    }
}
