using Modifications;

namespace App.Selection
{
    /// <summary>Represents an abstract selectable item.</summary>
    public abstract class SelectableBase : SelectionBase
    {
        /// <summary>The selected state of the item.</summary>
        protected bool Selected;

        /// <summary>The selection context that owns the item.</summary>
        protected readonly SelectionContext Owner;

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
