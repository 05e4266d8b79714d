using System.Collections;
using System.Collections.Specialized;
using Collections;

namespace Domain
{
	/// <summary>
	/// A flow of the model as the stocks it is linked to list it: its name, and whether it runs
	/// both ways (Dirty, as the flow grids read and write it). Each change is told by its own
	/// event.
	/// </summary>
	public class StockFlow : IChartElement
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
				}
			}
		}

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
