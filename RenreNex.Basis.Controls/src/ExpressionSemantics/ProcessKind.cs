/*
 * Three fixed instances describe what a stream or a generator yields, and the static tests read
 * two flags and answer false for null.
 */
namespace ExpressionSemantics
{
	/// <summary>
	/// The kind of items that a stream or a generator delivers: transacts or arrivals.
	/// </summary>
	public sealed class ProcessKind
	{
		private readonly string name;
		private readonly bool transact;
		private readonly bool preemptible;

		private ProcessKind (string name, bool transact, bool preemptible)
		{
			this.name = name;
			this.transact = transact;
			this.preemptible = preemptible;
		}

		public static readonly ProcessKind Transact = new ProcessKind ("Transact", true, false);
		public static readonly ProcessKind Arrival = new ProcessKind ("Arrival", false, false);
		public static readonly ProcessKind PreemptibleArrival = new ProcessKind ("PreemptibleArrival", false, true);

		public static bool IsTransact (ProcessKind kind)
		{
			return kind != null && kind.transact;
		}

		public static bool IsArrival (ProcessKind kind)
		{
			// Any kind that is not a transact counts, so PreemptibleArrival passes as well as
			// Arrival.
			return kind != null && !kind.transact;
		}

		public static bool IsPreemptibleArrival (ProcessKind kind)
		{
			// Only PreemptibleArrival sets this flag, so this test is true for that kind alone.
			return kind != null && kind.preemptible;
		}

		public override string ToString ()
		{
			return this.name;
		}
	}
}
