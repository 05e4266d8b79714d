/*
 * Holds three pieces: an abstract page-state contract with editor-visibility hooks, a panel that
 * puts a parameter grid beside Up and Down buttons, and the grid itself. LoadFromData builds a
 * FlowParameterList and hands it to the grid's Parameters property. The grid copies the list into
 * a list of ParameterRow adapters that its DataGrid shows. It tracks the selected row and the
 * index of the last row, and raises SelectedIndexChanged and SelectedColumnChanged when either
 * value changes. The panel listens to both events to enable its buttons. Its button clicks reorder
 * the list through MoveParameter and then move the selection with the item.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Domain;
using Diagrams.Styles;
using Collections;
using App;
namespace App {
    /// <summary>
    /// Subclasses implement only the abstract Has... and Set...Open members. The public Is...Shown
    /// and Set...Shown methods are non-virtual pass-throughs to them.
    /// </summary>
    public abstract class PageStateBase {
        public abstract bool IsModified { get; set; }



        public abstract bool IsActive { get; set; }



        public abstract bool IsVisible { get; set; }



        public abstract void Refresh() ;



        public abstract void Commit() ;

        public abstract bool HasEquationEditor();
        public abstract bool HasPlotEditor();
        public abstract bool HasSubdomainEditor();
        public abstract void SetEquationEditorOpen(bool value);
        public abstract void SetPlotEditorOpen(bool value);
        public abstract void SetSubdomainEditorOpen(bool value);
        public abstract void ResetEditors();
        public abstract void ReleaseEditors();

        /// <summary>
        /// To change what these wrappers report, override HasEquationEditor and its siblings; the
        /// wrappers themselves cannot be overridden.
        /// </summary>
        public bool IsEquationEditorShown() { return HasEquationEditor(); }
        public void SetEquationEditorShown(bool value) { SetEquationEditorOpen(value); }
        public bool IsPlotEditorShown() { return HasPlotEditor(); }
        public void SetPlotEditorShown(bool value) { SetPlotEditorOpen(value); }
        public bool IsSubdomainEditorShown() { return HasSubdomainEditor(); }
        public void SetSubdomainEditorShown(bool value) { SetSubdomainEditorOpen(value); }
    }
}



namespace RenreNex.UI.Parameters {
    public class FlowParameterGridPanel : UserControl {
        private const int Spacing = 4;
        private static readonly string upText;
        private static readonly string downText;
        private FlowParameterGridView gridView;
        private Avalonia.Controls.Button upButton;
        private Avalonia.Controls.Button downButton;
        private Avalonia.Controls.Panel buttonPanel;
        /// <summary>
        /// Loads both button captions once per type from the resources tied to
        /// FlowParameterGridPanel, so every panel instance shares them.
        /// </summary>
        static FlowParameterGridPanel() {
            ResourceManager resManager = new ResourceManager(typeof(FlowParameterGridPanel));
            upText = resManager.GetString("upText");
            downText = resManager.GetString("downText");
        }
        /// <summary>
        /// Both buttons start disabled because the grid begins with no selection (-1). Selection
        /// changes refresh both buttons. SelectedColumnChanged, which the grid raises when its
        /// last-row index changes, refreshes only Down, since Up depends on the selection alone.
        /// </summary>
        public FlowParameterGridPanel() {
            gridView = new FlowParameterGridView();
            gridView.SelectedIndexChanged += new System.EventHandler(this.OnGridSelectedIndexChanged);
            gridView.SelectedColumnChanged += new System.EventHandler(this.OnGridMaxIndexChanged);
            upButton = new Avalonia.Controls.Button();
            upButton.Content = upText;
            upButton.IsEnabled = false;
            upButton.Margin = new Thickness(4);
            upButton.Click += new System.EventHandler<RoutedEventArgs>(this.OnUpButtonClick);
            downButton = new Avalonia.Controls.Button();
            downButton.Content = downText;
            downButton.IsEnabled = false;
            downButton.Margin = new Thickness(4);
            downButton.Click += new System.EventHandler<RoutedEventArgs>(this.OnDownButtonClick);
            buttonPanel = new Avalonia.Controls.StackPanel();
            buttonPanel.VerticalAlignment = VerticalAlignment.Center;
            buttonPanel.Margin = new Thickness(4);
            buttonPanel.Children.Add(upButton);
            buttonPanel.Children.Add(downButton);
            Avalonia.Controls.StackPanel rootPanel = new Avalonia.Controls.StackPanel();
            rootPanel.Orientation = Orientation.Horizontal;
            rootPanel.Children.Add(gridView);
            rootPanel.Children.Add(buttonPanel);
            this.Content = rootPanel;
        }
        public FlowParameterGridView GridView {
            get {
                return gridView;
            }
        }
        /// <summary>
        /// Shows the flows given, or none.
        /// </summary>
        public void LoadFromData(IChartElement[] flows) {
            // A null argument leaves list null, which clears the grid's parameters. Any other
            // array gets a fresh list on each call.
            FlowParameterList list = null;
            if (flows != null) {
                list = new FlowParameterList();
                list.Load(flows);
            }
            gridView.Parameters = list;
        }
        public Avalonia.Controls.Panel ButtonPanel {
            get {
                return buttonPanel;
            }
        }
        private void OnGridSelectedIndexChanged(object sender, EventArgs e) {
            this.UpdateUpButton();
            this.UpdateDownButton();
        }
        private void OnGridMaxIndexChanged(object sender, EventArgs e) {
            this.UpdateDownButton();
        }
        /// <summary>
        /// Up needs a row above the selection: -1 (no selection) and 0 (first row) both disable it.
        /// </summary>
        private void UpdateUpButton() {
            upButton.IsEnabled = gridView.SelectedIndex > 0;
        }
        /// <summary>
        /// With 3 rows MaxIndex is 2: a selection of 1 enables Down, while a selection of 2 or -1
        /// disables it.
        /// </summary>
        private void UpdateDownButton() {
            downButton.IsEnabled = 0 <= gridView.SelectedIndex && gridView.SelectedIndex < gridView.MaxIndex;
        }
        private void OnUpButtonClick(object sender, RoutedEventArgs e) {
            this.MoveUp();
        }
        private void OnDownButtonClick(object sender, RoutedEventArgs e) {
            this.MoveDown();
        }
        /// <summary>
        /// Relies on the Up button being enabled only when the selection is 1 or more. The item is
        /// moved first, then SelectedIndex is set to its new slot, so the highlight follows it. For
        /// example, selection 2 moves the parameter to 1 and selects 1. Setting SelectedIndex
        /// raises SelectedIndexChanged, which refreshes both buttons.
        /// </summary>
        private void MoveUp() {
            if (gridView.Parameters != null) {
                int i = gridView.SelectedIndex;
                gridView.Parameters.MoveParameter(i, i - 1);
                gridView.SelectedIndex = i - 1;
            }
        }
        /// <summary>
        /// Mirror of MoveUp. The Down button is enabled only below MaxIndex, so i + 1 stays in
        /// range. For example, selection 0 of 3 rows moves the item to 1 and selects 1.
        /// </summary>
        private void MoveDown() {
            if (gridView.Parameters != null) {
                int i = gridView.SelectedIndex;
                gridView.Parameters.MoveParameter(i, i + 1);
                gridView.SelectedIndex = i + 1;
            }
        }
    }
}



namespace RenreNex.UI.Parameters {
    /// <summary>
    /// Represents a control that presents the dataflow parameters in the tabular form.
    /// </summary>
    public partial class FlowParameterGridView : UserControl {
        private const string PriorityName = "Priority";
        private const string SpecialityName = "Speciality";
        private const string VariableName = "Variable";
        private const string UnidirectionalName = "Unidirectional";
        private static readonly string priorityText;
        private static readonly string specialityText;
        private static readonly string nameText;
        private static readonly string bidirectionalText;
        private Avalonia.Controls.DataGrid dataGrid;
        /// <summary>
        /// Shared by every instance. VisibleKinds clones on both get and set, so callers never hold
        /// a reference to this array or to an instance's array.
        /// </summary>
        private static readonly TextAlignment2[] DefaultVisibleKinds;
        private FlowParameterList parameters;
        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate calls; CanUpdate is true only when the calls are
        /// balanced back to zero.
        /// </summary>
        private int updateLockCount;
        static FlowParameterGridView() {
            DefaultVisibleKinds = new TextAlignment2[] { TextAlignment2.Middle, TextAlignment2.Bottom, TextAlignment2.Baseline, TextAlignment2.Top };
            ResourceManager resManager = new ResourceManager(typeof(FlowParameterGridView));
            priorityText = resManager.GetString("priorityText");
            specialityText = resManager.GetString("specialityText");
            nameText = resManager.GetString("nameText");
            bidirectionalText = resManager.GetString("bidirectionalText");
        }
        /// <summary>
        /// Adapter the DataGrid columns bind to by property name. IsBidirectional reads and writes
        /// the element's Dirty flag directly, so toggling the check box changes the element itself.
        /// </summary>
        private class ParameterRow {
            public IChartElement parameter;
            public ParameterRow(IChartElement t) {
                parameter = t;
            }
            public string ParameterName {
                get {
                    return parameter.GetName().ToString();
                }
            }
            public bool IsBidirectional {
                get {
                    return parameter.Dirty;
                }
                set {
                    parameter.Dirty = value;
                }
            }
        }
        /// <summary>
        /// Replaced by a new list on each rebuild and reassigned as ItemsSource, so the grid always
        /// receives a fresh source.
        /// </summary>
        private List<ParameterRow> rows = new List<ParameterRow>();
        /// <summary>
        /// -1 means nothing is selected; maxIndex is -1 while there are no rows.
        /// </summary>
        private int selectedIndex = -1;
        private int maxIndex = -1;
        private TextAlignment2[] visibleKinds = DefaultVisibleKinds;
        /// <summary>
        /// The two columns bind to ParameterRow properties by name. CurrentCellChanged keeps
        /// selectedIndex in step with user clicks. The grid sits in a scroll viewer limited to
        /// 300–500 by 100–500.
        /// </summary>
        public FlowParameterGridView() {
            dataGrid = new Avalonia.Controls.DataGrid();
            dataGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            dataGrid.VerticalAlignment = VerticalAlignment.Stretch;
            dataGrid.SelectionMode = DataGridSelectionMode.Single;
            System.Collections.ObjectModel.ObservableCollection<DataGridColumn> columns1 = dataGrid.Columns;
            DataGridTextColumn nameColumn = new DataGridTextColumn();
            nameColumn.Header = nameText;
            nameColumn.Binding = new Binding("ParameterName", BindingMode.Default);
            columns1.Add(nameColumn);
            System.Collections.ObjectModel.ObservableCollection<DataGridColumn> columns2 = dataGrid.Columns;
            DataGridCheckBoxColumn bidirectionalColumn = new DataGridCheckBoxColumn();
            bidirectionalColumn.Header = bidirectionalText;
            bidirectionalColumn.Binding = new Binding("IsBidirectional", BindingMode.Default);
            columns2.Add(bidirectionalColumn);
            dataGrid.ItemsSource = rows;
            dataGrid.CurrentCellChanged += new System.EventHandler<System.EventArgs>(this.OnCurrentCellChanged);
            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.Content = dataGrid;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.MinWidth = 300;
            scrollViewer.MinHeight = 100;
            scrollViewer.MaxWidth = 500;
            scrollViewer.MaxHeight = 500;
            Border border = new Border();
            border.BorderThickness = new Thickness(1);
            border.Child = scrollViewer;
            this.Content = border;
        }
        /// <summary>
        /// Gets or sets the row selected by user.
        /// </summary>
        public int SelectedIndex {
            get {
                return selectedIndex;
            }
            // A value equal to the current one is ignored. Otherwise SelectRow applies the value
            // only if it is in range and then copies back the grid's own selection. An
            // out-of-range value therefore leaves SelectedIndex unchanged.
            set {
                if (selectedIndex != value) {
                    this.SelectRow(value);
                }
            }
        }
        /// <summary>
        /// Gets the index of the last row.
        /// </summary>
        public int MaxIndex {
            get {
                return maxIndex;
            }
        }
        /// <summary>
        /// Occurs when the selected row changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged;
        /// <summary>
        /// Occurs when the index of the last row changed.
        /// </summary>
        public event EventHandler SelectedColumnChanged;
        /// <summary>
        /// Raises the <c>SelectedIndexChanged</c> event.
        /// </summary>
        protected virtual void OnSelectedIndexChanged(EventArgs e) {
            if (SelectedIndexChanged != null) {
                SelectedIndexChanged(this, e);
            }
        }
        /// <summary>
        /// Raises the <c>SelectedColumnChanged</c> event.
        /// </summary>
        protected virtual void OnSelectedColumnChanged(EventArgs e) {
            if (SelectedColumnChanged != null) {
                SelectedColumnChanged(this, e);
            }
        }
        /// <summary>
        /// Raises SelectedIndexChanged only on a real change, so repeated SelectRow calls with the
        /// same result stay silent.
        /// </summary>
        private void SetSelectedIndex(int value) {
            if (selectedIndex != value) {
                selectedIndex = value;
                this.OnSelectedIndexChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raises SelectedColumnChanged whenever the last-row index changes, for example from -1 to
        /// 2 when three rows appear.
        /// </summary>
        private void SetMaxIndex(int value) {
            if (maxIndex != value) {
                maxIndex = value;
                this.OnSelectedColumnChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// The setter brackets the change with ParameterListChanging and ParameterListChanged. A
        /// null value restores DefaultVisibleKinds.
        /// </summary>
        public TextAlignment2[] VisibleKinds {
            get {
                return (TextAlignment2[])visibleKinds.Clone();
            }
            set {
                this.OnParameterListChanging(EventArgs.Empty);
                visibleKinds = value == null ? DefaultVisibleKinds : (TextAlignment2[])value.Clone();
                this.OnParameterListChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Occurs before the parameter list changes.
        /// </summary>
        public event EventHandler ParameterListChanging;
        /// <summary>
        /// Occurs after the parameter list changed.
        /// </summary>
        public event EventHandler ParameterListChanged;
        /// <summary>
        /// Raises the <c>ParameterListChanging</c> event.
        /// </summary>
        protected virtual void OnParameterListChanging(EventArgs e) {
            if (ParameterListChanging != null) {
                ParameterListChanging(this, e);
            }
        }
        /// <summary>
        /// Raises the <c>ParameterListChanged</c> event.
        /// </summary>
        protected virtual void OnParameterListChanged(EventArgs e) {
            // Rows are refreshed before subscribers are notified, so handlers see the new rows.
            // The refresh is skipped when no list is bound or the list reports it is not loaded.
            if (parameters != null && parameters.IsLoaded()) {
                this.RefreshRows();
            }
            if (ParameterListChanged != null) {
                ParameterListChanged(this, e);
            }
        }
        /// <summary>
        /// Gets or sets the parameters bound to grid.
        /// </summary>
        public FlowParameterList Parameters {
            get {
                return parameters;
            }
            set {
                if (parameters != value) {
                    this.OnParametersChanging(EventArgs.Empty);
                    parameters = value;
                    this.OnParametersChanged(EventArgs.Empty);
                }
            }
        }
        public event EventHandler SelectionCommitting;
        public event EventHandler SelectionCommitted;
        /// <summary>
        /// Removal works with a new delegate instance because delegates compare equal by target and
        /// method.
        /// </summary>
        private void DetachParameter(IChartElement parameter) {
            parameter.AxisMoved -= new AxisEventHandler(this.HandleParameterEvent);
        }
        private void AttachParameter(IChartElement parameter) {
            parameter.AxisMoved += new AxisEventHandler(this.HandleParameterEvent);
        }
        /// <summary>
        /// Subscribes to the element carried in the event data. It then rebuilds the rows and
        /// restores the previous selection; no selection (-1) becomes row 0.
        /// </summary>
        private void HandleParameterEvent(object sender, ParameterEventArgs e) {
            this.AttachParameter((IChartElement)((ParameterEventArgsWrapper)e).GetData());
            int i = Math.Max(0, dataGrid.SelectedIndex);
            this.RebuildRows();
            this.SelectRow(i);
            this.UpdateMaxIndex();
        }
        /// <summary>
        /// Unsubscribes from the element carried in the event data. The previous selection is
        /// clamped to parameters.Count - 1: with a selection of 2 and Count now 2, row 1 is
        /// selected.
        /// </summary>
        private void HandleParameterRemoval(object sender, ParameterEventArgs e) {
            this.DetachParameter((IChartElement)((ParameterEventArgsWrapper)e).GetData());
            int i = Math.Min(dataGrid.SelectedIndex, parameters.Count - 1);
            this.RebuildRows();
            this.SelectRow(i);
            this.UpdateMaxIndex();
        }
        /// <summary>
        /// Selects the index the event reports instead of keeping the previous selection.
        /// </summary>
        private void HandleParameterEvent(object sender, CldArrowDefinition e) {
            this.RebuildRows();
            this.SelectRow(e.GetIndex());
            this.UpdateMaxIndex();
        }
        /// <summary>
        /// Same as the overload above: the rows are rebuilt and the index carried by the event is
        /// selected.
        /// </summary>
        private void HandleParameterEvent(object sender, ParameterIndexEventArgs e) {
            this.RebuildRows();
            this.SelectRow(e.GetIndex());
            this.UpdateMaxIndex();
        }
        /// <summary>
        /// Plain notifications need no new subscription, only a refresh that keeps the current
        /// selection.
        /// </summary>
        private void HandleParameterEvent(object sender, EventArgs e) {
            this.RefreshRows();
        }
        private void HandleParameterRemoval(object sender, EventArgs e) {
            this.RefreshRows();
        }
        /// <summary>
        /// An out-of-range index does not touch the grid. In both cases selectedIndex is then
        /// copied from the grid, so the field mirrors what the DataGrid actually shows.
        /// </summary>
        private void SelectRow(int rowIndex) {
            if (0 <= rowIndex && rowIndex < rows.Count) {
                dataGrid.SelectedIndex = rowIndex;
            }
            this.SetSelectedIndex(dataGrid.SelectedIndex);
        }
        /// <summary>
        /// rows.Count - 1 gives the last-row index, or -1 when empty.
        /// </summary>
        private void UpdateMaxIndex() {
            this.SetMaxIndex(rows.Count - 1);
        }
        /// <summary>
        /// The selection is clamped to the old row range before rebuilding. With no selection and 4
        /// rows, Min(3, -1) is -1 and Max(0, -1) is 0, so row 0 is chosen. With 0 rows the result
        /// is also 0, which SelectRow then ignores as out of range.
        /// </summary>
        private void RefreshRows() {
            int i = Math.Max(0, Math.Min(rows.Count - 1, dataGrid.SelectedIndex));
            this.RebuildRows();
            this.SelectRow(i);
            this.UpdateMaxIndex();
        }
        /// <summary>
        /// Reads parameters.Count, so a list must be bound before this runs. The callers reach it
        /// only through events or the loaded check in OnParameterListChanged.
        /// </summary>
        private void RebuildRows() {
            rows = new List<ParameterRow>();
            for (int i = 0; i < parameters.Count; i++) {
                rows.Add(new ParameterRow(parameters.GetParameter(i)));
            }
            dataGrid.ItemsSource = rows;
        }
        /// <summary>
        /// Keeps selectedIndex synced after user navigation; SetSelectedIndex raises the event only
        /// if the row actually changed.
        /// </summary>
        private void OnCurrentCellChanged(object sender, EventArgs e) {
            this.SelectRow(dataGrid.SelectedIndex);
        }
        protected bool CanUpdate {
            get {
                return updateLockCount == 0;
            }
        }
        /// <summary>
        /// Must pair with BeginUpdate; an extra call drives the count below zero, and CanUpdate
        /// then stays false.
        /// </summary>
        private void EndUpdate() {
            updateLockCount--;
        }
        private void BeginUpdate() {
            updateLockCount++;
        }
    }
}
