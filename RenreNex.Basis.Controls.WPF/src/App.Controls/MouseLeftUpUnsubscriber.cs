using System.Collections.Generic;

namespace App.Controls
{
    /// <summary>
    /// The item list of a tab presenter: every change attaches or detaches the item and keeps
    /// the tab control's items in step.
    /// </summary>
    internal abstract class MouseLeftUpUnsubscriber
    {
        public abstract int Count { get; }

        public abstract global::Tabs.IViewContent GetAt(int index);

        public abstract void SetAt(int index, global::Tabs.IViewContent value);

        public abstract void Add(global::Tabs.IViewContent item);

        public abstract void InsertAt(int index, global::Tabs.IViewContent item);

        public abstract bool Remove(global::Tabs.IViewContent item);

        public abstract void RemoveAt(int index);

        public abstract void Clear();

        public abstract bool Contains(global::Tabs.IViewContent item);

        public abstract int IndexOf(global::Tabs.IViewContent item);

        public abstract void CopyTo(global::Tabs.IViewContent[] array, int arrayIndex);

        public abstract IEnumerator<global::Tabs.IViewContent> GetEnumerator();
    }
}
