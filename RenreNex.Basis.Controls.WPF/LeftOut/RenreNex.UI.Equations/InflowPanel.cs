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
/// This is input panel for stock's inflows.
/// </summary>
public class InflowPanel : ObservingPanelBase
{
    private const int border = 8;
    private static string inflowsForText;
    private TextBox stockNameTextBox;
    private FlowParameterGridPanel inflowGridViewPanel;
    private FlowParameterGridView inflowGridView;

    static InflowPanel()
    {
        ResourceManager manager = new ResourceManager(typeof(InflowPanel));
        inflowsForText = manager.GetString("inflowsForText");
    }
    
    /// <summary>
    /// Constructor.
    /// </summary>
    public InflowPanel() : base()
    {
        // There are two child panels above: one displays stock name,
        // while the second one is for the stock inflows.
        //
        this.stockNameTextBox = new TextBox();
        // The borderless box sits flush inside the panel; half the outer border as margin gives 4
        // units around it against 8 around the whole layout.
        this.stockNameTextBox.BorderThickness = new Thickness(0.0);
        this.stockNameTextBox.Margin = new Thickness(border / 2.0);
        
        // adding a view link
        this.viewLink = new ParameterBinding();
        this.viewLink.Added += this.HandleInflowAdded;
        
        this.inflowGridViewPanel = new FlowParameterGridPanel();
        this.inflowGridView = this.inflowGridViewPanel.GridView();
        // The grid stays disabled until a stock is loaded, so nothing can be edited before the
        // binding has a link.
        this.inflowGridView.IsEnabled = false;
        this.inflowGridView.SetLink(this.viewLink);
        
        StackPanel layoutPanel = new StackPanel();
        layoutPanel.Children.Add(this.stockNameTextBox);
        layoutPanel.Children.Add(this.inflowGridViewPanel);
        layoutPanel.Margin = new Thickness(border);
        this.Content = layoutPanel;
    }
    
    /// <summary>
    /// It handles event when user adds a new inflow.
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
        // Labels are set before the controls so the header matches the stock whose inflows are
        // bound next.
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
    	// Reattaching throws away uncommitted edits so the grid shows the stock's stored inflows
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
            this.stockNameTextBox.Text = inflowsForText.Replace("{0}", this.ItemLabel);
        }
        else
        {
            // Any item that is not a flow element clears the header.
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
            // The controls are shown only after the binding points at the stock's inflow slot, so
            // no row shows stale data.
            this.viewLink.SetLink(stockItem.FlowProvider().Select(FlowSlots.Inflow));
            this.inflowGridView.IsEnabled = true;
            this.ShowControls(true);
        }
        else
        {
        	// On the way out the order is reversed: the controls are hidden and disabled before
        	// the link is cleared.
        	this.ShowControls(false);
            this.inflowGridView.IsEnabled = false;
            this.viewLink.SetLink(null);
        }
    }
}
