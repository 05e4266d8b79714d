/*
 * A SimulationState that counts its own nested updates and folds in its parent's idle and empty
 * state.
 */
using App.Selection;

namespace App.Tabs
{
	public partial class CounterBinding : SimulationState
	{
		private readonly SimulationState parent;
		private int updateCount;

		/// <summary>
		/// A state of its own updates within the parent's.
		/// </summary>
		public CounterBinding (SimulationState parent)
		{
			this.parent = parent;
		}

		public override bool IsIdle {
			get {
				// Example: two BeginUpdate calls and one EndUpdate leave the count at 1, so IsIdle
				// stays false until one more EndUpdate.
				return updateCount == 0;
			}
		}

		public override bool IsIdleRecursive {
			get {
				return updateCount == 0 && parent.IsIdleRecursive;
			}
		}

		public override bool IsEmpty {
			get {
				return updateCount == 0 && parent.IsEmpty;
			}
		}

		public override void BeginUpdate ()
		{
			updateCount++;
		}

		public override void EndUpdate ()
		{
			updateCount--;
		}
	}
}
