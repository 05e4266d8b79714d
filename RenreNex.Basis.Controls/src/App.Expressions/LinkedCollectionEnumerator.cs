/*
 * Walks a LinkedCollection from First along each node's Output link, starting before the first
 * node after construction or Reset. Each MoveNext asserts through Trace that the list's version
 * still equals the one captured at construction.
 */
namespace App.Expressions
{
	using global::Core;

	using System.Collections;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;

	internal class LinkedCollectionEnumerator : ICursor, IEnumerator
	{
		private LinkedCollection collection;
		private int version;
		private Pipeline current;

		internal LinkedCollectionEnumerator(LinkedCollection collection)
		{
			this.collection = collection;
			this.version = collection.Version();
			current = null;
		}

		public void Reset()
		{
			current = null;
		}

		public bool MoveNext()
		{
			Trace.Assert(version == collection.Version(), "version == list.Version");
			current = (current == null) ? collection.First() : current.Output;
			return (current != null);
		}

		[SpecialName]
		public ComponentBase NextNode()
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
	}
}
