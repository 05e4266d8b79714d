/*
 * Shows the parameters of a bound flow as rows in a data grid wrapped in a scroll viewer and
 * border, and tracks a selected row index and a maximum index (row count minus one), raising
 * SelectedIndexChanged and MaxIndexChanged when either changes. Rows are rebuilt by FillRows from
 * the flow's indexed items. EnsureRows then pushes a selection into the grid and reads the grid's
 * selection back, and UpdateMaxIndex publishes the new last index. UpdateRows runs that sequence
 * while clamping the current selection. Grid cell changes feed back through EnsureRows, so the
 * stored index follows the user's clicks, and every event uses lock-free compare-exchange
 * accessors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Documents;

namespace RenreNex.UI.Parameters
{
    /// <summary>
    /// Represents a grid view to select different flow parameters.
    /// </summary>
    public partial class FlowParameterGridView: UserControl
    {
        const string PriorityColumn = "Priority";
        const string SpecialityColumn = "Speciality";
        const string VariableColumn = "Variable";
        const string UndirectionalColumn = "Unidirectional";

        /// <summary>
        /// Header texts are loaded once per type from the resource manager in the static
        /// constructor; nameText and bidirectionalText label the two grid columns.
        /// </summary>
        static readonly string priorityText;
        static readonly string specialityText;
        static readonly string nameText;
        static readonly string bidirectionalText;

        DataGrid grid;
        /// <summary>
        /// This field backs SelectedIndexChanged. Likewise, gridRowCountChanged backs
        /// MaxIndexChanged, and gridChanging and gridChanged back KindsChanging and KindsChanged.
        /// </summary>
        EventHandler measuringChanged;
        EventHandler gridRowCountChanged;
        EventHandler gridChanging;
        EventHandler gridChanged;
        /// <summary>
        /// The flow whose items become rows; it stays null until Flow is assigned.
        /// </summary>
        IBindingTarget flowList;
        EventHandler flowChanging;
        EventHandler flowChanged;
        /// <summary>
        /// Counter used by SuspendNotifications and ResumeNotifications; notifications count as
        /// enabled only while it is zero, so each suspend needs a matching resume.
        /// </summary>
        int notificationLockCount;

        /// <summary>
        /// Rows shown by the grid. FillRows replaces this list with a new instance rather than
        /// clearing it.
        /// </summary>
        List<ParameterRow> flowViewItems = new List<ParameterRow>();
        /// <summary>
        /// Mirrors grid.SelectedIndex through DoSelectedIndex; -1 means no row is selected.
        /// </summary>
        int rowIndex = -1;
        /// <summary>
        /// Last valid row index, that is, the row count minus one. For example, three rows give 2,
        /// and it stays -1 before any fill or when there are no rows.
        /// </summary>
        int gridRowCount = -1;
        
        /// <summary>
        /// Fallback used whenever Kinds is set to null.
        /// </summary>
        static readonly ParameterKind[] defaultMeasuringKind =
            new ParameterKind[]
            {
                ParameterKind.QueueCount,
                ParameterKind.QueueWaitTimeFor,
                ParameterKind.QueueInputFor,
                ParameterKind.QueueOutputFor
            };

        /// <summary>
        /// Kinds clones on both get and set, so no caller holds a reference to this array.
        /// </summary>
        ParameterKind[] measuringKind = defaultMeasuringKind;

        /// <summary>
        /// Initializes the class.
        /// </summary>
        static FlowParameterGridView()
        {
            System.Resources.ResourceManager res = new System.Resources.ResourceManager(typeof(FlowParameterGridView));
            priorityText = res.GetString("priorityText");
            specialityText = res.GetString("specialityText");
            nameText = res.GetString("nameText");
            bidirectionalText = res.GetString("bidirectionalText");
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public FlowParameterGridView()
            : base()
        {
            grid = new DataGrid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.VerticalAlignment = VerticalAlignment.Stretch;
            grid.AllowDrop = false;
            grid.CanUserAddRows = false;
            grid.CanUserDeleteRows = false;
            grid.AutoGenerateColumns = false;
            grid.IsReadOnly = false;
            // With single selection, grid.SelectedIndex identifies one row. Because rows cannot be
            // added or deleted by the user, the row count changes only through FillRows.
            grid.SelectionMode = DataGridSelectionMode.Single;
            grid.Columns.Add(new DataGridTextColumn() { Header = nameText, Binding = new Binding("ParameterName") });
            // TwoWay binding with a PropertyChanged trigger writes each checkbox toggle into
            // ParameterRow.IsBidirectional at once, without waiting for the row edit to commit.
            Binding bidirectionalBining = new Binding("IsBidirectional") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            grid.Columns.Add(new DataGridCheckBoxColumn() { Header = bidirectionalText, Binding = bidirectionalBining });
            grid.ItemsSource = flowViewItems;
            // Current-cell changes drive GridSelectionChanged, which copies the grid's selection
            // into rowIndex.
            grid.CurrentCellChanged += this.GridSelectionChanged;
            ScrollViewer viewer = new ScrollViewer();
            viewer.Content = grid;
            viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            viewer.MinWidth = 300.0;   // minimum width
            viewer.MinHeight = 100.0;  // minimum height
            viewer.MaxWidth = 500.0;   // maximum width
            viewer.MaxHeight = 500.0; // maximum height
            Border border = new Border();
            border.BorderThickness = new Thickness(1.0);
            border.Child = viewer;
            this.Content = border;
        }

        /// <summary>
        /// Gets or sets the selected row index.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.rowIndex;
            }
            set
            {
                // Only a different value is passed on. EnsureRows selects the row only when the
                // value lies within 0..Count-1; otherwise it re-reads the grid's current
                // selection, so with 3 rows, setting 5 leaves SelectedIndex unchanged.
                if (this.rowIndex != value)
                {
                    this.EnsureRows(value);
                }
            }
        }

        /// <summary>
        /// Gets the maximum row index.
        /// </summary>
        public int MaxIndex
        {
            get
            {
                // Set only by UpdateMaxIndex.
                return this.gridRowCount;
            }
        }

        /// <summary>
        /// Occur when a value of the property was changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged
        {
            add
            {
                // Combines the handler into a new delegate, and CompareExchange stores it only if
                // the field still holds the snapshot taken. If another thread changed the field
                // meanwhile, the loop retries with the newer value, so no lock is needed.
                EventHandler handler2;
                EventHandler handler = this.measuringChanged;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.measuringChanged, handler3, handler2);
                } while (handler != handler2);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that is not
                // subscribed leaves the list unchanged.
                EventHandler handler2;
                EventHandler handler = this.measuringChanged;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.measuringChanged, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Occur when a value of the property was changed.
        /// </summary>
        public event EventHandler MaxIndexChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler handler = this.gridRowCountChanged;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.gridRowCountChanged, handler3, handler2);
                } while (handler != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler handler = this.gridRowCountChanged;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.gridRowCountChanged, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Raises the event SelectedIndexChanged.
        /// </summary>
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            // Copying the field to a local first means a concurrent removal cannot null it between
            // the check and the call.
            var handler = this.measuringChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the event MaxIndexChanged.
        /// </summary>
        protected virtual void OnMaxIndexChanged(EventArgs e)
        {
            var handler = this.gridRowCountChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Do the action as SelectedIndex.
        /// </summary>
        private void DoSelectedIndex(int value)
        {
            // Raises the event only on an actual change, so repeated EnsureRows calls with the
            // same selection stay silent.
            if (this.rowIndex != value)
            {
                this.rowIndex = value;
                this.OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Do the action as MaxIndex.
        /// </summary>
        private void DoMaxIndex(int value)
        {
            // Raises MaxIndexChanged only when the last index really changes, for example from 2
            // to 1 after a row disappears.
            if (this.gridRowCount != value)
            {
                this.gridRowCount = value;
                this.OnMaxIndexChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the parameter kinds that should be displayed in the grid view.
        /// </summary>
        public ParameterKind[] Kinds
        {
            get
            {
                // Returns a copy, so edits to the returned array do not affect the grid.
                return (ParameterKind[])measuringKind.Clone();
            }
            set
            {
                // Changing is raised before the array is replaced, so its handlers still read the
                // old kinds; Changed follows the replacement.
                this.OnKindsChanging(EventArgs.Empty);
                measuringKind = ((value == null) ? defaultMeasuringKind : (ParameterKind[])value.Clone());
                this.OnKindsChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occur when a value of the property was changing.
        /// </summary>
        public event EventHandler KindsChanging
        {
            add
            {
                EventHandler handler2;
                EventHandler handler = this.gridChanging;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.gridChanging, handler3, handler2);
                } while (handler != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler handler = this.gridChanging;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.gridChanging, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Occur when a value of the property was changed.
        /// </summary>
        public event EventHandler KindsChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler handler = this.gridChanged;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.gridChanged, handler3, handler2);
                } while (handler != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler handler = this.gridChanged;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.gridChanged, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Raises the event KindsChanging.
        /// </summary>
        protected virtual void OnKindsChanging(EventArgs e)
        {
            var handler = this.gridChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the event KindsChanged.
        /// </summary>
        protected virtual void OnKindsChanged(EventArgs e)
        {
            // Rows are rebuilt only when a flow is set and reports priority use. Otherwise the
            // grid is left as it was. The rebuild happens before handlers run, so they see the
            // updated rows.
            if ((this.flowList != null) && this.flowList.IsPriorityUsed)
            {
                this.UpdateRows();
            }
            var handler = this.gridChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the flow whose parameters are displayed.
        /// </summary>
        public IBindingTarget Flow 
        {
            get
            {
                return this.flowList;
            }
            set
            {
                // Compares by reference, so assigning the same instance raises nothing, while a
                // different instance raises both events even if it compares equal.
                if (object.ReferenceEquals(this.flowList, value) == false)
                {
                    this.OnFlowChanging(EventArgs.Empty);
                    this.flowList = value;
                    this.OnFlowChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occur when a value of the property was changing.
        /// </summary>
        public event EventHandler FlowChanging
        {
            add
            {
                EventHandler handler2;
                EventHandler handler = this.flowChanging;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.flowChanging, handler3, handler2);
                } while (handler != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler handler = this.flowChanging;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.flowChanging, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Occur when a value of the property was changed.
        /// </summary>
        public event EventHandler FlowChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler handler = this.flowChanged;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.flowChanged, handler3, handler2);
                } while (handler != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler handler = this.flowChanged;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.flowChanged, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Subscribes to the changes of the parameter.
        /// </summary>
        private void SubscribeParameter(FlowParameter parameter)
        {
            // Unsubscribing with a newly created delegate works because delegates with the same
            // target and method compare equal.
            parameter.Changed += new ParameterChangedHandler(this.FlowItemChanged);
        }

        /// <summary>
        /// Unsubscribes from the changes of the parameter.
        /// </summary>
        private void UnsubscribeParameter(FlowParameter parameter)
        {
            parameter.Changed -= new ParameterChangedHandler(this.FlowItemChanged);
        }

        /// <summary>
        /// Handles the event.
        /// </summary>
        private void FlowItemChanged(object sender, RowIndexEventArgs e)
        {
            // FillRows must run before EnsureRows so that the range check uses the new row count.
            // The selection then moves to the row index carried by the event, and the max index is
            // republished last.
            this.FillRows();
            this.EnsureRows(e.Index);
            this.UpdateMaxIndex();
        }

        /// <summary>
        /// Handles the event.
        /// </summary>
        private void FlowItemChanged(object sender, RowMoveEventArgs e)
        {
            // Same sequence for a move, so the selection follows the moved row to e.Index.
            this.FillRows();
            this.EnsureRows(e.Index);
            this.UpdateMaxIndex();
        }

        /// <summary>
        /// Handles the event.
        /// </summary>
        private void FlowItemChanged(object sender, EventArgs e)
        {
            // Changes without a row index keep the current selection through UpdateRows.
            this.UpdateRows();
        }

        /// <summary>
        /// Handles the event.
        /// </summary>
        private void FlowListChanged(object sender, EventArgs e)
        {
            this.UpdateRows();
        }

        /// <summary>
        /// Selects the row with the specified index in the grid.
        /// </summary>
        private void EnsureRows(int index)
        {
            // The stored index is taken from the grid rather than from the argument, so rowIndex
            // always equals what the grid shows, even when the argument is out of range.
            if (0 <= index && index < this.flowViewItems.Count)
            {
                grid.SelectedIndex = index;
            }
            this.DoSelectedIndex(grid.SelectedIndex);
        }

        /// <summary>
        /// Updates the maximum row index.
        /// </summary>
        private void UpdateMaxIndex()
        {
            // An empty list gives -1, which never exceeds any valid selected index.
            this.DoMaxIndex(this.flowViewItems.Count - 1);
        }

        /// <summary>
        /// Updates the rows keeping the selection.
        /// </summary>
        private void UpdateRows()
        {
            // The clamp uses the row count from before the refill. For example, selection 4 with 3
            // rows gives Min(2, 4) = 2, and a grid selection of -1 gives Max(0, -1) = 0, so the
            // first row is selected whenever the refilled list has one.
            int rowIndex = Math.Max(0, Math.Min(this.flowViewItems.Count - 1, grid.SelectedIndex));
            this.FillRows();
            this.EnsureRows(rowIndex);
            this.UpdateMaxIndex();
        }

        /// <summary>
        /// Fills the rows with the parameters of the flow.
        /// </summary>
        private void FillRows()
        {
            // flowList must be non-null here, because its Count and indexer are read directly.
            this.flowViewItems = new List<ParameterRow>();
            for (int i = 0; i < flowList.Count; i++)
            {
                flowViewItems.Add(new ParameterRow(this.flowList[i]));
            }
            // A List<T> raises no collection-change notifications, so the new list must be
            // reassigned for the grid to show the rebuilt rows.
            grid.ItemsSource = this.flowViewItems;
        }

        /// <summary>
        /// Handles the event.
        /// </summary>
        private void GridSelectionChanged(object sender, EventArgs e)
        {
            // A grid selection of -1 fails the range check in EnsureRows, so rowIndex becomes -1
            // and SelectedIndexChanged fires if it differed.
            this.EnsureRows(grid.SelectedIndex);
        }

        /// <summary>
        /// Returns True, if the notifications are enabled.
        /// </summary>
        protected bool AreNotificationsEnabled
        {
            get
            {
                // True only when every SuspendNotifications call has been matched by
                // ResumeNotifications.
                return (this.notificationLockCount == 0);
            }
        }

        /// <summary>
        /// Resumes the notifications.
        /// </summary>
        private void ResumeNotifications()
        {
            this.notificationLockCount--;
        }

        /// <summary>
        /// Suspends the notifications.
        /// </summary>
        private void SuspendNotifications()
        {
            this.notificationLockCount++;
        }

        /// <summary>
        /// Represents a row of the grid.
        /// </summary>
        private class ParameterRow
        {
            /// <summary>
            /// The wrapped parameter; IsBidirectional reads and writes it directly, so checkbox
            /// edits in the grid change the FlowParameter itself.
            /// </summary>
            public FlowParameter Parameter;

            public ParameterRow(FlowParameter parameter)
            {
                this.Parameter = parameter;
            }

            /// <summary>
            /// Gets or sets whether the parameter is bidirectional.
            /// </summary>
            public bool IsBidirectional
            {
                get
                {
                    return this.Parameter.IsBidirectional;
                }
                set
                {
                    this.Parameter.IsBidirectional = value;
                }
            }
        }
    }
}
