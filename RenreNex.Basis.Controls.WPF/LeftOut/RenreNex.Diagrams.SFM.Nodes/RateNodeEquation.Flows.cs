/*
 * Keeps the equation text in step with the flow it is bound to. The base node calls
 * RaiseFlowChanging before it swaps the flow and RaiseFlowChanged after, so these overrides see
 * the old flow first and the new flow second. The old flow gets the five handlers through the
 * lowercase calls and the new flow through the uppercase calls. Each of the five notifications
 * ends in DoUpdateText. When the flow is in the undefined-outflow state, GetDisplayText returns a
 * resource message instead of the normal text.
 */
namespace RenreNex.Diagrams.SFM.Nodes;

/// <summary>
/// Represents a base equation for every rate node.
/// </summary>
public abstract class RateNodeEquation : global::App.Auxiliaries.EquationNode
{
    /// <summary>
    /// Loaded once per type from the resources named after RateNodeEquation;
    /// ResourceManager.GetString yields null if the key is absent, and GetDisplayText would then
    /// return null.
    /// </summary>
    private static readonly string undefinedOutflowText = new System.Resources.ResourceManager(typeof(RateNodeEquation)).GetString("undefinedOutflowText");

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="text">The equation text being initialized.</param>
    public RateNodeEquation(string text) : base(text)
    {
    }

    /// <inheritdoc/>
    protected override void RaiseFlowChanging(EventArgs e)
    {
        // Runs the base notification first, while GetFlow still returns the flow being replaced.
        base.RaiseFlowChanging(e);

        global::B.F? flow = this.GetFlow();
        if (flow is not null)
        {
            flow.aw(this.FlowLayer_Changed);
            flow.ak(this.FlowAdapter_InflowPriorityChanged);
            flow.ao(this.FlowAdapter_InflowSpecializationChanged);
            flow.@as(this.FlowAdapter_OutflowPriorityChanged);
            flow.au(this.FlowAdapter_OutflowSpecializationChanged);
        }
    }

    /// <inheritdoc/>
    protected override void RaiseFlowChanged(EventArgs e)
    {
        // By now the base node has stored the new flow, so GetFlow returns it, or null when the
        // node is unbound.
        global::B.F? flow = this.GetFlow();
        if (flow is not null)
        {
            flow.aW(this.FlowLayer_Changed);
            flow.aK(this.FlowAdapter_InflowPriorityChanged);
            flow.aO(this.FlowAdapter_InflowSpecializationChanged);
            flow.aS(this.FlowAdapter_OutflowPriorityChanged);
            flow.aU(this.FlowAdapter_OutflowSpecializationChanged);
        }

        if (this.CD() is not null)
        {
            this.CD().K();
        }

        // The base event fires last, after the new flow's handlers are in place.
        base.RaiseFlowChanged(e);
    }

    private void FlowLayer_Changed(object sender, EventArgs e)
    {
        this.DoUpdateText();
    }

    private void FlowAdapter_InflowPriorityChanged(object sender, EventArgs e)
    {
        this.DoUpdateText();
    }

    private void FlowAdapter_InflowSpecializationChanged(object sender, EventArgs e)
    {
        this.DoUpdateText();
    }

    private void FlowAdapter_OutflowPriorityChanged(object sender, EventArgs e)
    {
        this.DoUpdateText();
    }

    private void FlowAdapter_OutflowSpecializationChanged(object sender, EventArgs e)
    {
        this.DoUpdateText();
    }

    private void DoUpdateText()
    {
        if (this.CD() is not null)
        {
            this.CD().K();
        }

        this.CheckUndefinedOutflow();
    }

    private void CheckUndefinedOutflow()
    {
        // Same test as GetDisplayText but without a null check on the flow; it is reached only
        // through DoUpdateText, which only the handlers registered on a flow call.
        global::B.F flow = this.GetFlow();
        if (flow.BO())
        {
            if (flow.BQ() is null || flow.BP() == global::B.A.a)
            {
                this.CI();
            }
        }
    }

    /// <inheritdoc/>
    protected override string GetDisplayText()
    {
        global::B.F? flow = this.GetFlow();
        if (flow is not null && flow.BO())
        {
            if (flow.BQ() is null || flow.BP() == global::B.A.a)
            {
                return undefinedOutflowText;
            }
        }

        return base.GetDisplayText();
    }

    /// <summary>
    /// Represents a rule that detects an undefined outflow of the rate node.
    /// </summary>
    protected class UndefinedOutflowRule : global::Nodes.Q.qi
    {
        /// <inheritdoc/>
        protected override bool IsUndefinedOutflow()
        {
            return IsUndefined(this.cxx.GetFlow());
        }

        private static bool IsUndefined(global::B.F? flow)
        {
            // Looser than GetDisplayText: an unbound flow counts as undefined here, and BP is not
            // consulted.
            return flow is null || !flow.BO() || flow.BQ() is null;
        }

        private static global::C.f? ToValueExpression(global::B.F flow)
        {
            if (flow.BQ() is null)
            {
                return null;
            }

            return A((global::App.Kinds.TextNodeSpec)flow.BQ());
        }
    }
}
