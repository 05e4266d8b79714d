/*
 * Holds the two sides of a change. RangeBinding holds a state with its old and new text, and
 * RangeTracker holds a target with an old or a new value. Each side has a flag that says whether
 * it was recorded.
 */
namespace App.Selection
{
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

		/// <summary>
		/// Each constructor fills one side only; the other side keeps its default and its flag
		/// stays false.
		/// </summary>
		public RangeTracker (StateTarget target, StateValue newValue)
		{
			this.target = target;
			hasNewValue = true;
			this.newValue = newValue;
		}
	}
}
