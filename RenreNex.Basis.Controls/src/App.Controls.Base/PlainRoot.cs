/*
 * Abstract layer over NameCounterBase that only passes collection and record to the base.
 */
using global::App.Contexts;
using global::Nodes;

namespace App.Controls.Base;

public abstract class PlainRoot : NameCounterBase
{
	protected PlainRoot(TrackedCollectionBase collection, IStorageRecord record)
		: base(collection, record)
	{
	}
}
