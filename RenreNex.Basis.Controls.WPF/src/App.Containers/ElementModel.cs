namespace App.Containers
{
	/// <summary>
	/// The model of a drawn element: which point is selected, whether it is enabled and
	/// highlighted, and the thickness of its line. Every change is handed to the change handlers
	/// with its kind.
	/// </summary>
	public class ElementModel
	{
		private ModelElements.NodeValue selection;
		private bool isEnabled;
		private int thickness;
		private bool isHighlighted;
		private ModelElements.DispatchChangeHandler changed;

		/// <summary>
		/// Creates an enabled model with its primary point selected and a line one unit thick.
		/// </summary>
		public ElementModel()
		{
			selection = ModelElements.NodeValue.Primary;
			isEnabled = true;
			thickness = 1;
		}

		/// <summary>
		/// Gets or sets the selected point.
		/// </summary>
		public ModelElements.NodeValue Selection
		{
			get { return selection; }
			set
			{
				if (selection != value)
				{
					selection = value;
					Raise(ModelElements.ChangeKind.Selection);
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
					Raise(ModelElements.ChangeKind.Enabled);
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
					Raise(ModelElements.ChangeKind.Thickness);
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
					Raise(ModelElements.ChangeKind.Highlighted);
				}
			}
		}

		/// <summary>
		/// Tells the change handlers that the geometry or the style of the element has changed.
		/// </summary>
		public void NotifyChanged(ModelElements.ChangeKind kind)
		{
			Raise(kind);
		}

		public void AddChangeHandler(ModelElements.DispatchChangeHandler handler)
		{
			changed += handler;
		}

		public void RemoveChangeHandler(ModelElements.DispatchChangeHandler handler)
		{
			changed -= handler;
		}

		private void Raise(ModelElements.ChangeKind kind)
		{
			if (changed != null)
			{
				changed(this, kind);
			}
		}
	}
}
