/*
 * Models a tree node that carries only a name path, which CreateFormatter returns. IsReady,
 * IsQuiescent, HasContent, CanAccept and Accepts all return false. Both transitions return one
 * shared empty mapper, and any direction pair on it yields one shared empty collection. Creating a
 * duplicate, renderer, style or entry, and attaching or detaching, throw NotSupportedException.
 */
using System;
using System.Collections;
using App.TreeNodes;
using App.Events;
using Core;

namespace Nodes
{
	/// <summary>
	/// Represents an inert tree node that only holds a context key.
	/// </summary>
	public class NullNode : TreeNode
	{
		private NamePath context;

		/// <summary>
		/// The constructor passes null for both base arguments and is internal, so only this
		/// assembly can create instances.
		/// </summary>
		internal NullNode(NamePath context) : base(null, null)
		{
			this.context = context;
		}

		public override TreeNode CreateDuplicate()
		{
			throw new NotSupportedException();
		}

		public override IItemList CreateRenderer()
		{
			throw new NotSupportedException();
		}

		public override ItemNode CreateStyle()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The transitions return the shared EmptyList instead of throwing, so direction lookups on
		/// this node give an empty collection.
		/// </summary>
		public override IMapper CreateTransition()
		{
			return EmptyList.Instance;
		}

		public override IMapper CreateExitTransition()
		{
			return EmptyList.Instance;
		}

		/// <summary>
		/// These overrides are sealed, so their false answers hold for subclasses as well.
		/// </summary>
		public sealed override bool IsReady()
		{
			return false;
		}

		public sealed override bool IsQuiescent()
		{
			return false;
		}

		public sealed override bool HasContent()
		{
			return false;
		}

		public sealed override bool CanAccept(Direction direction)
		{
			return false;
		}

		public sealed override bool Accepts(Direction direction)
		{
			return false;
		}

		public sealed override NamePath CreateFormatter()
		{
			return context;
		}

		/// <summary>
		/// Sealed throwing overrides make attaching and detaching fail for every instance and for
		/// every subclass.
		/// </summary>
		protected sealed override void OnAttaching()
		{
			throw new NotSupportedException();
		}

		protected sealed override void OnDetaching()
		{
			throw new NotSupportedException();
		}

		protected sealed override TreeItem CreateEntry()
		{
			throw new NotSupportedException();
		}

		private class EmptyCollection : IFilterCollection, ICollection, IEnumerable
		{
			internal static readonly EmptyCollection Instance;

			private static readonly ArrayList emptyItems;

			public bool IsSynchronized
			{
				get { return false; }
			}

			public object SyncRoot
			{
				get { return emptyItems; }
			}

			public int Count
			{
				get { return 0; }
			}

			public bool Contains2(TreeNode node)
			{
				return false;
			}

			/// <summary>
			/// There is nothing to copy, so the array and index are ignored without any checks.
			/// </summary>
			public void CopyTo(Array array, int index)
			{
			}

			public IEnumerator GetEnumerator()
			{
				// Enumerates the shared empty ArrayList, so MoveNext returns false at once.
				return emptyItems.GetEnumerator();
			}

			/// <summary>
			/// Registration methods discard the handler, since this collection has nothing to
			/// notify about.
			/// </summary>
			public void AddActivatingHandler(StateHandler handler)
			{
			}

			public void RemoveActivatingHandler(StateHandler handler)
			{
			}

			public void AddActivatedHandler(StateHandler handler)
			{
			}

			public void RemoveActivatedHandler(StateHandler handler)
			{
			}

			public void AddDeactivatingHandler(StateHandler handler)
			{
			}

			public void RemoveDeactivatingHandler(StateHandler handler)
			{
			}

			public void AddDeactivatedHandler(StateHandler handler)
			{
			}

			public void RemoveDeactivatedHandler(StateHandler handler)
			{
			}

			public void AddPrimaryObserver(CommandHandler handler)
			{
			}

			public void RemovePrimaryObserver(CommandHandler handler)
			{
			}

			public void AddSecondaryObserver(CommandHandler handler)
			{
			}

			public void RemoveSecondaryObserver(CommandHandler handler)
			{
			}

			public void AddTertiaryObserver(CommandHandler handler)
			{
			}

			public void RemoveTertiaryObserver(CommandHandler handler)
			{
			}

			public void AddQuaternaryObserver(CommandHandler handler)
			{
			}

			public void RemoveQuaternaryObserver(CommandHandler handler)
			{
			}

			public EmptyCollection()
			{
			}

			static EmptyCollection()
			{
				Instance = new EmptyCollection();
				// Capacity 1 only sizes the backing array; nothing is ever added to the list.
				emptyItems = new ArrayList(1);
			}
		}

		internal class EmptyList : IMapper
		{
			internal static readonly EmptyList Instance;

			/// <summary>
			/// Any pair of directions maps to the same empty collection.
			/// </summary>
			public IFilterCollection this[Direction first, Direction second]
			{
				get { return EmptyCollection.Instance; }
			}

			public EmptyList()
			{
			}

			static EmptyList()
			{
				Instance = new EmptyList();
			}
		}
	}
}
