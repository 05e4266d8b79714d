/*
 * Event arguments carrying a start and an end integer: Node returns the start, hiding the base
 * member, and GetEnd returns the end.
 */
namespace Nodes
{
	using Core;

	using System.Runtime.CompilerServices;

	public class RangedItem : NodeEventArgs
	{
		private int start;

		private int end;

		[SpecialName]
		public new int Node()
		{
			return this.start;
		}

		[SpecialName]
		public int GetEnd()
		{
			return this.end;
		}

		public RangedItem(IStorageProvider provider, int start, int end) : base(provider)
		{
			this.start = start;
			this.end = end;
		}
	}
}
