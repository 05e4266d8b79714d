using Modifications;

namespace App.Selection
{
    /// <summary>Represents an abstract selectable item.</summary>
    public abstract partial class SelectableBase : SelectionBase
    {
        /// <summary>The selected state of the item.</summary>
        protected bool Selected;

        /// <summary>The selection context that owns the item.</summary>
        protected readonly SelectionContext Owner;

        /// <summary>The step that the item records, or null.</summary>
        protected readonly SelectionBase record;

        protected SelectableBase(SelectionContext owner, SelectionBase record)
        {
            this.Owner = owner;
            this.record = record;
        }

        /// <summary>Return True if the item is selected.</summary>
        public override bool IsSelected
        {
            // The value is whatever the subclass last stored in Selected; this type never sets it,
            // so it stays false until a subclass assigns it.
            get
            {
                return Selected;
            }
        }
    }
}
