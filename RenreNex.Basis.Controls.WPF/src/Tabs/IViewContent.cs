using System.Collections.Generic;

namespace Tabs
{
    /// <summary>
    /// An item shown in a tab: its view, name and commands, and the entities others keep on it
    /// under their own keys.
    /// </summary>
    public interface IViewContent : App.Controls.IItemView
    {
        IDictionary<object, object> Entities { get; }
    }
}
