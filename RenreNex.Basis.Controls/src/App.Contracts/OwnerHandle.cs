/*
 * Fixed set of owner connection statuses, each a shared instance identified by an integer tag.
 * Equality and the hash code both read only the tag, so handles with the same tag compare equal.
 * The comparer argument is ignored.
 */
using System;
using System.Collections;

namespace App.Contracts
{
    /// <summary>
    /// The connection status of an element's owner. Equality reads only the tag.
    /// </summary>
    [Serializable]
    public sealed class OwnerHandle
    {
        private readonly int tag;

        private OwnerHandle(int tag)
        {
            this.tag = tag;
        }

        public static readonly OwnerHandle BackgroundInput = new OwnerHandle(0);

        public static readonly OwnerHandle Inactive = new OwnerHandle(1);

        public static readonly OwnerHandle Connecting = new OwnerHandle(2);

        public static readonly OwnerHandle ConnectionFailure = new OwnerHandle(3);

        public static readonly OwnerHandle Connected = new OwnerHandle(4);

        /// <summary>
        /// None of these statuses uses tag 5.
        /// </summary>
        public static readonly OwnerHandle ForegroundInput = new OwnerHandle(6);

        /// <summary>
        /// The status of an owner that takes part in matching: an inactive one.
        /// </summary>
        public static OwnerHandle a
        {
            // Returns the same shared instance as Inactive, so it is reference-equal to Inactive
            // and compares equal to it by tag 1.
            get { return Inactive; }
        }

        public int Tag
        {
            get { return this.tag; }
        }

        public bool Equals(OwnerHandle other, IEqualityComparer comparer)
        {
            return other != null && other.tag == this.tag;
        }

        public bool A(OwnerHandle other, IEqualityComparer comparer)
        {
            return this.Equals(other, comparer);
        }

        public override bool Equals(object obj)
        {
            // A null argument, or one that is not an OwnerHandle, becomes null through the as
            // cast, and the typed Equals then returns false.
            return this.Equals(obj as OwnerHandle, null);
        }

        public override int GetHashCode()
        {
            return this.tag;
        }
    }
}
