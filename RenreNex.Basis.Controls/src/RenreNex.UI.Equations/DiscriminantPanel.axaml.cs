/*
 * Edits either a stock's type or a reservoir plot series' direction and speciality through combo
 * boxes placed in one horizontal stack. Attaching loads option state and then reads the edited
 * object. SetStock, SetReservoir and SetPlotSeries bind that object, subscribe to its change
 * events and call the Apply...Options methods, which preselect items from the model and add or
 * remove each label and box. The panel mode then decides which of those are visible. Committing
 * writes enabled selections back through the Apply...Changes methods, and Tag carries a flow label
 * derived from the current speciality.
 */
using System;
using System.Resources;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

using App;
using Collections;
using Domain;
using App.Tabs;
using Abstractions;
using Stock = Flows.Stock;

namespace RenreNex.UI.Equations;

/// <summary>
/// Represents an equation panel for the Discriminant equation.
/// </summary>
public class DiscriminantPanel: EditorPanelBase
{
    #region Fields

    /// <summary>
    /// Used only as the bottom gap under the general label.
    /// </summary>
    private const int margin = 8;

    /// <summary>
    /// Captions shared by all instances, filled once by the static constructor.
    /// </summary>
    private static readonly string directionText;
    private static readonly string specialityText;
    private static readonly string stockText;
    private static readonly string generalText;

    /// <summary>
    /// Borderless text boxes act as captions; each label and box pair shows only while it is both a
    /// child of panel and visible for the current mode.
    /// </summary>
    private readonly TextBox directionLabel;
    private readonly TextBox specialityLabel;
    private readonly TextBox stockLabel;
    private readonly TextBox generalLabel;

    private readonly ComboBox directionBox;
    private readonly ComboBox specialityBox;
    private readonly ComboBox stockBox;

    private readonly StackPanel panel;

    /// <summary>
    /// General is the enum default, so a new panel starts in General mode without OnTypeChanged
    /// having run.
    /// </summary>
    private enum PanelMode { General, Reservoir, Stock };
    private PanelMode panelMode;

    /// <summary>
    /// Current model bindings; each is replaced only through its Set... method so that event
    /// subscriptions stay paired.
    /// </summary>
    private Stock? stock;
    private Reservoir? reservoir;
    private IPlotSeries? plotSeries;

    #endregion

    #region Constructors

    /// <summary>
    /// Strings come from the resources embedded for this type, looked up by key.
    /// </summary>
    static DiscriminantPanel()
    {
        ResourceManager resources = new ResourceManager(typeof(DiscriminantPanel));
        directionText = resources.GetString("directionText")!;
        specialityText = resources.GetString("specialityText")!;
        stockText = resources.GetString("stockText")!;
        generalText = resources.GetString("generalText")!;
    }

