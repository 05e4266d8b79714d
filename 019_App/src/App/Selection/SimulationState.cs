using System;

namespace App.Selection
{
	/// <summary>
	/// The state of a simulated model: its text, and the updates that group its changes. It is
	/// idle while no update is open.
	/// </summary>
	public abstract partial class SimulationState
	{
		private string text;

		public event EventHandler TextChanged;

		public abstract bool IsIdle { get; }

		/// <summary>
		/// Idle here and in every state it belongs to.
		/// </summary>
		public abstract bool IsIdleRecursive { get; }

		public abstract bool IsEmpty { get; }

		public abstract void BeginUpdate ();

		public abstract void EndUpdate ();

		public string GetText ()
		{
			return text;
		}

		public void SetText (string value)
		{
			if (text != value) {
				text = value;
				if (TextChanged != null) {
					TextChanged (this, EventArgs.Empty);
				}
			}
		}
	}

	/// <summary>
	/// A target that takes values inside updates.
	/// </summary>
	public class StateTarget
	{
		private int updateCount;
		private StateValue value;

		public event EventHandler ValueChanged;

		public bool IsUpdating
		{
			get { return updateCount > 0; }
		}

		public void BeginUpdate ()
		{
			updateCount++;
		}

		public void EndUpdate ()
		{
			updateCount--;
		}

		public StateValue GetValue ()
		{
			return value;
		}

		public void SetValue (StateValue value)
		{
			this.value = value;
			if (ValueChanged != null) {
				ValueChanged (this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// A value of a state target; two values match when they hold equal data.
	/// </summary>
	public sealed class StateValue
	{
		private readonly object data;

		public StateValue (object data)
		{
			this.data = data;
		}

		public object Data
		{
			get { return data; }
		}

		public bool Matches (StateValue other)
		{
			return other != null && object.Equals (data, other.data);
		}
	}

	public partial class RangeBinding
	{
		private readonly SimulationState state;
		private readonly bool hasOldText;
		private readonly string oldText;
		private readonly bool hasNewText;
		private readonly string newText;
	}

	public partial class RangeTracker
	{
		private readonly StateTarget target;
		private readonly bool hasOldValue;
		private readonly StateValue oldValue;
		private readonly bool hasNewValue;
		private readonly StateValue newValue;

		/// <summary>
		/// Value first records the old value, target first the new one.
		/// </summary>
		public RangeTracker (StateValue oldValue, StateTarget target)
		{
			this.target = target;
			hasOldValue = true;
			this.oldValue = oldValue;
		}

		public RangeTracker (StateTarget target, StateValue newValue)
		{
			this.target = target;
			hasNewValue = true;
			this.newValue = newValue;
		}
	}
}
