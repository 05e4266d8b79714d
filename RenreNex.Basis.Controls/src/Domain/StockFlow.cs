using System;
using System.Collections;
using System.Collections.Specialized;
using Collections;
using Flows;

namespace Domain
{
	/// <summary>
	/// A flow of the model as the stocks it is linked to list it: its name, whether it runs
	/// both ways (Dirty, as the flow grids read and write it, Locked as the equation editor does)
	/// and its kind (Position, the Anchor of the series the equation editor edits). Each change is
	/// told by its own event. The flow is the reservoir of its own series.
	/// </summary>
	public class StockFlow : Reservoir, IChartElement, IPlotSeries
	{
		private string name;
		private bool active;
		private bool dirty;
		private int index;
		private TextAlignment2 position;
		private bool isSelected;
		private bool isLocked;
		private IDictionary events;
		private readonly IDictionary properties = new HybridDictionary();

		public StockFlow(string name)
		{
			this.name = name;
			PlotSeries = this;
			Smooth = true;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public object GetName()
		{
			return name;
		}

		public IDictionary A()
		{
			return properties;
		}

		public IDictionary Properties
		{
			get { return properties; }
		}

		public IDictionary Events()
		{
			if (events == null)
			{
				events = new HybridDictionary();
			}
			return events;
		}

		/// <summary>
		/// A flow belongs to no axis provider.
		/// </summary>
		public IAxisProvider Provider
		{
			get { return null; }
		}

		public bool Active
		{
			get { return active; }
			set
			{
				if (active != value)
				{
					active = value;
					AxisChanged?.Invoke(this, new AxisArgs());
				}
			}
		}

		public bool Dirty
		{
			get { return dirty; }
			set
			{
				if (dirty != value)
				{
					dirty = value;
					AxisMoved?.Invoke(this, new AxisArgs());
					Grouped?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if (isSelected != value)
				{
					isSelected = value;
					AxisAdded?.Invoke(this, new AxisArgs());
				}
			}
		}

		public bool IsLocked
		{
			get { return isLocked; }
			set
			{
				if (isLocked != value)
				{
					isLocked = value;
					AxisRemoved?.Invoke(this, new AxisArgs());
				}
			}
		}

		public int Index
		{
			get { return index; }
			set
			{
				if (index != value)
				{
					index = value;
					DataChanged?.Invoke(this, new DataChangedArgs());
				}
			}
		}

		public TextAlignment2 Position
		{
			get { return position; }
			set
			{
				if (position != value)
				{
					position = value;
					DataChanged?.Invoke(this, new DataChangedArgs());
					Scrolled?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		Reservoir IPlotSeries.Layout
		{
			get { return this; }
		}

		bool IPlotSeries.Locked
		{
			get { return Dirty; }
			set { Dirty = value; }
		}

		TextAlignment2 IPlotSeries.Anchor
		{
			get { return Position; }
			set { Position = value; }
		}

		/// <summary>
		/// Whether the flow's kind is offered for editing: a flow's is.
		/// </summary>
		public bool Smooth { get; set; }

		public bool Visible { get; set; }

		public bool Enabled { get; set; }

		public int Order { get; set; }

		public int Width { get; set; }

		public bool Filled { get; set; }

		public TextAlignment2 Alignment { get; set; }

		public bool Hidden { get; set; }

		/// <summary>
		/// The flow does not hold its stocks: the stocks hold it (FlowConnections).
		/// </summary>
		Stock IPlotSeries.Border
		{
			get { return null; }
		}

		Stock IPlotSeries.Fill
		{
			get { return null; }
		}

		public event EventHandler Resized, Moved, Selected, Hovered, Clicked, Dragged, Focused, Blurred, Loaded, Unloaded,
			Updated, Painted, Measured, Scrolled, Zoomed, Pressed, Released, Entered, Exited, Edited, Saved, Reset, Renamed,
			Sorted, Filtered, Grouped, Split, Merged;

		public event AxisEventHandler AxisChanged;

		public event AxisEventHandler AxisMoved;

		public event AxisEventHandler AxisAdded;

		public event AxisEventHandler AxisRemoved;

		public event DataEventHandler DataChanged;

		public override string ToString()
		{
			return name;
		}
	}
}
