using System;

namespace App.Core
{
    #region Basis

    /// <summary>
    /// Record changed event argument.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        /// <summary>
        /// The record is stored as passed, null included, and Item returns that same reference.
        /// </summary>
        private IRecord item;

        /// <summary>
        /// Gets the record.
        /// </summary>
        public IRecord Item()
        {
            return this.item;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ItemEventArgs(IRecord value)
        {
            this.item = value;
        }
    }
    #endregion
}
