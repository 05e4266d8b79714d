using System.Collections;
using System.Collections.Specialized;

namespace ModelGraph
{
	/// <summary>
	/// Adds, removes and invokes event handlers kept in an events dictionary.
	/// </summary>
	public class EventRegistry
	{
		/// <summary>
		/// Each key is a distinct object instance, so keys compare only by reference and can never
		/// collide with one another or with keys from other code.
		/// </summary>
		public static readonly object ChangedKey = new object();

		public static readonly object SavedKey = new object();

		public static readonly object LoadedKey = new object();
		public static readonly object ClosedKey = new object();
		public static readonly object FailedKey = new object();

		#region Public Methods
		public static IDictionary AddHandler(IDictionary events, object key, BlockHandler handler)
		{
			// A null dictionary is allowed; a new one is created here, so callers must keep the
			// returned dictionary or the handler is lost.
			if (events == null)
			{
				events = new HybridDictionary();
				events.Add(key, handler);
			}
			else
			{
				// Combine treats a missing or null entry as empty, so the first handler for a key
				// needs no special case; the cast throws if the key already holds a different
				// delegate type.
				events[key] = BlockHandler.Combine((BlockHandler)events[key], handler);
			}
			return events;
		}

		/// <summary>
		/// A key should hold only one delegate type, because the cast below fails on a BlockHandler
		/// stored under the same key.
		/// </summary>
		public static IDictionary AddHandler(IDictionary events, object key, BlockVisitor handler)
		{
			if (events == null)
			{
				events = new HybridDictionary();
				events.Add(key, handler);
			}
			else
			{
				events[key] = BlockVisitor.Combine((BlockVisitor)events[key], handler);
			}
			return events;
		}

		/// <summary>
		/// Removes an event from the events list
		/// </summary>
		public static void RemoveHandler(IDictionary events, object key, BlockHandler handler)
		{
			if (events != null)
			{
				// Removing the last handler leaves the key mapped to null rather than removing it,
				// and Raise skips null entries.
				events[key] = BlockHandler.Remove((BlockHandler)events[key], handler);
			}
		}

		/// <summary>
		/// Removes an event from the events list
		/// </summary>
		public static void RemoveHandler(IDictionary events, object key, BlockVisitor handler)
		{
			if (events != null)
			{
				events[key] = BlockVisitor.Remove((BlockVisitor)events[key], handler);
			}
		}

		/// <summary>
		/// Invokes the specified event.
		/// </summary>
		/// <param name="events">The dictionary that contains the events to invoke</param>
		/// <param name="key">The event in the dictionary to call</param>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="args">The event args to be passed to the event.</param>
		public static void Raise(IDictionary events, object key, object sender, ChangeArgs args)
		{
			if (events != null)
			{
				// Reading the delegate into a local before the null check means a concurrent
				// removal cannot null it between the test and the call.
				BlockHandler handler = (BlockHandler)events[key];
				if (handler != null)
				{
					handler(sender, args);
				}
			}
		}

		/// <summary>
		/// Invokes the specified event.
		/// </summary>
		/// <param name="events">The dictionary that contains the events to invoke</param>
		/// <param name="key">The event in the dictionary to call</param>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="args">The event args to be passed to the event.</param>
		/// <param name="runnable">The runnable to be passed to the event.</param>
		public static void Raise(IDictionary events, object key, object sender, ChangeArgs args, IRunnable runnable)
		{
			if (events != null)
			{
				BlockVisitor handler = (BlockVisitor)events[key];
				if (handler != null)
				{
					handler(sender, args, runnable);
				}
			}
		}
		#endregion
	}
}
