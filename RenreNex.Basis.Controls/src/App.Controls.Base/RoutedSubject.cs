/*
 * Abstract layer over PlainRoot that only passes collection and record on to it.
 */
using global::App.Contexts;
using global::Nodes;

namespace App.Controls.Base;

public abstract class RoutedSubject : PlainRoot
{
	protected RoutedSubject(TrackedCollectionBase collection, IStorageRecord record)
		: base(collection, record)
	{
	}
}
