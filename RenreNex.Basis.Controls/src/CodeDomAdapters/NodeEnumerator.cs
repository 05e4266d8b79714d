using System;
using System.Collections;
using ModelGraph;

namespace CodeDomAdapters
{
	/// <summary>
	/// Walks the units of a node collection from head to tail through the collection's slot, and
	/// skips the units that the predicate rejects. Changing the collection during the walk throws.
	/// </summary>
	public class NodeEnumerator : ITermEnumerator, IEnumerator
	{
		private readonly App.Expressions.NodeCollection owner;
		private readonly TermPredicate predicate;
		private readonly int version;
		private NodeBase current;
		private bool started;

		internal NodeEnumerator(App.Expressions.NodeCollection owner) : this(owner, null)
		{
		}

		internal NodeEnumerator(App.Expressions.NodeCollection owner, TermPredicate predicate)
		{
			this.owner = owner;
			this.predicate = predicate;
			this.version = owner.Version();
		}

		public void Reset()
		{
			CheckVersion();
			current = null;
			started = false;
		}

		public bool MoveNext()
		{
			CheckVersion();
			do
			{
				current = started ? (current == null ? null : current.GetPeer(owner.Index())) : owner.Head();
				started = true;
			}
			while (current != null && predicate != null && !predicate(current));
			return current != null;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public DataUnit Current()
		{
			return current;
		}

		object IEnumerator.Current
		{
			get
			{
				return current;
			}
		}

		private void CheckVersion()
		{
			if (version != owner.Version())
			{
				throw new InvalidOperationException();
			}
		}
	}
}
