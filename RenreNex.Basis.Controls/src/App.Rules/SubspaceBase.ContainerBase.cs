/*
 * Caches a name registry for a container entry. Leaving the container resolves the target and
 * keeps it when it is a NameRegistry, and entering the container clears the cache. Validation
 * throws InvalidOperationException while nothing is cached.
 */
using System;
using Adapters;
using Core;
using Nodes;

namespace App.Rules
{
	/// <summary>
	/// Represents a binding whose container entries resolve a name registry.
	/// </summary>
	public abstract partial class SubspaceBase
	{
		protected abstract class ContainerBase : SessionBase.ObservableHost
		{
			protected class ContainerEntry : SessionBase.ObservableHost.ObservableHostItem
			{
				private NameRegistry registry;

				public ContainerEntry(SubspaceBase.ContainerBase container, VersionedName key) : base(container, key)
				{
				}

				protected override void OnEnterContainer()
				{
					base.OnEnterContainer();
					this.ResolveOwner();
					this.ClearContainer();
				}

				protected override void OnLeaveContainer()
				{
					base.OnLeaveContainer();
					this.UpdateContainer();
					this.ResolveTarget();
				}

				private void UpdateContainer()
				{
					if (registry == null)
					{
						// An already cached registry is kept. A target that is not a NameRegistry
						// leaves the field null, so the next validation throws.
						registry = base.ResolveTarget() as NameRegistry;
					}
				}

				private void ClearContainer()
				{
					if (registry != null)
					{
						registry = null;
					}
				}

				protected override void ValidateContainer()
				{
					base.ValidateContainer();
					if (registry == null)
					{
						throw new InvalidOperationException();
					}
				}
			}
		}
	}
}
