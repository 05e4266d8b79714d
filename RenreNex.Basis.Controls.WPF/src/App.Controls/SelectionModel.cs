using System;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using App.Controls.Items;

namespace App.Controls
{
    /// <summary>
    /// The one item selected in a toggle group, or none; SelectionChanged is raised on each Select.
    /// </summary>
    [Serializable]
    public class SelectionModel
    {
        private FSharpOption<GroupItem> selection;

        internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> SelectionChanged = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();

        /// <summary>
        /// The selected item; None (null) when nothing is selected.
        /// </summary>
        public FSharpOption<GroupItem> Selection
        {
            get { return selection; }
        }

        /// <summary>
        /// Selects the item, or nothing for None.
        /// </summary>
        public void Select(FSharpOption<GroupItem> item)
        {
            selection = item;
            SelectionChanged.Trigger(this, EventArgs.Empty);
        }
    }
}
