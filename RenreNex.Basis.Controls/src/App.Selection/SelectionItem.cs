using Modifications;

namespace App.Selection
{
    /// <summary>Represents an item that belongs to a selection context.</summary>
    public class SelectionItem : SelectionBase
    {
        /// <summary>The selection context that owns the item.</summary>
        protected readonly SelectionContext Owner;

        /// <summary>
        /// The owner is kept without a null check; Activate and Deactivate dereference it, so a
        /// null owner fails there, not here.
        /// </summary>
        public SelectionItem (SelectionContext owner)
        {
            this.Owner = owner;
        }

        /// <summary>Return True if the item can be selected.</summary>
        public override bool CanSelect
        {
            get
            {
                return true;
            }
        }

        /// <summary>Activate the item and refresh its context.</summary>
        public override void Activate ()
        {
            // The base call runs before the refresh, so the owner sees the item already in its new
            // state.
            base.Activate ();
            this.Owner.Refresh ();
        }

        /// <summary>Deactivate the item and refresh its context.</summary>
        public override void Deactivate ()
        {
            base.Deactivate ();
            this.Owner.Refresh ();
        }

        public override string ToString ()
        {
            // Null-conditional keeps ToString from throwing when the owner is null; the text then
            // ends after the prefix.
            return "Selection: " + this.Owner?.ToString ();
        }
    }
}
