using System;
using System.Collections;
using System.Collections.Generic;
using Contracts;

namespace Model
{
    /// <summary>
    /// A list of named items that tells its subclasses about every insertion, removal, rename,
    /// clearing, request and validation.
    /// </summary>
    public class ObservableList : IEnumerable
    {
        private readonly List<object> items = new List<object>();
        private readonly List<string> names = new List<string>();

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        public object this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Gets the name of the item at the specified index.
        /// </summary>
        public string GetItemName(int index)
        {
            return names[index];
        }

        /// <summary>
        /// Renames the item at the specified index.
        /// </summary>
        public void SetItemName(int index, string name)
        {
            if (names[index] != name)
            {
                names[index] = name;
                OnChildChanged(new ShapeSource().Init(index, name, items[index]));
            }
        }

        /// <summary>
        /// Finds the index of the item with the specified name, or -1.
        /// </summary>
        public int IndexOfName(string name)
        {
            return names.IndexOf(name);
        }

        /// <summary>
        /// Finds the index of the specified item, or -1.
        /// </summary>
        public int IndexOf(object item)
        {
            return items.IndexOf(item);
        }

        /// <summary>
        /// Inserts a named item at the specified index.
        /// </summary>
        public void Insert(int index, string name, object item)
        {
            items.Insert(index, item);
            names.Insert(index, name);
            OnItemInserted(index, item);
        }

        /// <summary>
        /// Appends a named item.
        /// </summary>
        public void Add(string name, object item)
        {
            Insert(items.Count, name, item);
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        public void RemoveAt(int index)
        {
            object item = items[index];
            items.RemoveAt(index);
            names.RemoveAt(index);
            OnItemRemoved(index, item);
        }

        /// <summary>
        /// Removes every item.
        /// </summary>
        public void Clear()
        {
            OnClearing(EventArgs.Empty);
            items.Clear();
            names.Clear();
            OnCleared(EventArgs.Empty);
        }

        /// <summary>
        /// Asks for the item at the specified index, for example to open it.
        /// </summary>
        public void Request(int index)
        {
            OnRequested(new LayerSource().Init(index, names[index], items[index]));
        }

        /// <summary>
        /// Validates the item at the specified index.
        /// </summary>
        public void Validate(int index)
        {
            StateArgs args = new ShapeHolder().Init(index, names[index], items[index]);
            OnValidating(args);
            OnValidated(args);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        protected virtual void OnItemInserted(int index, object item)
        {
        }

        protected virtual void OnItemRemoved(int index, object item)
        {
        }

        protected virtual void OnClearing(EventArgs e)
        {
        }

        protected virtual void OnCleared(EventArgs e)
        {
        }

        protected virtual void OnChildChanged(ChildChange change)
        {
        }

        protected virtual void OnRequested(ItemRequestArgs args)
        {
        }

        protected virtual void OnValidating(StateArgs args)
        {
        }

        protected virtual void OnValidated(StateArgs args)
        {
        }
    }
}
