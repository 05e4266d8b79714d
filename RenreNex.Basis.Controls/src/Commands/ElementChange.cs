using System;

namespace Commands
{
    /// <summary>
    /// Carries the current bound element before and after a change.
    /// </summary>
    public class ElementChange : EventArgs
    {
        private App.Contexts.Element before;
        private App.Contexts.Element after;

        public ElementChange(App.Contexts.Element before, App.Contexts.Element after)
        {
            this.before = before;
            this.after = after;
        }

        public App.Contexts.Element Before()
        {
            return before;
        }

        public App.Contexts.Element After()
        {
            return after;
        }
    }
}
