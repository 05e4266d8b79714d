using System;

namespace App.Controls.Items
{
    /// <summary>
    /// An item of a toggle group: the selection of a SelectionModel, compared by reference.
    /// </summary>
    [Serializable]
    public class GroupItem
    {
    }
}
