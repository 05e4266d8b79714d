/*
 * Exposes a flow shape's bidirectional flag, its end priorities and the ends' prioritized and
 * specialized flags as sheet properties. Each of them reads from, or writes to, the FlowModel that
 * a subclass supplies. Bind adds a listener on that model's style layer and Unbind removes it, so
 * while the sheet is bound a change there raises the sheet's changed event.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Flows;
using RenreNex.Sheets;
using RenreNex.Sheets.Polygonal;

namespace RenreNex.Diagrams.SFM.Sheets
{
    /// <summary>
    /// Represents the property sheet for the Flow shape: the polygon that draws it and the flow
    /// data. The outflow is the source end of the flow and the inflow its target end; a priority
    /// can be edited only while its end is prioritized.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class FlowPropertySheet : PolygonalPropertySheet
    {
        /// <summary>
        /// Each property reads this on every access, and Bind and Unbind cast its style to
        /// LayerBase, so it has to be available before Bind is called.
        /// </summary>
        protected abstract FlowModel FlowLayer { get; }

        protected override void Bind()
        {
            // The base sheet is bound first, then the flow layer's listener is added; Unbind
            // mirrors this order.
            base.Bind();
            ((Factories.LayerBase)FlowLayer.GetStyle()).AddListener(new Factories.ValueChangedHandler(FlowLayerChanged));
        }

        protected override void Unbind()
        {
            base.Unbind();
            ((Factories.LayerBase)FlowLayer.GetStyle()).RemoveListener(new Factories.ValueChangedHandler(FlowLayerChanged));
        }

        private void FlowLayerChanged(object sender, Factories.ValueChangedArgs args)
        {
            // Any change in the flow's style layer is reported as a change of the whole sheet,
            // without saying which value changed.
            OnPropertySheetChanged(EventArgs.Empty);
        }

        [PropertyName("Bidirectional")]
        [Category("Flow")]
        [Description("Does the flow run both ways?")]
        public bool IsBidirectional
        {
            get { return FlowLayer.GetBidirectional(); }
            set { FlowLayer.SetBidirectional(value); }
        }

        /// <summary>
        /// This flag and the three after it have no setter and are read from the model on each
        /// access.
        /// </summary>
        public bool IsInflowPrioritized
        {
            get { return FlowLayer.GetTargetPrioritized(); }
        }

        public bool IsInflowSpecialized
        {
            get { return FlowLayer.GetTargetSpecialized(); }
        }

        public bool IsOutflowPrioritized
        {
            get { return FlowLayer.GetSourcePrioritized(); }
        }

        public bool IsOutflowSpecialized
        {
            get { return FlowLayer.GetSourceSpecialized(); }
        }

        [PropertyName("Inflow Priority")]
        [PropertyIndicator(typeof(FlowPropertyIndicator.IsInflowPrioritized))]
        [Category("Flow")]
        [Description("The priority of the flow at its target")]
        public int InflowPriority
        {
            get { return FlowLayer.GetTargetPriority(); }
            // The value goes to the model unchanged, with no range check here.
            set { FlowLayer.SetTargetPriority(value); }
        }

        [PropertyName("Outflow Priority")]
        [PropertyIndicator(typeof(FlowPropertyIndicator.IsOutflowPrioritized))]
        [Category("Flow")]
        [Description("The priority of the flow at its source")]
        public int OutflowPriority
        {
            get { return FlowLayer.GetSourcePriority(); }
            set { FlowLayer.SetSourcePriority(value); }
        }
    }
}
