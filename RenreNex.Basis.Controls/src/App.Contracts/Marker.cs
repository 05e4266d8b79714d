using System;

namespace App.Contracts
{
    /// <summary>
    /// Says how strictly an operation is carried out. Primary (tag 0) fails on a missing or
    /// present element; Secondary (tag 1) only reports it; Pending (tag 2) marks a node that is
    /// still being edited.
    /// </summary>
    [Serializable]
    public sealed class Marker : IEquatable<Marker>
    {
        private readonly int tag;

        private Marker(int tag)
        {
            this.tag = tag;
        }

        public static readonly Marker Primary = new Marker(0);

        public static readonly Marker Secondary = new Marker(1);

        public static readonly Marker Pending = new Marker(2);

        /// <summary>
        /// The marker of the default scope, the one opened around the edits of a command.
        /// </summary>
        public static Marker Default
        {
            get { return Secondary; }
        }

        /// <summary>
        /// True for the secondary marker, the one of the outer level of an edit.
        /// </summary>
        public bool IsOuter
        {
            get { return this.tag == 1; }
        }

        public int Tag
        {
            get { return this.tag; }
        }

        public bool Equals(Marker other)
        {
            return other != null && other.tag == this.tag;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Marker);
        }

        public override int GetHashCode()
        {
            return this.tag;
        }

        public override string ToString()
        {
            return this.tag == 0 ? "Primary" : this.tag == 1 ? "Secondary" : "Pending";
        }
    }
}
