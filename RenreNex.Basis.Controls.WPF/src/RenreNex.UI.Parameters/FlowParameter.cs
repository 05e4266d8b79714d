using System;

namespace RenreNex.UI.Parameters
{
	/// <summary>
	/// Handles the change of a flow parameter.
	/// </summary>
	public delegate void ParameterChangedHandler(object sender, EventArgs e);

	/// <summary>
	/// A parameter of a flow: whether the flow goes both ways.
	/// </summary>
	public class FlowParameter
	{
		private bool isBidirectional;

		/// <summary>
		/// Occurs when the parameter was changed.
		/// </summary>
		public event ParameterChangedHandler Changed;

		/// <summary>
		/// Gets or sets whether the flow goes both ways.
		/// </summary>
		public bool IsBidirectional
		{
			get { return isBidirectional; }
			set
			{
				if (isBidirectional != value)
				{
					isBidirectional = value;
					if (Changed != null)
					{
						Changed(this, EventArgs.Empty);
					}
				}
			}
		}
	}

	/// <summary>
	/// The kinds of the parameters measured on a flow.
	/// </summary>
	public enum ParameterKind
	{
		QueueCount,
		QueueWaitTimeFor,
		QueueInputFor,
		QueueOutputFor
	}

	/// <summary>
	/// Tells the index of the row a change is at.
	/// </summary>
	public class RowIndexEventArgs : EventArgs
	{
		private readonly int index;

		public RowIndexEventArgs(int index)
		{
			this.index = index;
		}

		public int Index
		{
			get { return index; }
		}
	}

	/// <summary>
	/// Tells the index a row was moved to.
	/// </summary>
	public class RowMoveEventArgs : EventArgs
	{
		private readonly int index;

		public RowMoveEventArgs(int index)
		{
			this.index = index;
		}

		public int Index
		{
			get { return index; }
		}
	}
}
