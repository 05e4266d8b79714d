/*
 * Event data whose GetItem hides the base one and returns an index; a cast to ItemChangedArgs
 * gives the item itself.
 */
using Abstractions;

namespace App.Graphing
{
	// Event arguments when adding or removing.
	public class ItemIndexEventArgs : ItemChangedArgs {
		private int index;
	
		public new int GetItem () {
			return index;
		}
	
		public ItemIndexEventArgs (IAnimatable item, int index) : base (item) {
			this.index = index;
		}
	}

	// Event arguments when moving.
	public class ItemMoveEventArgs : ItemChangedArgs {
		private int oldIndex;
		private int newIndex;
	
		/// <summary>
		/// The old index; GetNewIndex gives the target.
		/// </summary>
		public new int GetItem () {
			return oldIndex;
		}

		public int GetNewIndex () {
			return newIndex;
		}

		public ItemMoveEventArgs (IAnimatable item, int oldIndex, int newIndex) : base (item) {
			this.oldIndex = oldIndex;
			this.newIndex = newIndex;
		}
	}
}
