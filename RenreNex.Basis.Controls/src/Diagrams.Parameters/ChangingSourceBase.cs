using System;

using App.Diagrams.Descriptors;

namespace Diagrams.Parameters
{
	/// <summary>
	/// Represents a diagram element that notifies about changes of its source and target.
	/// </summary>
	public abstract partial class ChangingSourceBase: DiagramElementControl
	{
		/// <summary>
		/// Display names for the two change notifications, assigned once in the static constructor.
		/// </summary>
		private static readonly string SourceChangingName;
		private static readonly string TargetChangingName;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected ChangingSourceBase(string l) : base(l)
		{
		}

		/// <summary>
		/// Occurs when the source is changing.
		/// </summary>
		public event EventHandler SourceChanging;

		/// <summary>
		/// Occurs when the target is changing.
		/// </summary>
		public event EventHandler TargetChanging;

		private void HandleSourceChanging(object l, EventArgs m)
		{
			// A change to the source or target redraws the interface, since both ends affect the
			// drawn connector.
			this.InterfaceView.Redraw();
		}

		private void HandleTargetChanging(object l, EventArgs m)
		{
			this.InterfaceView.Redraw();
		}

		static ChangingSourceBase()
		{
			SourceChangingName = "Source Changing";
			TargetChangingName = "Target Changing";
		}
	}
}
