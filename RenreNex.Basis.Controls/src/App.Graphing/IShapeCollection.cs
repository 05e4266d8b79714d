using System.Collections;
using Abstractions;

namespace App.Graphing
{
    /// <summary>
    /// A list of animatable items that tells its insertions, removals and moves.
    /// </summary>
    public interface IShapeCollection : IEnumerable
    {
        int Count { get; }

        ItemHolder GetItemFactory();

        IAnimatable GetItemAt(int index);

        int IndexOfItem(IAnimatable item);

        int AddItem(IAnimatable item);

        void InsertItem(int index, IAnimatable item);

        void RemoveAt(int index);

        void MoveItem(int oldIndex, int newIndex);

        void AddItemInserted(ApplyHandler handler);

        void RemoveItemInserted(ApplyHandler handler);

        void AddItemRemoved(ApplyHandler handler);

        void RemoveItemRemoved(ApplyHandler handler);

        void AddItemMoved(NotifyHandler handler);

        void RemoveItemMoved(NotifyHandler handler);
    }

    /// <summary>
    /// Handles the insertion or removal of an item of a list.
    /// </summary>
    public delegate void ApplyHandler(object sender, ItemIndexEventArgs e);

    /// <summary>
    /// Handles the move of an item of a list.
    /// </summary>
    public delegate void NotifyHandler(object sender, ItemMoveEventArgs e);
}
