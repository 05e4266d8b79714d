using System;
using App;

namespace Panels
{
	/// <summary>
	/// This is an element of the diagram which excludes any children.
	/// </summary>
	public abstract class EmptyPanelBase: PanelItem
	{
		/// <summary>
		/// Contains a set of internal elements without any children.
		/// </summary>
		private static ItemCollection emptyItems = new EmptyPanelBase.EmptyItemCollection();
		
		/// <summary>
		/// Return a collection of children which is empty.
		/// </summary>
		public sealed override ItemCollection Items()
		{
			// One shared empty collection serves every childless element.
			return emptyItems;
		}
		
		/// <summary>
		/// Return a collection of children which is empty.
		/// </summary>
		public sealed override ItemCollection ItemsStore()
		{
			return emptyItems;
		}
		
		/// <summary>
		/// Constructs a child element.
		/// </summary>
		protected EmptyPanelBase() 
		{
		}

		/// <summary>
		/// An empty child collection.
		/// </summary>
		private class EmptyItemCollection: ItemCollection
		{
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public EmptyItemCollection()
			{
			}

			/// <summary>
			/// This indexer is invalid.
			/// </summary>
			public override PanelItem this[int index]
			{
				get
				{
					// Any index is out of range because the collection is always empty.
					throw new ArgumentException();
				}
				set
				{
					throw new ArgumentException();
				}
			}
			
			/// <summary>
			/// Specifies that the operation is not supported.
			/// </summary>
			public override int Add3(PanelItem item)
			{
				// Adding is refused so childless elements stay childless; removing and clearing
				// are quietly accepted.
				throw new NotSupportedException();
			}
			
			/// <summary>
			/// Specifies that the operation is not supported.
			/// </summary>
			public override void InsertAt(int index, PanelItem item)
			{
				throw new NotSupportedException();
			}
			
			/// <summary>
			/// Does nothing.
			/// </summary>
			public override void Remove(PanelItem item)
			{
			}
			
			/// <summary>
			/// This method is invalid.
			/// </summary>
			public override void RemoveAt2(int index)
			{
				throw new ArgumentException();
			}
			
			/// <summary>
			/// This method is invalid.
			/// </summary>
			public override void MoveItem(int oldIndex, int newIndex)
			{
				throw new ArgumentException();
			}
			
			/// <summary>
			/// Does nothing.
			/// </summary>
			public override void Clear()
			{
			}
		}
	}
}
