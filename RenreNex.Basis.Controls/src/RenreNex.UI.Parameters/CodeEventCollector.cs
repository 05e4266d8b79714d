using System;
using System.Collections.Generic;

namespace RenreNex.UI.Parameters
{
	/// <summary>
	/// Collects the edits that a view makes on the model, each with what undoes it, so that the
	/// edits not accepted can be rolled back, last first. Each edit collected is told through
	/// CodeChanged.
	/// </summary>
	public class CodeEventCollector
	{
		private readonly Stack<Action> undos = new Stack<Action>();
		private bool rollingBack;

		public EventHandler CodeChanged;

		/// <summary>
		/// Collects an edit by what undoes it; the undoing of a rollback is not collected.
		/// </summary>
		public void Record(Action undo)
		{
			if (!rollingBack)
			{
				undos.Push(undo);
				CodeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The edits collected are kept: they can no longer be rolled back.
		/// </summary>
		public void AcceptChanges()
		{
			undos.Clear();
		}

		/// <summary>
		/// Undoes the edits collected, the last first.
		/// </summary>
		public void RollbackChanges()
		{
			rollingBack = true;
			try
			{
				while (undos.Count > 0)
				{
					undos.Pop()();
				}
			}
			finally
			{
				rollingBack = false;
			}
		}
	}
}
