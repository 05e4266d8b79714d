/*
 * Keeps two multicast delegate lists and sorts each incoming ItemChangedHandler into one of them
 * by whether the handler's target object is an IPropertyChainLink. The + and - operators never
 * change an existing chain. Each returns a new instance or null, so a field holding a chain is
 * reassigned like an ordinary delegate field, and null stands for no handlers.
 */
namespace Core
{
	using Nodes;

	using System;

	/// <summary>
	/// Every normal handler runs before every late handler, whatever order they were added in; a
	/// handler is late when its target is an IPropertyChainLink.
	/// </summary>
	public class DualEventChain
	{
		private ItemChangedHandler handlers;

		private ItemChangedHandler lateHandlers;

		private DualEventChain(ItemChangedHandler handlers, ItemChangedHandler lateHandlers)
		{
			this.handlers = handlers;
			this.lateHandlers = lateHandlers;
		}

		/// <summary>
		/// Returns null once both lists are empty, so removing the last handler leaves the caller
		/// with null rather than an empty chain.
		/// </summary>
		private static DualEventChain Create(ItemChangedHandler handlers, ItemChangedHandler lateHandlers)
		{
			if (handlers == null && lateHandlers == null)
			{
				return null;
			}
			return new DualEventChain(handlers, lateHandlers);
		}

		public void Raise(object sender, IndexedItem args)
		{
			if (this.handlers != null)
			{
				this.handlers(sender, args);
			}
			if (this.lateHandlers != null)
			{
				this.lateHandlers(sender, args);
			}
		}

		public static DualEventChain operator +(DualEventChain chain, ItemChangedHandler handler)
		{
			if (handler == null)
			{
				return chain;
			}
			if (chain == null)
			{
				// Handlers from static methods have a null target and so go to the normal list.
				if (handler.Target is IPropertyChainLink)
				{
					return new DualEventChain(null, handler);
				}
				return new DualEventChain(handler, null);
			}
			else
			{
				if (handler.Target is IPropertyChainLink)
				{
					return new DualEventChain(chain.handlers, (ItemChangedHandler)Delegate.Combine(chain.lateHandlers, handler));
				}
				return new DualEventChain((ItemChangedHandler)Delegate.Combine(chain.handlers, handler), chain.lateHandlers);
			}
		}

		public static DualEventChain operator -(DualEventChain chain, ItemChangedHandler handler)
		{
			if (handler == null)
			{
				return chain;
			}
			if (chain == null)
			{
				return null;
			}
			if (handler.Target is IPropertyChainLink)
			{
				return DualEventChain.Create(chain.handlers, (ItemChangedHandler)Delegate.Remove(chain.lateHandlers, handler));
			}
			return DualEventChain.Create((ItemChangedHandler)Delegate.Remove(chain.handlers, handler), chain.lateHandlers);
		}
	}
}
