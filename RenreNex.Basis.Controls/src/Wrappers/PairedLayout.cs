/*
 * Event arguments that extend IndexedItem with two VersionedName values. Node returns the first,
 * hiding IndexedItem's integer Node, which callers still reach through an IndexedItem reference.
 */
namespace Wrappers
{
	using Core;
	using Nodes;

	using System.Runtime.CompilerServices;

	public class PairedLayout : IndexedItem
	{
		private VersionedName first;

		private VersionedName second;

		[SpecialName]
		public new VersionedName Node()
		{
			return this.first;
		}

		[SpecialName]
		public VersionedName GetSecond()
		{
			return this.second;
		}

		public PairedLayout(IStorageProvider provider, int index, VersionedName first, VersionedName second) : base(provider, index)
		{
			this.first = first;
			this.second = second;
		}
	}
}
