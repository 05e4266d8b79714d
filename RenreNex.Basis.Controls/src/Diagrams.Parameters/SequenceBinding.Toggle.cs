/*
 * Declares the fields of a nested toggle class of SequenceBinding, and a port base class that
 * keeps the Sequence it was built with and exposes it read-only.
 */
using Modifications;

namespace Diagrams.Parameters
{
	public partial class SequenceBinding
	{
		protected partial class SequenceToggle
		{
			private readonly SequenceBinding owner;
			private readonly bool hasOldValue;
			private readonly bool oldValue;
			private readonly bool hasNewValue;
			private readonly bool newValue;
		}
	}

	/// <summary>
	/// A port of a node, on its sequence layer.
	/// </summary>
	public abstract class PortBase
	{
		/// <summary>
		/// Set only by the constructor and never changed afterwards.
		/// </summary>
		private readonly Sequence sequence;

		protected PortBase(Sequence sequence)
		{
			this.sequence = sequence;
		}

		public Sequence Sequence
		{
			get { return sequence; }
		}
	}
}
