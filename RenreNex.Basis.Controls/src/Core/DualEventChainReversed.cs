/*
 * Mirrors DualEventChain with the two lists swapped: handlers whose target is an
 * IPropertyChainLink go to the list raised first, and all others go to the list raised second.
 * Instances are never modified. The + and - operators return a new chain, the same chain when the
 * handler is null, or null when no handler is left.
 */
namespace Core
{
	using Nodes;

	using System;

	/// <summary>
	/// Early handlers, those whose target is an IPropertyChainLink, always run before the normal ones.
	/// </summary>
	public class DualEventChainReversed
	{
		private ItemChangedHandler earlyHandlers;

		private ItemChangedHandler handlers;

		private DualEventChainReversed(ItemChangedHandler earlyHandlers, ItemChangedHandler handlers)
		{
			this.earlyHandlers = earlyHandlers;
			this.handlers = handlers;
		}

		private static DualEventChainReversed Create(ItemChangedHandler earlyHandlers, ItemChangedHandler handlers)
		{
			if (earlyHandlers == null && handlers == null)
			{
				return null;
			}
			return new DualEventChainReversed(earlyHandlers, handlers);
		}

		/// <summary>
		/// Within each list, handlers run in the order they were added, since Delegate.Combine
		/// appends.
		/// </summary>
		public void Raise(object sender, IndexedItem args)
		{
			if (this.earlyHandlers != null)
			{
				this.earlyHandlers(sender, args);
			}
			if (this.handlers != null)
			{
				this.handlers(sender, args);
			}
		}

		public static DualEventChainReversed operator +(DualEventChainReversed chain, ItemChangedHandler handler)
		{
			if (handler == null)
			{
				return chain;
			}
			if (chain == null)
			{
				if (handler.Target is IPropertyChainLink)
				{
					return new DualEventChainReversed(handler, null);
				}
				return new DualEventChainReversed(null, handler);
			}
			else
			{
				if (handler.Target is IPropertyChainLink)
				{
					return new DualEventChainReversed((ItemChangedHandler)Delegate.Combine(chain.earlyHandlers, handler), chain.handlers);
				}
				return new DualEventChainReversed(chain.earlyHandlers, (ItemChangedHandler)Delegate.Combine(chain.handlers, handler));
			}
		}

		public static DualEventChainReversed operator -(DualEventChainReversed chain, ItemChangedHandler handler)
		{
			if (handler == null)
			{
				return chain;
			}
			if (chain == null)
			{
				return null;
			}
			// Removal tests the target the same way addition did, so a handler is looked for only
			// in the list it was put into. Removing one that was never added leaves both lists as
			// they were.
			if (handler.Target is IPropertyChainLink)
			{
				return DualEventChainReversed.Create((ItemChangedHandler)Delegate.Remove(chain.earlyHandlers, handler), chain.handlers);
			}
			return DualEventChainReversed.Create(chain.earlyHandlers, (ItemChangedHandler)Delegate.Remove(chain.handlers, handler));
		}
	}
}
