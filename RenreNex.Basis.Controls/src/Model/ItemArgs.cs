using System;

namespace Model
{
    /// <summary>
    /// The data of an event about one item of an observable list: its index, its name and the
    /// item itself.
    /// </summary>
    public class ItemArgs : EventArgs
    {
        private int index;
        private string name;
        private object target;

        /// <summary>
        /// Fills in the data and returns this object.
        /// </summary>
        public ItemArgs Init(int index, string name, object target)
        {
            this.index = index;
            this.name = name;
            this.target = target;
            return this;
        }

        public int GetIndex()
        {
            return index;
        }

        public string GetName()
        {
            return name;
        }

        public object GetTarget()
        {
            return target;
        }
    }

    /// <summary>
    /// The data of a change of a child item, such as a rename.
    /// </summary>
    public class ChildChange : ItemArgs
    {
        public new ChildChange Init(int index, string name, object target)
        {
            base.Init(index, name, target);
            return this;
        }
    }

    /// <summary>
    /// The data of a request for an item.
    /// </summary>
    public class ItemRequestArgs : ItemArgs
    {
        public new ItemRequestArgs Init(int index, string name, object target)
        {
            base.Init(index, name, target);
            return this;
        }
    }

    /// <summary>
    /// The data of the validation of an item.
    /// </summary>
    public class StateArgs : ItemArgs
    {
        public new StateArgs Init(int index, string name, object target)
        {
            base.Init(index, name, target);
            return this;
        }
    }
}