    /// <summary>
    /// Creates a new panel.
    /// </summary>
    public DiscriminantPanel()
    {
        // Every caption except the general one starts hidden, matching the initial General mode.
        this.directionLabel = new TextBox()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Text = directionText,
            BorderThickness = new Thickness(0),
            IsVisible = false,
            Margin = new Thickness(0)
        };
        this.specialityLabel = new TextBox()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Text = specialityText,
            BorderThickness = new Thickness(0),
            IsVisible = false,
            Margin = new Thickness(0)
        };
        this.stockLabel = new TextBox()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Text = stockText,
            BorderThickness = new Thickness(0),
            IsVisible = false,
            Margin = new Thickness(0)
        };
        this.generalLabel = new TextBox()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Text = generalText,
            IsEnabled = true,
            BorderThickness = new Thickness(0),
            IsVisible = true,
            Margin = new Thickness(0, 0, 0, margin)
        };
        this.directionBox = new ComboBox()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            IsVisible = false
        };
        // Items are plain strings; the Selection and Parsing regions map them to and from model
        // values, so a string added here needs matching cases there.
        foreach (object o in GetDirectionItems())
        {
            this.directionBox.Items.Add(o);
        }
        this.directionBox.SelectionChanged += this.OnDirectionSelectionChanged;
        this.specialityBox = new ComboBox()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            IsVisible = false
        };
        foreach (object o in GetSpecialityItems())
        {
            this.specialityBox.Items.Add(o);
        }
        this.specialityBox.SelectionChanged += this.OnSpecialitySelectionChanged;
        this.stockBox = new ComboBox()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            IsVisible = false
        };
        foreach (object o in GetStockItems())
        {
            this.stockBox.Items.Add(o);
        }
        this.stockBox.SelectionChanged += this.OnStockSelectionChanged;
        this.panel = new StackPanel();
        this.panel.Orientation = Orientation.Horizontal;
        // Only the general label starts in the stack; the other labels and boxes are added later
        // by the Apply...Options methods, in the order those run.
        Control[] controls = { this.generalLabel };
        foreach (Control ctrl in controls)
        {
            this.panel.Children.Add(ctrl);
        }
        this.Content = this.panel;
    }

    #endregion

    #region Types

    /// <summary>
    /// The equality guard makes repeated calls with the same mode do nothing; on a load that stays
    /// in General mode nothing is refreshed, which relies on the constructor's initial visibility.
    /// </summary>
    private void OnTypeChanged(PanelMode aValue)
    {
        if (this.panelMode != aValue)
        {
            this.panelMode = aValue;
            this.UpdateVisibility();
            this.ChangeTypePanel();
        }
    }

    /// <summary>
    /// Reservoir mode shows both the direction and speciality pairs, Stock mode only the stock
    /// pair, and General only the general label.
    /// </summary>
    private void UpdateVisibility()
    {
        this.directionLabel.IsVisible = (this.panelMode == PanelMode.Reservoir);
        this.directionBox.IsVisible = (this.panelMode == PanelMode.Reservoir);
        this.specialityLabel.IsVisible = (this.panelMode == PanelMode.Reservoir);
        this.specialityBox.IsVisible = (this.panelMode == PanelMode.Reservoir);
        this.stockLabel.IsVisible = (this.panelMode == PanelMode.Stock);
        this.stockBox.IsVisible = (this.panelMode == PanelMode.Stock);
        this.generalLabel.IsVisible = (this.panelMode == PanelMode.General);
    }

    #endregion

    #region Directions

    /// <summary>
    /// A direction change is only recorded as an edit; the series itself is updated on commit.
    /// </summary>
    private void OnDirectionSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        this.SetModified(true);
    }

    #endregion

    #region Specialities

    /// <summary>
    /// Besides flagging an edit, Tag is refreshed at once so it follows the selection before
    /// commit.
    /// </summary>
    private void OnSpecialitySelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        this.SetModified(true);
        this.UpdateSpecialitySelection();
    }

    private void OnSpecialityOptionsApplied(object? sender, EventArgs e)
    {
        this.UpdateSpecialitySelection();
    }

    /// <summary>
    /// Example: with the box enabled and "overflow" selected, the alignment is Bottom and Tag
    /// becomes the label FlowLabels gives for Bottom; a disabled box clears Tag.
    /// </summary>
    private void UpdateSpecialitySelection()
    {
        if (this.specialityBox.IsEnabled)
        {
            this.Tag = FlowLabels.GetLabel(SpecialityItemToAlignment(this.specialityBox.SelectedItem));
        }
        else
        {
            this.Tag = null;
        }
    }

    #endregion

    #region Stocks

    private void OnStockSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        this.SetModified(true);
    }

    #endregion

    #region Inherited event handlers

    /// <summary>
    /// The stock is bound before the reservoir, and the mode is then chosen from whichever is set.
    /// Programmatic preselection in the Apply...Options methods can raise SelectionChanged, whose
    /// handlers mark the panel modified and set Tag, so both are reset last.
    /// </summary>
    private void OnDataLoaded(EventArgs e)
    {
        this.SetStock(this.GetEditedObject() as Stock);
        this.SetReservoir(this.GetEditedObject() as Reservoir);
        this.OnTypeChanged(this.ContentForGeneralEquation());
        this.Tag = null;
        this.SetModified(false);
    }

    /// <inheritdoc />
    protected override void OnAttached(EventArgs e)
    {
        // Options are applied before the base call and the data load so the boxes reflect the
        // current bindings; OnDataLoaded then rebinds to the edited object.
        this.ApplyStockOptions();
        this.ApplyDirectionOptions();
        this.ApplySpecialityOptions();
        this.Tag = null;
        base.OnAttached(e);
        this.OnDataLoaded(e);
    }

    /// <inheritdoc />
    public override void OnCommit()
    {
        // Each write-back runs only for an enabled box with a bound model; Tag is cleared before
        // the base commit.
        this.ApplyStockChanges();
        this.ApplyDirectionChanges();
        this.ApplySpecialityChanges();
        this.Tag = null;
        base.OnCommit();
    }

    #endregion

    #region General handlers

    /// <summary>
    /// The stock is checked first, so it wins if both bindings are set; with neither set the result
    /// is General.
    /// </summary>
    private PanelMode ContentForGeneralEquation()
    {
        if(this.stock != null)
        {
            return PanelMode.Stock;
        }
        else if(this.reservoir != null)
        {
            return PanelMode.Reservoir;
        }
        else
        {
            return PanelMode.General;
        }
    }

    /// <summary>
    /// ReferenceEquals keeps the same instance from being re-subscribed or re-applied. The old
    /// stock is unsubscribed first so its events stop reaching this panel, and null unbinds and
    /// removes the stock controls.
    /// </summary>
    private void SetStock(Stock? aStock)
    {
        if(!object.ReferenceEquals(this.stock, aStock))
        {
            if(this.stock != null)
            {
                this.stock.StockTypeChanged -= this.OnStockTypeChanged;
                this.stock = null;
            }
            if(aStock != null)
            {
                this.stock = aStock;
                this.stock.StockTypeChanged += this.OnStockTypeChanged;
            }
            this.ApplyStockOptions();
        }
    }

    /// <summary>
    /// Rebinding cascades through ApplyReservoirOptions into SetPlotSeries, which refreshes
    /// direction and speciality.
    /// </summary>
    private void SetReservoir(Reservoir? aReservoir)
    {
        if(!object.ReferenceEquals(this.reservoir, aReservoir))
        {
            if(this.reservoir != null)
            {
                this.reservoir.PlotSeriesChanged -= this.OnReservoirChanged;
                this.reservoir = null;
            }
            if(aReservoir != null)
            {
                this.reservoir = aReservoir;
                this.reservoir.PlotSeriesChanged += this.OnReservoirChanged;
            }
            this.ApplyReservoirOptions();
        }
    }

    /// <summary>
    /// All three series events are removed from the old series before any are added to the new one;
    /// a null series disables and removes the direction and speciality controls.
    /// </summary>
    private void SetPlotSeries(IPlotSeries? aSeries)
    {
        if(!object.ReferenceEquals(this.plotSeries, aSeries))
        {
            if(this.plotSeries != null)
            {
                this.plotSeries.Grouped -= this.OnSeriesGrouped;
                this.plotSeries.Scrolled -= this.OnSeriesScrolled;
                this.plotSeries.Entered -= this.OnSeriesEntered;
                this.plotSeries = null;
            }
            if(aSeries != null)
            {
                this.plotSeries = aSeries;
                this.plotSeries.Grouped += this.OnSeriesGrouped;
                this.plotSeries.Scrolled += this.OnSeriesScrolled;
                this.plotSeries.Entered += this.OnSeriesEntered;
            }
            this.ApplyDirectionOptions();
            this.ApplySpecialityOptions();
        }
    }

    /// <summary>
    /// Model-side changes reload the box and then clear the modified flag, since the selection now
    /// mirrors the model rather than a user edit.
    /// </summary>
    private void OnStockTypeChanged(object? sender, EventArgs e)
    {
        this.ApplyStockOptions();
        this.SetModified(false);
    }

    /// <summary>
    /// Raised when the reservoir swaps its plot series; the panel rebinds to the new one.
    /// </summary>
    private void OnReservoirChanged(object? sender, EventArgs e)
    {
        this.ApplyReservoirOptions();
        this.SetModified(false);
    }

    /// <summary>
    /// Grouping refreshes only the direction box; scrolling and entering refresh only the
    /// speciality box.
    /// </summary>
    private void OnSeriesGrouped(object? sender, EventArgs e)
    {
        this.ApplyDirectionOptions();
        this.SetModified(false);
    }

    private void OnSeriesScrolled(object? sender, EventArgs e)
    {
        this.ApplySpecialityOptions();
        this.SetModified(false);
    }

    private void OnSeriesEntered(object? sender, EventArgs e)
    {
        this.ApplySpecialityOptions();
        this.SetModified(false);
    }

    /// <summary>
    /// Only the general label is added or removed here; the other controls follow their bindings in
    /// the Apply...Options methods, and only their visibility follows the mode.
    /// </summary>
    private void ChangeTypePanel()
    {
        switch (this.panelMode)
        {
            case PanelMode.General:
                this.generalLabel.IsEnabled = true;
                // The Parent null check avoids adding the control twice; the Parent == panel check
                // below avoids removing one this panel doesn't hold.
                if(this.generalLabel.Parent == null)
                {
                    this.panel.Children.Add(this.generalLabel);
                }
                break;
            default:
                this.generalLabel.IsEnabled = false;
                if(this.generalLabel.Parent == this.panel)
                {
                    this.panel.Children.Remove(this.generalLabel);
                }
                break;
        }
    }

    #endregion

    #region Equation stocks

    /// <summary>
    /// Without a stock, the selection is cleared and the pair is disabled and taken out of the
    /// stack; with one, the box is preselected from the stock type and the pair is appended if
    /// missing.
    /// </summary>
    private void ApplyStockOptions()
    {
        if (this.stock == null)
        {
            this.stockBox.SelectedIndex = -1;
            this.stockBox.IsEnabled = false;
            this.stockLabel.IsEnabled = false;
            if (this.stockLabel.Parent == this.panel)
            {
                this.panel.Children.Remove(this.stockLabel);
            }
            if (this.stockBox.Parent == this.panel)
            {
                this.panel.Children.Remove(this.stockBox);
            }
        }
        else
        {
            this.stockBox.SelectedItem = ItemByStockType(this.stock);
            this.stockBox.IsEnabled = true;
            this.stockLabel.IsEnabled = true;
            if (this.stockLabel.Parent == null)
            {
                this.panel.Children.Add(this.stockLabel);
            }
            if (this.stockBox.Parent == null)
            {
                this.panel.Children.Add(this.stockBox);
            }
        }
    }

    private void ApplyStockChanges()
    {
        // IsEnabled is true only after ApplyStockOptions has seen a bound stock, so this matches
        // that method's state.
        if (this.stockBox.IsEnabled && this.stock != null)
        {
            ApplyStockItem(this.stock, this.stockBox.SelectedItem);
        }
    }

    #endregion

    #region Reservoir handlers

    private void ApplyReservoirOptions()
    {
        // A missing reservoir passes null, which unbinds any series.
        this.SetPlotSeries(this.reservoir != null ? this.reservoir.PlotSeries : null);
    }

    private void ApplyDirectionOptions()
    {
        if (this.plotSeries == null)
        {
            this.directionBox.SelectedIndex = -1;
            this.directionBox.IsEnabled = false;
            this.directionLabel.IsEnabled = false;
            if (this.directionLabel.Parent == this.panel)
            {
                this.panel.Children.Remove(this.directionLabel);
            }
            if (this.directionBox.Parent == this.panel)
            {
                this.panel.Children.Remove(this.directionBox);
            }
        }
        else
        {
            // Example: a series with Locked true preselects "biflow".
            this.directionBox.SelectedItem = ItemByDirection(this.plotSeries);
            this.directionBox.IsEnabled = true;
            this.directionLabel.IsEnabled = true;
            if (this.directionLabel.Parent == null)
            {
                this.panel.Children.Add(this.directionLabel);
            }
            if (this.directionBox.Parent == null)
            {
                this.panel.Children.Add(this.directionBox);
            }
        }
    }

    private void ApplyDirectionChanges()
    {
        if (this.directionBox.IsEnabled && this.plotSeries != null)
        {
            ApplyDirectionItem(this.plotSeries, this.directionBox.SelectedItem);
        }
    }

    #endregion

    #region Equation specialities

    private void ApplySpecialityOptions()
    {
        // Speciality needs a series whose Smooth is true; otherwise the panel behaves as if no
        // series were bound. Both branches end by refreshing Tag, so Tag is null whenever the box
        // is disabled.
        if (this.plotSeries == null || !this.plotSeries.Smooth)
        {
            this.specialityBox.SelectedIndex = -1;
            this.specialityBox.IsEnabled = false;
            this.specialityLabel.IsEnabled = false;
            if (this.specialityLabel.Parent == this.panel)
            {
                this.panel.Children.Remove(this.specialityLabel);
            }
            if (this.specialityBox.Parent == this.panel)
            {
                this.panel.Children.Remove(this.specialityBox);
            }
            this.OnSpecialityOptionsApplied(this.specialityBox, EventArgs.Empty);
        }
        else
        {
            this.specialityBox.SelectedItem = ItemBySpeciality(this.plotSeries);
            this.specialityBox.IsEnabled = true;
            this.specialityLabel.IsEnabled = true;
            if (this.specialityLabel.Parent == null)
            {
                this.panel.Children.Add(this.specialityLabel);
            }
            if (this.specialityBox.Parent == null)
            {
                this.panel.Children.Add(this.specialityBox);
            }
            this.OnSpecialityOptionsApplied(this.specialityBox, EventArgs.Empty);
        }
    }

    private void ApplySpecialityChanges()
    {
        if (this.specialityBox.IsEnabled && this.plotSeries != null)
        {
            ApplySpecialityItem(this.plotSeries, this.specialityBox.SelectedItem);
        }
    }

    #endregion Equation specialities

    #region Item lists

    private static object[] GetDirectionItems()
    {
        // The order here sets the dropdown order; the same holds for the other item lists.
        object[] items = { "uniflow", "biflow" };
        return items;
    }

    private static object[] GetSpecialityItems()
    {
        return new object[] { "outflow", "overflow", "leakflow", "unknownflow" };
    }

    private static object[] GetStockItems()
    {
        return new object[] { "integral", "conveyor" };
    }

    #endregion

    #region Selection

    /// <summary>
    /// Locked false reads as "uniflow" and true as "biflow"; ApplyDirectionItem reverses this
    /// mapping.
    /// </summary>
    private static object ItemByDirection(IPlotSeries series)
    {
        if (!series.Locked)
        {
            return "uniflow";
        }
        else
        {
            return "biflow";
        }
    }

    /// <summary>
    /// Any anchor other than Middle, Bottom or Baseline, including Top, reads as "unknownflow",
    /// which writes back as Top.
    /// </summary>
    private static object ItemBySpeciality(IPlotSeries series)
    {
        switch (series.Anchor)
        {
            case TextAlignment2.Middle:
                return "outflow";
            case TextAlignment2.Bottom:
                return "overflow";
            case TextAlignment2.Baseline:
                return "leakflow";
            default:
                return "unknownflow";
        }
    }

    /// <summary>
    /// Each listed Scale value maps to its own string; any other value gives "unknown_stock".
    /// </summary>
    private static object ItemByStockType(Stock stock)
    {
        switch (stock.StockType())
        {
            case Scale.Reservoir:
                return "integral";
            case Scale.Conveyer:
                return "conveyor";
            case Scale.Oven:
                return "oven";
            case Scale.Queue:
                return "queue";
            default:
                return "unknown_stock";
        }
    }

    #endregion

    #region Parsing

    private static void ApplyDirectionItem(IPlotSeries series, object? selectedItem)
    {
        // Locked becomes true only for "biflow"; "uniflow", null or any other value sets it to
        // false.
        series.Locked = object.Equals("biflow", selectedItem);
    }

    /// <summary>
    /// A null or unlisted selection, including "unknownflow", sets Top.
    /// </summary>
    private static void ApplySpecialityItem(IPlotSeries series, object? selectedItem)
    {
        switch (selectedItem as string)
        {
            case "outflow":
                series.Anchor = TextAlignment2.Middle;
                break;
            case "overflow":
                series.Anchor = TextAlignment2.Bottom;
                break;
            case "leakflow":
                series.Anchor = TextAlignment2.Baseline;
                break;
            default:
                series.Anchor = TextAlignment2.Top;
                break;
        }
    }

    /// <summary>
    /// A null or unlisted selection leaves the stock type unchanged, whereas the direction and
    /// speciality write-backs always set a value.
    /// </summary>
    private static void ApplyStockItem(Stock stock, object? selectedItem)
    {
        switch (selectedItem as string)
        {
            case "integral":
                stock.SetStockType(Scale.Reservoir);
                break;
            case "conveyor":
                stock.SetStockType(Scale.Conveyer);
                break;
            case "oven":
                stock.SetStockType(Scale.Oven);
                break;
            case "queue":
                stock.SetStockType(Scale.Queue);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same mapping as ApplySpecialityItem, but returned instead of written, so Tag can show the
    /// alignment before commit.
    /// </summary>
    private static TextAlignment2 SpecialityItemToAlignment(object? itemObject)
    {
        switch (itemObject as string)
        {
            case "outflow":
                return TextAlignment2.Middle;
            case "overflow":
                return TextAlignment2.Bottom;
            case "leakflow":
                return TextAlignment2.Baseline;
            default:
                return TextAlignment2.Top;
        }
    }

    #endregion
}
