/*
 * Abstract layer over NameRegistry that only forwards element and storage to its constructor.
 */
using global::Core;
using global::App.Events;
using ModelElement = global::App.Events.ModelElement;

namespace App.Rules;

public abstract class BaseNodeView : NameRegistry
{
	protected BaseNodeView(ModelElement element, IStorageProvider storage)
		: base(element, storage)
	{
	}
}
