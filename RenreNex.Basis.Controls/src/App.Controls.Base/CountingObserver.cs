/*
 * Pairs Lock and Unlock calls with replica traffic on top of ActivationBase. After the base
 * handler, each added element that HasReferences calls Lock and each removed one calls Unlock,
 * once per element in the batch forms. LoadEntry always calls exactly one of the two, chosen by
 * the element's own references.
 */
using global::System.Collections;
using global::App.Contexts;
using global::App.Events;
using global::App.Rules;
using global::Nodes;

namespace App.Controls.Base;

public abstract class CountingObserver : ActivationBase
{
	protected CountingObserver(TrackedCollectionBase collection, IStorageRecord record)
		: base(collection, record)
	{
	}

	protected override void OnReplicaAdded(ModelElement element)
	{
		base.OnReplicaAdded(element);
		if (element.HasReferences())
		{
			Lock();
		}
	}

	protected override void OnReplicaRemoved(ModelElement element)
	{
		base.OnReplicaRemoved(element);
		if (element.HasReferences())
		{
			Unlock();
		}
	}

	protected override void OnReplicasAdded(ICollection elements)
	{
		base.OnReplicasAdded(elements);
		foreach (ModelElement item in elements)
		{
			if (item.HasReferences())
			{
				Lock();
			}
		}
	}

	protected override void OnReplicasRemoved(ICollection elements)
	{
		base.OnReplicasRemoved(elements);
		// A removed batch holding three referenced elements gives three Unlock calls; unreferenced
		// elements give none.
		foreach (ModelElement item in elements)
		{
			if (item.HasReferences())
			{
				Unlock();
			}
		}
	}

	protected override void LoadEntry(ModelElement element)
	{
		base.LoadEntry(element);
		if (element.HasReferences())
		{
			Lock();
		}
		else
		{
			Unlock();
		}
	}
}
