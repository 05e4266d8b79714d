namespace App.Selection
{
    /// <summary>Represents an abstract selection context.</summary>
    public abstract class SelectionContext
    {
        /// <summary>Refresh the selection context.</summary>
        public abstract void Refresh ();

        /// <summary>Return True if the specified context is contained.</summary>
        public abstract bool Contains (SelectionContext context);

        /// <summary>Attach the specified context.</summary>
        public abstract void Attach (SelectionContext context);

        /// <summary>
        /// Protected so only subclasses build a context; there is no shared state, since every
        /// member is abstract.
        /// </summary>
        protected SelectionContext ()
        {
        }
    }
}
