using System;

namespace Printing.Pages {
    /// <summary>
    /// A printed page.
    /// </summary>
    [Serializable]
    public class Z : Items.PrintedItem {
    }
}
