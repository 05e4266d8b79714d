/*
 * Keeps event handlers in three immutable buckets, chosen by each handler's target type. Adding or
 * removing a handler returns a new chain and leaves the old one unchanged. A null chain stands for
 * no handlers: `+` on null builds a chain, and removing the last handler collapses the chain back
 * to null through Create. Callers can therefore test for null before raising.
 */
using System;
using Core;
using Nodes;

namespace Core
{
	/// <summary>
	/// Encapsulates the event delegates.
	/// </summary>
	public class HandlerChain
	{
		/// <summary>
		/// Handlers are bucketed by target type and raised as IRecordList targets first, then IPropertyChainLink
		/// targets, then all others, whatever the order in which they were added.
		/// </summary>
		public static HandlerChain operator +(HandlerChain chain, ValueHandler handler)
		{
			// A null handler returns the chain as it is, which may itself be null.
			if (handler == null) return chain;
			if (chain == null)
			{
				if (handler.Target is IRecordList)
				{
					return new HandlerChain(handler, null, null);
				}
				else if (handler.Target is IPropertyChainLink)
				{
					return new HandlerChain(null, handler, null);
				}
				else
				{
					return new HandlerChain(null, null, handler);
				}
			}
			else
			{
				if (handler.Target is IRecordList)
				{
					// Delegate.Combine with a null bucket yields the handler alone, and the other
					// two buckets are carried over unchanged.
					return new HandlerChain((ValueHandler) Delegate.Combine(chain.firstHandlers, handler), chain.secondHandlers, chain.otherHandlers);
				}
				else if (handler.Target is IPropertyChainLink)
				{
					return new HandlerChain(chain.firstHandlers, (ValueHandler) Delegate.Combine(chain.secondHandlers, handler), chain.otherHandlers);
				}
				else
				{
					return new HandlerChain(chain.firstHandlers, chain.secondHandlers, (ValueHandler) Delegate.Combine(chain.otherHandlers, handler));
				}
			}
		}

		public static HandlerChain operator -(HandlerChain chain, ValueHandler handler)
		{
			if (handler == null) return chain;
			if (chain == null) return null;
			if (handler.Target is IRecordList)
			{
				// Create is used instead of the constructor, so a chain whose three buckets all
				// end up empty becomes null; for example, removing the only handler from a chain
				// built by one `+` gives null.
				return Create((ValueHandler) Delegate.Remove(chain.firstHandlers, handler), chain.secondHandlers, chain.otherHandlers);
			}
			else if (handler.Target is IPropertyChainLink)
			{
				return Create(chain.firstHandlers, (ValueHandler) Delegate.Remove(chain.secondHandlers, handler), chain.otherHandlers);
			}
			else
			{
				return Create(chain.firstHandlers, chain.secondHandlers, (ValueHandler) Delegate.Remove(chain.otherHandlers, handler));
			}
		}

		public void Raise(object sender, NameChangedArgs args)
		{
			// Each bucket is a multicast delegate, so its handlers run in the order they were
			// combined, and an exception from one handler stops all later ones.
			if (firstHandlers != null) firstHandlers(sender, args);
			if (this.secondHandlers != null) this.secondHandlers(sender, args);
			if (this.otherHandlers != null) this.otherHandlers(sender, args);
		}

		private ValueHandler firstHandlers;
		private ValueHandler secondHandlers;
		private ValueHandler otherHandlers;

		private HandlerChain(ValueHandler first, ValueHandler second, ValueHandler other)
		{
			firstHandlers = first;
			this.secondHandlers = second;
			this.otherHandlers = other;
		}

		private static HandlerChain Create(ValueHandler first, ValueHandler second, ValueHandler other)
		{
			// Null is returned only when all three buckets are null.
			if (first == null)
				if (second == null)
					if (other == null)
						return null;
			return new HandlerChain(first, second, other);
		}
	}
}
