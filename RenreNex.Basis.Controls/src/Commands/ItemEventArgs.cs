using System;

namespace Commands
{
    /// <summary>
    /// Carries the bound element an item event is about.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        private App.Contexts.Element item;

        public ItemEventArgs(App.Contexts.Element item)
        {
            this.item = item;
        }

        public App.Contexts.Element A()
        {
            return item;
        }
    }
}
