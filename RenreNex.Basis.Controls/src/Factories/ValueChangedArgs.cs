using System;

namespace Factories
{
    /// <summary>
    /// Handles a change recorded by a layer.
    /// </summary>
    public delegate void ValueChangedHandler(object sender, ValueChangedArgs args);

    /// <summary>
    /// The data of a recorded change: the record that undoes and redoes it.
    /// </summary>
    public class ValueChangedArgs : EventArgs
    {
        private readonly App.Layout.UndoableCommand change;

        public ValueChangedArgs(App.Layout.UndoableCommand change)
        {
            this.change = change;
        }

        /// <summary>
        /// Gets the record of the change.
        /// </summary>
        public App.Layout.UndoableCommand Change()
        {
            return change;
        }
    }
}
