/*
 * Tracks how many replicas of the binding source exist and how many are ready, and calls
 * RaiseClosed whenever IsEmpty, the equality of the two counts, changes value. Ready replicas
 * enter and leave with both counts moved together, which never changes the answer. Pending
 * replicas change only the total, and state changes change only the ready count, so only these can
 * flip the answer.
 */
using System.Collections;


using App.Events;
using Wrappers;


namespace App.Controls.Base
{
	/// <summary>Tracks whether all replicas of a binding source are ready.</summary>
	public abstract class ReplicaTracker : SimpleRoot
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="ReplicaTracker" /> class.</summary>
		protected ReplicaTracker(IBindingSource source)
			: base(source)
		{
		}

		#endregion

		#region Fields

		private int totalCount;
		private int readyCount;

		#endregion

		#region Public properties

		/// <summary>Gets a value indicating whether all replicas are ready.</summary>
		public override bool IsEmpty()
		{
			return totalCount == readyCount;
		}

		#endregion

		#region Protected methods

		protected override void OnReplicaAdded(ModelElement replica)
		{
			base.OnReplicaAdded(replica);
			if (replica.IsReady()) {
				totalCount++;
				readyCount++;
			} else {
				AddPending();
			}
		}

		protected override void OnReplicaRemoved(ModelElement replica)
		{
			base.OnReplicaRemoved(replica);
			if (replica.IsReady()) {
				totalCount--;
				readyCount--;
			} else {
				RemovePending();
			}
		}

		protected override void OnReplicasAdded(ICollection replicas)
		{
			base.OnReplicasAdded(replicas);
			foreach (ModelElement replica in replicas) {
				if (replica.IsReady()) {
					totalCount++;
					readyCount++;
				} else {
					AddPending();
				}
			}
		}

		protected override void OnReplicasRemoved(ICollection replicas)
		{
			base.OnReplicasRemoved(replicas);
			foreach (ModelElement replica in replicas) {
				if (replica.IsReady()) {
					totalCount--;
					readyCount--;
				} else {
					RemovePending();
				}
			}
		}

		/// <summary>
		/// Call this only on a real change of readiness, since it moves the ready count one step
		/// toward the replica's current state. A repeated call would push the counts apart.
		/// </summary>
		protected override void OnReplicaStateChanged(ModelElement replica)
		{
			base.OnReplicaStateChanged(replica);
			if (replica.IsReady()) {
				MarkReady();
			} else {
				MarkNotReady();
			}
		}

		#endregion

		#region Private methods

		private void AddPending()
		{
			if (readyCount == totalCount++) {
				RaiseClosed();
			}
		}

		private void RemovePending()
		{
			totalCount--;
			if (readyCount == totalCount) {
				RaiseClosed();
			}
		}

		private void MarkReady()
		{
			readyCount++;
			if (readyCount == totalCount) {
				RaiseClosed();
			}
		}

		private void MarkNotReady()
		{
			// Compares before the decrement. At 3 of 3 ready, a replica turning not ready raises
			// and leaves 2 of 3. At 1 of 3 it drops to 0 of 3 with no event.
			if (readyCount-- == totalCount) {
				RaiseClosed();
			}
		}

		#endregion
	}
}
