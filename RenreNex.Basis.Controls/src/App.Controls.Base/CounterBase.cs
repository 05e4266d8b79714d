/*
 * Keeps one enabled flag, true from construction, that IsLoaded returns; SetIsLoaded stores a new
 * value and calls OnActivating only when the value differs.
 */
using global::App.TreeNodes;
using global::Nodes;

namespace App.Controls.Base;

public abstract partial class CounterBase : SectionNaming
{
	private bool isEnabled = true;

	public override bool IsLoaded()
	{
		return isEnabled;
	}

	protected CounterBase(CacheBase cache, INodeSource source)
		: base(cache, source)
	{
	}

	private void SetIsLoaded(bool value)
	{
		if (isEnabled != value)
		{
			isEnabled = value;
			OnActivating();
		}
	}
}
