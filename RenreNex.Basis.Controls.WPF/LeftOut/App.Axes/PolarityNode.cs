/*
 * Defines a polarity node kind whose state reports a fixed type code and which answers false when
 * asked about parallel links. It also defines a concrete polarity node that exposes its three
 * layers by position and hands out a property sheet. The sheet reads and writes the description
 * through the node's third layer. Shape and label are passed to the base sheet. While bound, the
 * sheet turns the node's rectangle events and the descriptive layer's events into sheet changing
 * and changed notifications. Unbind mirrors Bind, detaching handlers built from the same four
 * methods in the same order.
 */
using System;
using Abstractions;
using App.Layout;
using Captions;
using Flows;
using Model;
using Presentation;

namespace App.Axes
{
    /// <summary>
    /// Represents the base type for link polarity nodes.
    /// </summary>
    public abstract class PolarityBase : ConnectedNode
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="id">the node identifier</param>
        public PolarityBase(string id) : base(id)
        {
        }

        /// <summary>
        /// Creates the state.
        /// </summary>
        protected override NodeState CreateState()
        {
            // Each state made here wraps this node, so every polarity node's state reports the
            // type code held in PolarityTypeTag.
            return new PolarityTypeTag(this);
        }

        /// <summary>
        /// Returns false for every polarity node; a subclass can override it again to change the
        /// answer.
        /// </summary>
        protected override bool SupportsParallelLinks()
        {
            return false;
        }

        /// <summary>
        /// Represents the state of the node.
        /// </summary>
        protected class PolarityTypeTag : ResizableNode.ResizableNodeBounds
        {
            /// <summary>
            /// Static, so the one value is shared by the states of all polarity nodes and returned
            /// unchanged by GetTypeCode.
            /// </summary>
            private static readonly int typeCode = 19;

            private readonly PolarityBase node;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="node">the node being initialized</param>
            public PolarityTypeTag(PolarityBase node) : base(node)
            {
                this.node = node;
            }

            public override int GetTypeCode()
            {
                return typeCode;
            }
        }
    }

    /// <summary>
    /// Represents the link polarity node.
    /// </summary>
    public class PolarityNode : PolarityBase, RenreNex.Sheets.IPropertySheetProvider
    {
        /// <summary>
        /// Layers are read by position from the host's layer list: 0 is the shape, 1 the label, 2
        /// the descriptive item. This is the same order as the layer kinds in PolarityMetadata. A
        /// list with fewer entries fails on the index, and a layer of another type fails on the
        /// cast.
        /// </summary>
        public override ShapeElement ShapeLayer3()
        {
            return (ShapeElement) ((ElementHost) this).GetLayers()[0];
        }

        public override LabelElement LabelLayer2()
        {
            return (LabelElement) ((ElementHost) this).GetLayers()[1];
        }

        public override DescribedItem DescriptiveLayer2()
        {
            return (DescribedItem) ((ElementHost) this).GetLayers()[2];
        }

        /// <summary>
        /// Each call builds a new sheet around this node; the sheet stores no layers itself and
        /// asks the node for them on every access.
        /// </summary>
        public RenreNex.Sheets.IPropertySheet GetPropertySheet()
        {
            return new NodePropertySheet(this);
        }

        /// <summary>
        /// Represents the link polarity property sheet.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : RenreNex.Diagrams.SFM.Sheets.PolarityPropertySheet
        {
            private readonly PolarityBase node;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="node">the node</param>
            public NodePropertySheet(PolarityBase node)
            {
                this.node = node;
            }
        
            /// <summary>
            /// Gets the shape layer.
            /// </summary>
            protected override ShapeElement ShapeLayer
            {
                // Fetched through the node on each read rather than cached, so the sheet always
                // sees the node's current layer at position 0.
                get { return this.node.ShapeLayer3(); }
            }
		
            /// <summary>
            /// Gets the label layer.
            /// </summary>
            protected override LabelElement LabelLayer
            {
                get { return this.node.LabelLayer2(); }
            }
        
            /// <summary>
            /// Gets the descriptive layer.
            /// </summary>
            protected DescribedItem DescriptiveLayer
            {
                get { return this.node.DescriptiveLayer2(); }
            }
        
            /// <summary>
            /// Gets or sets the link polarity description.
            /// </summary>
            [RenreNex.Sheets.PropertyName("Description")]
            [System.ComponentModel.Category("SFM Link Polarity")]
            [System.ComponentModel.Description("The link polarity description")]
            [System.ComponentModel.TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
            public string Description
            {
                // The description is kept on the descriptive layer at position 2, not on the node
                // itself; both get and set go through that layer.
                get { return this.DescriptiveLayer.GetDescription(); }
                set { this.DescriptiveLayer.SetDescription(value); }
            }

            /// <summary>
            /// Binds the node.
            /// </summary>
            protected override void Bind()
            {
                // The base binding runs first; then this sheet subscribes to two rectangle events
                // on the node and two events on its descriptive layer.
                base.Bind();
                ((RectangleBase) this.node).AddValueChanged(
                    new RectangleHandler(this.PolarityRectangleChanging));
                ((RectangleBase) this.node).AddStateChanged(
                    new RectangleHandler(this.PolarityRectangleChanged));
                // The descriptive layer is looked up at bind time; Unbind looks it up again to
                // detach the same handler methods.
                this.node.DescriptiveLayer2().AddChanging(
                    new ResizeHandler(this.DescriptiveLayerChanging));
                this.node.DescriptiveLayer2().AddChanged(
                    new ResizeHandler(this.DescriptiveLayerChanged));
            }

            /// <summary>
            /// Unbinds the node.
            /// </summary>
            protected override void Unbind()
            {
                // The base unbinding runs first, then the four handlers added in Bind are detached
                // in the same order.
                base.Unbind();
                ((RectangleBase) this.node).RemoveValueChanged(
                    new RectangleHandler(this.PolarityRectangleChanging));
                ((RectangleBase) this.node).RemoveStateChanged(
                    new RectangleHandler(this.PolarityRectangleChanged));
                this.node.DescriptiveLayer2().RemoveChanging(
                    new ResizeHandler(this.DescriptiveLayerChanging));
                this.node.DescriptiveLayer2().RemoveChanged(
                    new ResizeHandler(this.DescriptiveLayerChanged));
            }
        
            /// <summary>
            /// Every rectangle value change raises a sheet changing notification; the node and
            /// member arguments are not examined.
            /// </summary>
            private void PolarityRectangleChanging(RectangleBase node, Options member)
            {
                this.OnPropertySheetChanging(EventArgs.Empty);
            }
        
            /// <summary>
            /// The matching after-change notification; it also ignores which member changed.
            /// </summary>
            private void PolarityRectangleChanged(RectangleBase node, Options member)
            {
                this.OnPropertySheetChanged(EventArgs.Empty);
            }

            /// <summary>
            /// Any change on the descriptive layer, whatever the member, counts as a sheet change,
            /// since the description is the only property this sheet adds.
            /// </summary>
            private void DescriptiveLayerChanging(DescribedItem layer, Item member)
            {
                this.OnPropertySheetChanging(EventArgs.Empty);
            }
        
            private void DescriptiveLayerChanged(DescribedItem layer, Item member)
            {
                this.OnPropertySheetChanged(EventArgs.Empty);
            }
        }
    }
}
