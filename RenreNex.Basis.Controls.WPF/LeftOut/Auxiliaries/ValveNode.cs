/*
 * Defines a valve node that exposes shape, image and description layers by position and hands out
 * a property sheet. The sheet draws on three objects captured when it is built: the valve as a
 * rate node, its name node and its flow node from Connectors. It edits the valve name through the
 * name node's label and the description through the rate node. It also edits the flow's
 * bidirectional and inverted flags on the flow layer. Four hidden read-only flags come from the
 * flow layer's observer and are read by the nested indicator classes. While bound, the sheet turns
 * flow, name label, rectangle and description events into sheet changing and changed
 * notifications. Flow events are filtered to the two orientation members and label events to text.
 */
using System;
using Abstractions;
using App.Axes;
using App.Layout;
using Captions;
using Contracts;
using Flows;
using Model;
using SfmNodes;

namespace Auxiliaries
{
    /// <summary>
    /// Represents the valve node.
    /// </summary>
    public class ValveNode : ValveNodeBase, RenreNex.Sheets.IPropertySheetProvider
    {
        /// <summary>
        /// Layers are taken by position from the host list: 0 is the shape, 1 the image, 2 the
        /// description layer. A shorter list fails on the index, and a wrong type fails on the
        /// cast.
        /// </summary>
        public override ShapeElement ShapeLayer2()
        {
            return (ShapeElement) ((ElementHost) this).GetLayers()[0];
        }

        public override ImageItem ImageLayer2()
        {
            return (ImageItem) ((ElementHost) this).GetLayers()[1];
        }

        /// <summary>
        /// Position 2 of the same layer list, cast to the described item type.
        /// </summary>
        private DescribedItem GetDescriptionLayer()
        {
            return (DescribedItem) ((ElementHost) this).GetLayers()[2];
        }

        /// <summary>
        /// Each call builds a new sheet, which captures this valve's name node and flow node at
        /// that moment.
        /// </summary>
        public RenreNex.Sheets.IPropertySheet GetPropertySheet()
        {
            return new NodePropertySheet(this);
        }

