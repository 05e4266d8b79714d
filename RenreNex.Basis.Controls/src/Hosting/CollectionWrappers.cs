using System.Collections;
using App.Adapters;
using App.Core;
using Hosting;

namespace Hosting
{
	// An enumerator that returns the states of the channel items only
	public class FilteredEnumerator : IEnumerator
	{
		public FilteredEnumerator(IEnumerator source)
		{
			this.source = source;
		}

		public void Reset()
		{
			source.Reset();
		}

		public bool MoveNext()
		{
			while (source.MoveNext())
			{
				// Items that are not INotifyChannel are skipped, so the enumeration may be shorter
				// than the source.
				if (source.Current is INotifyChannel)
				{
					return true;
				}
			}
			return false;
		}

		// the current state
		public INotifyState CurrentItem
		{
			// Valid only after MoveNext returned true; before that, or after the end, the source's
			// Current throws.
			get { return ((INotifyChannel)source.Current).Channel(); }
		}

		object IEnumerator.Current
		{
			get { return ((INotifyChannel)source.Current).Channel(); }
		}

		// the underlying enumerator
		private IEnumerator source;
	}
}

namespace App.Adapters
{
	// An enumerator that returns the contexts of the topic items only
	public class ImageEnumerator : IEnumerator
	{
		public ImageEnumerator(IEnumerator source)
		{
			this.source = source;
		}

		public void Reset()
		{
			source.Reset();
		}

		public bool MoveNext()
		{
			while (source.MoveNext())
			{
				// Only INotifyTopic items are yielded; others are skipped.
				if (source.Current is INotifyTopic)
				{
					return true;
				}
			}
			return false;
		}

		// the current context
		public INotifyContext GetCurrentImage()
		{
			// Valid only after MoveNext returned true.
			return ((INotifyTopic)source.Current).Topic();
		}

		object IEnumerator.Current
		{
			get { return ((INotifyTopic)source.Current).Topic(); }
		}

		// the underlying enumerator
		private IEnumerator source;
	}

	// An enumerator that returns the records of the item sources only
	public class BindingEnumerator : IEnumerator
	{
		public BindingEnumerator(IEnumerator source)
		{
			this.source = source;
		}

		public void Reset()
		{
			source.Reset();
		}

		public bool MoveNext()
		{
			while (source.MoveNext())
			{
				// Only IItemSource items are yielded; others are skipped.
				if (source.Current is IItemSource)
				{
					return true;
				}
			}
			return false;
		}

		// the current record
		public IRecordReader CurrentBinding
		{
			get { return ((IItemSource)source.Current).GetReader(); }
		}

		object IEnumerator.Current
		{
			get { return ((IItemSource)source.Current).GetReader(); }
		}

		// the underlying enumerator
		private IEnumerator source;
	}
}

namespace Wrappers
{
	// Wraps a collection to enumerate its states
	public class CollectionWrapper : IStateSequence, IEnumerable
	{
		public CollectionWrapper(ICollection items)
		{
			this.items = items;
		}

		// Return the enumerator of states
		public FilteredEnumerator GetFilteredEnumerator()
		{
			// Each call starts a fresh enumerator over the live collection, so changes to it show
			// in later enumerations.
			return new FilteredEnumerator(items.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new FilteredEnumerator(items.GetEnumerator());
		}

		// the wrapped collection
		private ICollection items;
	}

	// Combines two owners in one
	public class CombinedCollection : INotifyOwner
	{
		public CombinedCollection(INotifyOwner first, INotifyOwner second)
		{
			this.first = first;
			this.second = second;
		}

		// Return the combined sequence of both owners
		public IStateSequence Owner()
		{
			// Both owners are queried on every call, so the result reflects their current
			// contents.
			return new CombinedCollection.CombinedEnumerable(first.Owner(), second.Owner());
		}

		// the combined sequence
		protected class CombinedEnumerable : InterleavedEnumerable, IStateSequence, IEnumerable
		{
			public CombinedEnumerable(IEnumerable first, IEnumerable second) : base(first, second)
			{
			}
		}

		// the first owner
		private INotifyOwner first;
		// the second owner
		private INotifyOwner second;
	}

	// Wraps a collection to enumerate its contexts
	public class ImageCollectionWrapper : IContextSequence, IEnumerable
	{
		public ImageCollectionWrapper(ICollection items)
		{
			this.items = items;
		}

		// Return the enumerator of contexts
		public ImageEnumerator GetImageEnumerator()
		{
			return new ImageEnumerator(items.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ImageEnumerator(items.GetEnumerator());
		}

		// the wrapped collection
		private ICollection items;
	}

	// Combines two routes in one
	public class CombinedSequence : INotifyRoute
	{
		public CombinedSequence(INotifyRoute first, INotifyRoute second)
		{
			this.first = first;
			this.second = second;
		}

		// Return the combined sequence of both routes
		public IContextSequence Route()
		{
			// Both routes are queried on every call.
			return new CombinedSequence.CombinedSequenceEnumerable(first.Route(), second.Route());
		}

		// the combined sequence
		protected class CombinedSequenceEnumerable : InterleavedEnumerable, IContextSequence, IEnumerable
		{
			public CombinedSequenceEnumerable(IEnumerable first, IEnumerable second) : base(first, second)
			{
			}
		}

		// the first route
		private INotifyRoute first;
		// the second route
		private INotifyRoute second;
	}

	// Wraps a collection to enumerate its records
	public class BindingCollectionWrapper : IRecordSequence, IEnumerable
	{
		public BindingCollectionWrapper(ICollection items)
		{
			this.items = items;
		}

		// Return the enumerator of records
		public BindingEnumerator GetBindingEnumerator()
		{
			return new BindingEnumerator(items.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new BindingEnumerator(items.GetEnumerator());
		}

		// the wrapped collection
		private ICollection items;
	}

	// Combines two item providers in one
	public class CombinedBindings : IItemProvider
	{
		public CombinedBindings(IItemProvider first, IItemProvider second)
		{
			this.first = first;
			this.second = second;
		}

		// Return the combined sequence of both providers
		public IRecordSequence GetCombinedEnumerable()
		{
			// Both providers are queried on every call.
			return new CombinedBindings.CombinedBindingEnumerable(first.GetCombinedEnumerable(), second.GetCombinedEnumerable());
		}

		// the combined sequence
		protected class CombinedBindingEnumerable : InterleavedEnumerable, IRecordSequence, IEnumerable
		{
			public CombinedBindingEnumerable(IEnumerable first, IEnumerable second) : base(first, second)
			{
			}
		}

		// the first provider
		private IItemProvider first;
		// the second provider
		private IItemProvider second;
	}
}
