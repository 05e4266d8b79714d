using System;
using Collections;

namespace Diagrams.Parameters
{
	/// <summary>
	/// The parameters of a node, in order; each addition, removal and move is reported to the
	/// subclass, and recorded while recording is on and the list is not suspended.
	/// </summary>
	public abstract class ObservableParameterList : ChangingSourceBase
	{
		private bool recording;
		private int suspended;

		protected ObservableParameterList() : base("parameters")
		{
		}

		/// <summary>
		/// The parameters of the given owner.
		/// </summary>
		protected ObservableParameterList(object owner) : this()
		{
		}

		public bool IsRecording()
		{
			return recording;
		}

		/// <summary>
		/// Whether changes can be recorded now.
		/// </summary>
		public bool CanRecord()
		{
			return suspended == 0;
		}

		public void Suspend()
		{
			suspended++;
		}

		public void Resume()
		{
			suspended--;
		}

		public void AddParameter(IBindingSource parameter)
		{
			int index = Count;
			Insert(index, parameter);
			OnAdded(parameter, index);
			OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Moves a parameter to the next or previous index.
		/// </summary>
		public void MoveParameter(int oldIndex, int newIndex)
		{
			IBindingSource parameter = (IBindingSource)this[oldIndex];
			Swap(oldIndex, newIndex);
			OnMoved(parameter, oldIndex, newIndex);
			OnChanged(EventArgs.Empty);
		}

		protected virtual void OnAdded(IBindingSource source, int index)
		{
		}

		protected virtual void OnRemoved(IBindingSource source, int index)
		{
		}

		protected virtual void OnMoved(IBindingSource source, int oldIndex, int newIndex)
		{
		}

		protected virtual void OnChanged(EventArgs e)
		{
		}
	}
}
