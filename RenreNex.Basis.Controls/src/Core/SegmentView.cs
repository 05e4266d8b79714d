/*
 * Presents one fixed cell position, a group and an index, across a sequence of contexts.
 * Enumerating yields, for each source item, the cell at that position in the object its GetCurrent
 * returns. Items that are not IContext yield null, so the output has as many entries as the
 * source.
 */
namespace Core
{
	using App.Core;

	using System.Collections;
	using System.Runtime.CompilerServices;

	public class SegmentView : IEnumerable
	{
		public struct SegmentEnumerator : IEnumerator
		{
			private IEnumerator source;

			private int group;

			private int index;

			internal SegmentEnumerator(IEnumerator source, int group, int index)
			{
				this.source = source;
				this.group = group;
				this.index = index;
			}

			public void Reset()
			{
				this.source.Reset();
			}

			public bool MoveNext()
			{
				return this.source.MoveNext();
			}

			object IEnumerator.Current
			{
				get
				{
					return this.CurrentValue();
				}
			}

			/// <summary>
			/// Reads the cell afresh on each access, so a cell replaced between reads shows the new
			/// one.
			/// </summary>
			[SpecialName]
			public ValueSource CurrentValue()
			{
				IContext context = this.source.Current as IContext;
				if (context != null)
				{
					return context.GetCurrent().GetCell(this.group, this.index);
				}
				return null;
			}
		}

		private IEnumerable source;

		private int group;

		private int index;

		public SegmentView(IEnumerable source, int group, int index)
		{
			this.source = source;
			this.group = group;
			this.index = index;
		}

		public SegmentEnumerator GetSegmentEnumerator()
		{
			return new SegmentEnumerator(this.source.GetEnumerator(), this.group, this.index);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new SegmentEnumerator(this.source.GetEnumerator(), this.group, this.index);
		}
	}
}
