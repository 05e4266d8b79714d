using System;
using App.Tree;

namespace App.Panels
{
    /// <summary>
    /// Represents an item that has no children.
    /// </summary>
    public abstract class EmptyItemBase : TreeItem
    {
        /// <summary>
        /// Gets the empty list of children.
        /// </summary>
        public sealed override TreeItemCollection GetChildren()
        {
            // One shared instance serves every item without children.
            return EmptyItemBase.emptyChildren;
        }

        /// <summary>
        /// Gets the empty list of children.
        /// </summary>
        public sealed override TreeItemCollection GetChildCollection()
        {
            return EmptyItemBase.emptyChildren;
        }

        /// <summary>
        /// Represents a list that always stays empty.
        /// </summary>
        private class EmptyItemCollection : TreeItemCollection
        {
            /// <summary>
            /// Creates an empty list.
            /// </summary>
            public EmptyItemCollection()
            {
            }

            /// <summary>
            /// Always fails, because the list is empty.
            /// </summary>
            public override TreeItem this[int index]
            {
                get
                {
                    // Any index fails, because nothing can ever be stored.
                    throw new System.ArgumentException();
                }
                set
                {
                    throw new System.ArgumentException();
                }
            }

            /// <summary>
            /// Adding is not supported.
            /// </summary>
            public override int Add2(TreeItem item)
            {
                // Items without children refuse additions.
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Inserting is not supported.
            /// </summary>
            public override void Insert2(int index, TreeItem item)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Does nothing.
            /// </summary>
            public override void Remove(TreeItem item)
            {
            }

            /// <summary>
            /// Always fails, because the list is empty.
            /// </summary>
            public override void RemoveAt2(int index)
            {
                // No index is valid in an always-empty list.
                throw new System.ArgumentException();
            }

            /// <summary>
            /// Always fails, because the list is empty.
            /// </summary>
            public override void Move(int index1, int index2)
            {
                // No position exists to move from, so any move fails.
                throw new System.ArgumentException();
            }

            /// <summary>
            /// Does nothing.
            /// </summary>
            public override void Clear()
            {
            }
        }

        /// <summary>
        /// The empty list of children.
        /// </summary>
        private static TreeItemCollection emptyChildren = new EmptyItemBase.EmptyItemCollection();

        /// <summary>
        /// Creates an item.
        /// </summary>
        protected EmptyItemBase()
        {
        }
    }
}
