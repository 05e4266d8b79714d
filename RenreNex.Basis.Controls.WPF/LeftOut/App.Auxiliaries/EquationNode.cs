namespace App.Auxiliaries;

/// <summary>
/// Represents an abstract base class for all equation nodes bound to a flow.
/// </summary>
public abstract class EquationNode : Nodes.NamedElement
{
    private B.F? flow;

    private EventHandler? flowChanging;

    private EventHandler? flowChanged;

    private string? name;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="text">The equation node text.</param>
    public EquationNode(string text) : base(text)
    {
    }

    /// <summary>
    /// Gets the associated flow.
    /// </summary>
    public B.F? GetFlow() => this.flow;

    /// <summary>
    /// Bind to the flow and subscribe for events.
    /// </summary>
    /// <param name="newFlow">The new flow to bind.</param>
    private void BindToFlow(B.F? newFlow)
    {
        // Rebinding the same flow, including null again, does nothing and raises no events.
        if (this.flow != newFlow)
        {
            // handle the event
            this.RaiseFlowChanging(EventArgs.Empty);

            // deal with the old flow
            if (this.flow is not null)
            {
                // The old flow's handlers are removed before the field is cleared, so a replaced
                // flow no longer updates this node.
                this.flow.ak(this.Flow_ReferenceChanged);
                this.flow.ao(this.Flow_Connected);
                this.flow = null;
            }

            // deal with the new flow
            if (newFlow is not null)
            {
                this.flow = newFlow;
                this.flow.aK(this.Flow_ReferenceChanged);
                this.flow.aO(this.Flow_Connected);
            }

            // update the state
            this.UpdateName();

            // handle the event
            this.RaiseFlowChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Adds a handler raised before the flow changes.
    /// </summary>
    public void AddFlowChanging(EventHandler handler)
    {
        this.flowChanging += handler;
    }

    /// <summary>
    /// Removes a handler raised before the flow changes.
    /// </summary>
    public void RemoveFlowChanging(EventHandler handler)
    {
        this.flowChanging -= handler;
    }

    /// <summary>
    /// Adds a handler raised after the flow has changed.
    /// </summary>
    public void AddFlowChanged(EventHandler handler)
    {
        this.flowChanged += handler;
    }

    /// <summary>
    /// Removes a handler raised after the flow has changed.
    /// </summary>
    public void RemoveFlowChanged(EventHandler handler)
    {
        this.flowChanged -= handler;
    }

    /// <summary>
    /// Handles the change of the flow before it happens.
    /// </summary>
    protected virtual void RaiseFlowChanging(EventArgs e)
    {
        this.flowChanging?.Invoke(this, e);
    }

    /// <summary>
    /// Handles the change of the flow after it has happened.
    /// </summary>
    protected virtual void RaiseFlowChanged(EventArgs e)
    {
        this.flowChanged?.Invoke(this, e);
    }

    /// <inheritdoc/>
    protected override void RaiseLabelChanged(EventArgs e)
    {
        base.RaiseLabelChanged(e);

        object? style = base.GetStyle();
        // The flow is taken from the style after each label change, and a style that is not a flow
        // unbinds the node.
        this.BindToFlow(style as B.F);
    }

    private void Flow_ReferenceChanged(object? sender, EventArgs e)
    {
        this.UpdateName();
    }

    private void Flow_Connected(object? sender, EventArgs e)
    {
        this.UpdateName();
    }

    /// <summary>
    /// The name is set only while the flow passes BO, and is null otherwise.
    /// </summary>
    private void UpdateName()
    {
        if (this.flow is null)
        {
            this.SetName(null);
        }
        else if (this.flow.BO())
        {
            this.SetName(global::B.f.A(this.flow));
        }
        else
        {
            this.SetName(null);
        }
    }

    /// <inheritdoc/>
    public override string? Name => this.name;

    private void SetName(string? newName)
    {
        // An unchanged name raises no evaluation events, and the Evaluating and Evaluated pair
        // always surrounds the store.
        if (this.name != newName)
        {
            this.OnEvaluating(EventArgs.Empty);
            this.name = newName;
            this.OnEvaluated(EventArgs.Empty);
        }
    }
}
