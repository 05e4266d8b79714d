namespace App.Containers
{
	/// <summary>
	/// The model of a drawn element: which point is selected, whether it is enabled and
	/// highlighted, and the thickness of its line. Every change is handed to the change handlers
	/// with its kind.
	/// </summary>
	public class ElementModel
	{
		private a.NodeValue selection;
		private bool isEnabled;
		private int thickness;
		private bool isHighlighted;
		private a.DispatchChangeHandler changed;

		/// <summary>
		/// Creates an enabled model with its primary point selected and a line one unit thick.
		/// </summary>
		public ElementModel()
		{
			selection = a.NodeValue.Primary;
			isEnabled = true;
			thickness = 1;
		}

		/// <summary>
		/// Gets or sets the selected point.
		/// </summary>
		public a.NodeValue Selection
		{
			get { return selection; }
			set
			{
				if (selection != value)
				{
					selection = value;
					Raise(a.ChangeKind.Selection);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the element is enabled.
		/// </summary>
		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled != value)
				{
					isEnabled = value;
					Raise(a.ChangeKind.Enabled);
				}
			}
		}

		/// <summary>
		/// Gets or sets the thickness of the line.
		/// </summary>
		public int Thickness
		{
			get { return thickness; }
			set
			{
				if (thickness != value)
				{
					thickness = value;
					Raise(a.ChangeKind.Thickness);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the element is highlighted.
		/// </summary>
		public bool IsHighlighted
		{
			get { return isHighlighted; }
			set
			{
				if (isHighlighted != value)
				{
					isHighlighted = value;
					Raise(a.ChangeKind.Highlighted);
				}
			}
		}

		/// <summary>
		/// Tells the change handlers that the geometry or the style of the element has changed.
		/// </summary>
		public void NotifyChanged(a.ChangeKind kind)
		{
			Raise(kind);
		}

		public void AddChangeHandler(a.DispatchChangeHandler handler)
		{
			changed += handler;
		}

		public void RemoveChangeHandler(a.DispatchChangeHandler handler)
		{
			changed -= handler;
		}

		private void Raise(a.ChangeKind kind)
		{
			if (changed != null)
			{
				changed(this, kind);
			}
		}
	}
}
