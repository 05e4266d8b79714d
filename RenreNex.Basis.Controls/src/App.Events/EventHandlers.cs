using System;
using System.Collections;

using Nodes;

namespace App.Events
{
	/// <summary>
	/// Provides data for an event that concerns a model element.
	/// </summary>
	public class ItemEventArgs2: EventArgs
	{
		private ModelElement item;

		/// <summary>
		/// An original cause that has led to firing the event.
		/// </summary>
		public ModelElement Item()
		{
			return item;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref = "ItemEventArgs2"/> class.
		/// </summary>
		/// <param name="cause">An original cause of firing the event.</param>
		public ItemEventArgs2(ModelElement cause)
		{
			this.item = cause;
		}
	}

	/// <summary>
	/// This is a helper class for adding and removing event handlers in development environment.
	/// </summary>
	public class EventHandlers
	{
		/// <summary>
		/// Returns a token for adding an event handler.
		/// </summary>
		public static readonly object HandlerKeyOne = new object();
		/// <summary>
		/// Returns a token for adding an event handler.
		/// </summary>
		public static readonly object HandlerKeyTwo = new object();
		/// <summary>
		/// Returns a token for adding an event handler.
		/// </summary>
		public static readonly object HandlerKeyThree = new object();
		/// <summary>
		/// Returns a token for adding an event handler.
		/// </summary>
		public static readonly object HandlerKeyFour = new object();

		/// <summary>
		/// Adds an event handler.
		/// </summary>
		public static IDictionary AddHandler(IDictionary handlers, object key, RecordCountHandler handler)
		{
			// A null registry is created lazily, so the caller must keep the returned dictionary
			// in place of the one passed in.
			if (handlers == null)
			{
				handlers = new System.Collections.Specialized.ListDictionary();
				handlers.Add(key, handler);
			}
			else
			{
				// A missing key reads as null, and combining null with a handler yields that
				// handler, so the first registration needs no special case.
				handlers[key] = (RecordCountHandler) handlers[key] + handler;
			}

			return handlers;
		}

		/// <summary>
		/// Removes an event handler.
		/// </summary>
		public static void RemoveHandler(IDictionary handlers, object key, RecordCountHandler handler)
		{
			if (handlers != null)
			{
				// Removing the last delegate stores null under the key rather than deleting the
				// entry; raising then finds null and does nothing.
				handlers[key] = (RecordCountHandler) handlers[key] - handler;
			}
		}

		/// <summary>
		/// Fires an event.
		/// </summary>
		public static void RaiseHandler(IDictionary handlers, object key, object sender, ModelElement cause)
		{
			if (handlers != null)
			{
				// One registry can hold several events, told apart only by key object identity, so
				// each key must be one of the shared static tokens.
				RecordCountHandler handler = (RecordCountHandler)handlers[key];

				if (handler != null)
				{
					handler(sender, new ItemEventArgs2(cause));
				}
			}
		}
	}
}
