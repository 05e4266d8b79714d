using System;
using System.Linq;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;

using Domain;
using App.Tabs;
using Stock = Flows.Stock;
using Diagrams.Parameters;

using App;
using RenreNex.UI.Parameters;

namespace RenreNex.UI.Equations;

/// <summary>
/// Represents a panel for defining inflows for a stock.
/// </summary>
public partial class InflowPanel : EditorPanelBase
{
    // Spacing (in pixels) between controls.
    private const int spacing = 8;
    
    // Strings.
    private static string inflowsForText;

    /// <summary>
    /// The caption template is loaded once per type, so every panel shares the same text and a
    /// placeholder of "{0}" is expected in it.
    /// </summary>
    static InflowPanel()
    {
        var resmgr = new ResourceManager(typeof(InflowPanel));
        inflowsForText = resmgr.GetString("inflowsForText");
    }
    
    private TextBox inflowsForLabel;
    private FlowParameterGridPanel inflowsPanel;
    private FlowParameterGridView inflowsView;
    private CodeEventCollector collector;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="InflowPanel"/> class.
    /// </summary>
    public InflowPanel()
    {
        inflowsForLabel = new TextBox();
        inflowsForLabel.BorderThickness = new Avalonia.Thickness(0);
        inflowsForLabel.Margin = new Avalonia.Thickness(0);

        // The collector is created before the grid view so that the view can be handed it and
        // report edits through this panel.
        collector = new CodeEventCollector();
        collector.CodeChanged += this.OnCodeChanged;
        
        inflowsPanel = new FlowParameterGridPanel();
        inflowsView = inflowsPanel.GridView;
        // The grid stays disabled until a stock is attached, so nothing can be edited without a
        // target.
        inflowsView.IsEnabled = false;
        inflowsView.SetEventCollector(collector);
        
        // Set content.
        var panel = new StackPanel();
        panel.Children.Add(inflowsForLabel);
        panel.Children.Add(inflowsPanel);
        panel.Margin = new Avalonia.Thickness(spacing);
        this.Content = panel;
    }

    /// <summary>
    /// Forwards edits raised by the collector to the base panel's own change notification.
    /// </summary>
    private void OnCodeChanged(object? sender, EventArgs e)
    {
        SetModified(true);
    }

    /// <summary>
    /// Show with a new value if applicable.
    /// </summary>
    protected override void OnAttached(EventArgs e)
    {
        // Caption and grid are refreshed before the base handler runs, so anything reacting to
        // attachment sees the current stock.
        RefreshCaption();
        RefreshGrid();
        SetModified(false);
        
        base.OnAttached(e);
    }
    
    /// <summary>
    /// Refresh the caption.
    /// </summary>
    protected override void OnDetached(EventArgs e)
    {
        // The caption is refreshed after the base handler, so it reflects the parameter state left
        // by detaching.
        base.OnDetached(e);
        RefreshCaption();
    }
    
    protected override void OnRefreshed(EventArgs e)
    {
        base.OnRefreshed(e);
        RefreshCaption();
    }

    /// <summary>
    /// Completes the editing if it has not been yet done; the stock takes the order of the grid.
    /// </summary>
    public override void OnCommit()
    {
        // Pending grid edits are committed only while someone listens for code changes, and before
        // the base connects.
        if (collector.CodeChanged != null) {
            inflowsView.FinishEditing();
        }
        if (GetEditedObject() is Stock stock) {
            var inflows = stock.GetConnections().GetFlows(Alignment.Left);
            inflows.Clear();
            for (int i = 0; i < inflowsView.Parameters.Count; i++) {
                inflows.Add(inflowsView.Parameters.GetParameter(i));
            }
        }
        
        base.OnCommit();
    }

    /// <summary>
    /// Rolls back the pending changes if any.
    /// </summary>
    public override void OnReset()
    {
        // Pending changes are rolled back before the base disconnects, so they never reach the
        // detached object.
        if (collector.CodeChanged != null) {
            collector.RollbackChanges();
        }
        
        base.OnReset();
    }

    private void RefreshCaption()
    {
        if (GetEditedObject() is Stock) {
            // Only a stock has inflows; any other parameter object leaves the caption empty.
            inflowsForLabel.Text = inflowsForText.Replace("{0}", GetModelName());
        } else {
            inflowsForLabel.Text = "";
        }        
    }
    
    private void RefreshGrid()
    {
        if (GetEditedObject() is Stock stock) {
            // The inflows are copied into an array, so the grid works on a snapshot rather than
            // the live sequence until it is committed.
            inflowsPanel.LoadFromData(stock.InflowSeq.ToArray());
            inflowsView.IsEnabled = true;        
            SetActive(true);
        } else {
            // For a non-stock the view is hidden and disabled before the data is cleared, the
            // reverse of the loading order.
            SetActive(false);
            inflowsView.IsEnabled = false;
            inflowsPanel.LoadFromData(null);
        }        
    }
}