        /// <summary>
        /// Represents the valve property sheet.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected class NodePropertySheet : RenreNex.Diagrams.SFM.Sheets.RatePropertySheet
        {
            private readonly RateNodeBase rateNode;
            /// <summary>
            /// Set once in the constructor; if the rate node later returns another name node or
            /// flow node, this sheet keeps the ones it captured.
            /// </summary>
            private readonly NamedShapeNode namedNode;
            private readonly FlowNodeBase flowNode;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="rateNode">the node</param>
            public NodePropertySheet(RateNodeBase rateNode)
            {
                // The rate node must be non-null, since its name node and flow node are read right
                // away. The flow node can be null here, but then every flow property and Bind fail
                // when they reach the flow layer.
                this.rateNode = rateNode;
                this.namedNode = rateNode.GetNameNode();
                this.flowNode = rateNode.Connectors();
            }
        
            /// <summary>
            /// Gets the shape layer.
            /// </summary>
            protected override ShapeElement ShapeLayer
            {
                get { return this.rateNode.ShapeLayer2(); }
            }
		
            /// <summary>
            /// Gets the image layer.
            /// </summary>
            protected override ImageItem ImageLayer
            {
                get { return this.rateNode.ImageLayer2(); }
            }
        
            /// <summary>
            /// Gets the flow layer.
            /// </summary>
            protected FlowModel FlowLayer
            {
                // Re-read from the captured flow node on each access, so the sheet follows a
                // replaced flow layer on that node.
                get { return this.flowNode.GetFlowLayer(); }
            }

            /// <summary>
            /// Gets the flow adapter.
            /// </summary>
            protected ChangeContext FlowAdapter
            {
                // The observer is fetched anew from the flow layer on every read; the four hidden
                // flags below are all answered by it.
                get { return this.flowNode.GetFlowLayer().Observer(); }
            }
        
            #region Property Descriptions
		
            /// <summary>
            /// Gets or sets the valve name.
            /// </summary>
            [System.ComponentModel.Category("SFM Valve")]
            [RenreNex.Sheets.PropertyName("Valve Name")]
            [System.ComponentModel.Description("The valve name")]
            [System.ComponentModel.TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
            public string ValveName
            {
                // The valve's name lives on the label of its separate name node, not on the
                // valve's own layers.
                get { return this.namedNode.LabelLayer3().GetText(); }
                set { this.namedNode.LabelLayer3().SetText(value); }
            }

            /// <summary>
            /// Gets or sets the valve description.
            /// </summary>
            [System.ComponentModel.Category("SFM Valve")]
            [RenreNex.Sheets.PropertyName("Description")]
            [System.ComponentModel.Description("The valve description")]
            [System.ComponentModel.TypeConverter(typeof(RenreNex.Sheets.TextPropertyConverter))]
            public string Description
            {
                get { return this.rateNode.GetDescription(); }
                // The getter calls the rate node directly, but the setter casts it to
                // DescribedNode, so setting fails with an invalid cast if the rate node is not
                // one.
                set { ((DescribedNode) this.rateNode).SetDescription(value); }
            }
        
            /// <summary>
            /// Determines whether the flow is bidirectional.
            /// </summary>
            [RenreNex.Sheets.PropertyName("Bidirectional")]
            [System.ComponentModel.Category("SFM Flow")]
            [System.ComponentModel.Description("Is the flow bidirectional?")]
            public bool IsFlowBidirectional
            {
                // Read and written straight on the flow layer; the FlowLayerChanging and
                // FlowLayerChanged handlers report the edit back to the sheet.
                get { return this.FlowLayer.GetBidirectional(); }
                set { this.FlowLayer.SetBidirectional(value); }
            }
        
            /// <summary>
            /// Determines whether the flow is inverted.
            /// </summary>
            [RenreNex.Sheets.PropertyName("Inverted")]
            [System.ComponentModel.Category("SFM Flow")]
            [System.ComponentModel.Description("Is the flow inverted?")]
            public bool IsFlowInverted
            {
                get { return this.FlowLayer.GetInverted(); }
                set { this.FlowLayer.SetInverted(value); }
            }

            /// <summary>
            /// Determines whether the inflow is prioritized.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            public bool IsInflowPrioritized
            {
                // Hidden from the property grid with Browsable(false) and read-only. Inflow maps
                // to the observer's source side and outflow to its target side.
                get { return this.FlowAdapter.IsSourcePrioritized(); }
            }
        
            /// <summary>
            /// Determines whether the inflow is specialized.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            public bool IsInflowSpecialized
            {
                get { return this.FlowAdapter.IsSourceSpecialized(); }
            }

            /// <summary>
            /// Determines whether the outflow is prioritized.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            public bool IsOutflowPrioritized
            {
                get { return this.FlowAdapter.IsTargetPrioritized(); }
            }

            /// <summary>
            /// Determines whether the outflow is specialized.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            public bool IsOutflowSpecialized
            {
                get { return this.FlowAdapter.IsTargetSpecialized(); }
            }
        
            #endregion

            /// <summary>
            /// Binds the node.
            /// </summary>
            protected override void Bind()
            {
                // Base binding first, then four pairs of subscriptions: flow layer, name label,
                // valve rectangle and valve description.
                base.Bind();
                var flowLayer = this.flowNode.GetFlowLayer();
                // The flow layer's source-changed event drives the changing notification and its
                // target-changed event drives the changed notification, so the two events act as
                // the before and after pair.
                flowLayer.AddSourceChanged(
                    new ResultHandler(this.FlowLayerChanging));
                flowLayer.AddTargetChanged(
                    new ResultHandler(this.FlowLayerChanged));

                var nameLayer = this.namedNode.LabelLayer3();
                // Likewise, the label's rendered event drives the changing notification and its
                // measured event drives the changed notification.
                nameLayer.AddRenderedHandler(
                    new FocusHandler(
                        this.NameLabelLayerChanging));
                nameLayer.AddMeasuredHandler(
                    new FocusHandler(
                        this.NameLabelLayerChanged));
            
                ((RectangleBase) this.rateNode).AddValueChanged(
                    new RectangleHandler(
                        this.RateRectangleChanging));
                ((RectangleBase) this.rateNode).AddStateChanged(
                    new RectangleHandler(
                        this.RateRectangleChanged));
            
                // These events use the plain EventHandler signature, so their handlers ignore
                // sender and arguments.
                this.rateNode.AddChanging(
                    new EventHandler(this.RateDescriptionChanging));
                this.rateNode.AddChanged(
                    new EventHandler(this.RateDescriptionChanged));
            }

            /// <summary>
            /// Unbinds the node.
            /// </summary>
            protected override void Unbind()
            {
                // Detaches the same handlers as Bind, after the base unbinding. The flow layer and
                // name label are looked up again at this point.
                base.Unbind();
                var flowLayer = this.flowNode.GetFlowLayer();
                flowLayer.RemoveSourceChanged(
                    new ResultHandler(this.FlowLayerChanging));
                flowLayer.RemoveTargetChanged(
                    new ResultHandler(this.FlowLayerChanged));
            
                var nameLayer = this.namedNode.LabelLayer3();
                nameLayer.RemoveRenderedHandler(
                    new FocusHandler(
                        this.NameLabelLayerChanging));
                nameLayer.RemoveMeasuredHandler(
                    new FocusHandler(
                        this.NameLabelLayerChanged));

                ((RectangleBase) this.rateNode).RemoveValueChanged(
                    new RectangleHandler(
                        this.RateRectangleChanging));
                ((RectangleBase) this.rateNode).RemoveStateChanged(
                    new RectangleHandler(
                        this.RateRectangleChanged));

                this.rateNode.RemoveChanging(
                    new EventHandler(this.RateDescriptionChanging));
                this.rateNode.RemoveChanged(
                    new EventHandler(this.RateDescriptionChanged));
            }

            /// <summary>
            /// Only the Bidirectional and Inverted members raise a notification, since those are
            /// the only flow properties this sheet shows; other orientation members are ignored.
            /// </summary>
            private void FlowLayerChanging(FlowModel layer, Orientation member)
            {
                if (member == Orientation.Bidirectional 
                    || member == Orientation.Inverted) {
                    this.OnPropertySheetChanging(EventArgs.Empty);
                }
            }
		
            /// <summary>
            /// Same filter as FlowLayerChanging, so each shown flag gets both a before and an after
            /// notification.
            /// </summary>
            private void FlowLayerChanged(FlowModel layer, Orientation member)
            {
                if (member == Orientation.Bidirectional 
                    || member == Orientation.Inverted) {
                    this.OnPropertySheetChanged(EventArgs.Empty);
                }
            }

            /// <summary>
            /// Only the Text member matters, because the sheet shows just the label text as
            /// ValveName; other sizing changes are dropped.
            /// </summary>
            private void NameLabelLayerChanging(LabelElement layer, Sizing member)
            {
                if (member == Sizing.Text) {
                    this.OnPropertySheetChanging(EventArgs.Empty);
                }
            }
		
            /// <summary>
            /// Uses the same Text filter as the changing handler, so the changing and changed
            /// notifications stay paired.
            /// </summary>
            private void NameLabelLayerChanged(LabelElement layer, Sizing member)
            {
                if (member == Sizing.Text) {
                    this.OnPropertySheetChanged(EventArgs.Empty);
                }
            }

            /// <summary>
            /// Rectangle changes are not filtered; any member triggers the notification.
            /// </summary>
            private void RateRectangleChanging(RectangleBase node, Options member)
            {
                this.OnPropertySheetChanging(EventArgs.Empty);
            }

            private void RateRectangleChanged(RectangleBase node, Options member)
            {
                this.OnPropertySheetChanged(EventArgs.Empty);
            }
        
            /// <summary>
            /// Sender and arguments are ignored; the sheet event always carries EventArgs.Empty.
            /// </summary>
            private void RateDescriptionChanging(object sender, EventArgs e)
            {
                this.OnPropertySheetChanging(EventArgs.Empty);
            }
        
            private void RateDescriptionChanged(object sender, EventArgs e)
            {
                this.OnPropertySheetChanged(EventArgs.Empty);
            }
        }
        
        #region Flow Property Indicators
        
        /// <summary>
        /// Base for the indicators that read the four hidden flow flags. Each nested class reads
        /// one flag from a value that must be this valve's NodePropertySheet; any other object
        /// fails on the cast.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
        protected abstract class NodePropertyIndicator : RenreNex.Sheets.PropertyIndicator
        {
            /// <summary>
            /// Protected, so only derived classes such as the four nested indicators create
            /// instances.
            /// </summary>
            protected NodePropertyIndicator()
            {
            }

            public class IsInflowPrioritized : NodePropertyIndicator
            {
                /// <summary>
                /// Example: Indicate(sheet) returns sheet.IsInflowPrioritized, which in turn asks
                /// the flow layer's observer IsSourcePrioritized.
                /// </summary>
                public override bool Indicate(object value)
                {
                    return ((NodePropertySheet) value).IsInflowPrioritized;
                }

                public IsInflowPrioritized()
                {
                }
            }

            public class IsInflowSpecialized : NodePropertyIndicator
            {
                public override bool Indicate(object value)
                {
                    // Reads the hidden IsInflowSpecialized flag, which the observer answers with
                    // IsSourceSpecialized.
                    return ((NodePropertySheet) value).IsInflowSpecialized;
                }

                public IsInflowSpecialized()
                {
                }
            }

            public class IsOutflowPrioritized : NodePropertyIndicator
            {
                public override bool Indicate(object value)
                {
                    // Outflow indicators read the target side: this one ends in the observer's
                    // IsTargetPrioritized.
                    return ((NodePropertySheet) value).IsOutflowPrioritized;
                }

                public IsOutflowPrioritized()
                {
                }
            }

            public class IsOutflowSpecialized : NodePropertyIndicator
            {
                public override bool Indicate(object value)
                {
                    // Reads the observer's IsTargetSpecialized through the sheet's
                    // IsOutflowSpecialized.
                    return ((NodePropertySheet) value).IsOutflowSpecialized;
                }

                public IsOutflowSpecialized()
                {
                }
            }
        }

        #endregion
    }
}
