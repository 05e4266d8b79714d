namespace RenreNex.UI.Equations;

using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using RenreNex.UI.Parameters;

using global::B;
using global::Core;
using global::Tracking;

/// <summary>
/// This is input panel for stock's outflows.
/// </summary>
public class OutflowPanel : ObservingPanelBase
{
    private const int border = 8;
    private static string outflowsForText;
    private TextBox stockNameTextBox;
    private FlowParameterGridPanel outflowGridViewPanel;
    private FlowParameterGridView outflowGridView;

    static OutflowPanel()
    {
        ResourceManager manager = new ResourceManager(typeof(OutflowPanel));
        outflowsForText = manager.GetString("outflowsForText");
    }
    
    /// <summary>
    /// Constructor.
    /// </summary>
    public OutflowPanel() : base()
    {
        // There are two child panels above: one displays stock name,
        // while the second one is for the stock outflows.
        //
        this.stockNameTextBox = new TextBox();
        this.stockNameTextBox.BorderThickness = new Thickness(0.0);
        // The borderless box sits flush inside the panel; half the outer border as margin gives 4
        // units around it against 8 around the whole layout.
        this.stockNameTextBox.Margin = new Thickness(border / 2.0);
        
        // adding a view link
        this.viewLink = new ParameterBinding();
        // Adding an outflow counts as a change and marks the panel as changed with the current
        // link.
        this.viewLink.Added += this.HandleInflowAdded;
        
        this.outflowGridViewPanel = new FlowParameterGridPanel();
        // Unlike the inflow panel, the button panel stays disabled here, and nothing in this class
        // enables it again.
        this.outflowGridViewPanel.ButtonPanel().IsEnabled = false;
        this.outflowGridView = this.outflowGridViewPanel.GridView();
        // The grid stays disabled until a stock is loaded, so nothing can be edited before the
        // binding has a link.
        this.outflowGridView.IsEnabled = false;
        this.outflowGridView.SetLink(this.viewLink);
        
        StackPanel layoutPanel = new StackPanel();
        layoutPanel.Children.Add(this.stockNameTextBox);
        layoutPanel.Children.Add(this.outflowGridViewPanel);
        layoutPanel.Margin = new Thickness(border);
        this.Content = layoutPanel;
    }
    
    /// <summary>
    /// It handles event when user adds a new outflow.
    /// </summary>
    private void HandleInflowAdded(object sender, EventArgs e)
    {
    	this.HandleChanged(this.viewLink.Link);
    }
    
    /// <summary>
    /// Override to update the panel.
    /// </summary>
    protected override void OnLoaded(EventArgs e)
    {
        this.UpdateInfos();        
        this.UpdateControls();
        // The freshly loaded state starts out unchanged.
        this.HandleChanged(false);

        base.OnLoaded(e);
    }

    /// <summary>
    /// Override to update infos.
    /// </summary>
    protected override void OnDataContextChanged(EventArgs e)
    {
    	base.OnDataContextChanged(e);
    	this.UpdateInfos();
    }
    
    /// <summary>
    /// Override to apply changes.
    /// </summary>
    public override void Detach()
    {
    	// Pending edits are committed only when a link was committed before; with no link there is
    	// nothing to apply.
    	if (this.viewLink.CommittedLink != null)
    	{
    		this.viewLink.Commit();
    	}
    	
    	base.Detach();
    }
    
    /// <summary>
    /// Discard any changes.
    /// </summary>
    public override void Attach()
    {
    	// Reattaching throws away uncommitted edits so the grid shows the stock's stored outflows
    	// again.
    	if (this.viewLink.CommittedLink != null)
		{
			this.viewLink.Discard();
		}
    	
    	base.Attach();
    }
    
    /// <summary>
    /// Update panel infos.
    /// </summary>
    private void UpdateInfos()
    {
        if (this.Item is IFlowElement)
        {
            // Only the literal "{0}" is replaced, so the resource text must use that exact
            // placeholder.
            this.stockNameTextBox.Text = outflowsForText.Replace("{0}", this.ItemLabel);
        }
        else
        {
            this.stockNameTextBox.Text = "";
        }
    }
    
    /// <summary>
    /// Update the controls when changing stock.
    /// </summary>
    private void UpdateControls()
    {
        IFlowElement stockItem = this.Item as IFlowElement;
        
        if (stockItem != null)
        {
            // The controls are shown only after the binding points at the stock's outflow slot, so
            // no row shows stale data.
            this.viewLink.SetLink(stockItem.FlowProvider().Select(FlowSlots.Outflow));
            this.outflowGridView.IsEnabled = true;
            this.ShowControls(true);
        }
        else
        {
        	// On the way out the order is reversed: the controls are hidden and disabled before
        	// the link is cleared.
        	this.ShowControls(false);
            this.outflowGridView.IsEnabled = false;
            this.viewLink.SetLink(null);
        }
    }
}
