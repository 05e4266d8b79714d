using System;

namespace App.Selection
{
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
}
