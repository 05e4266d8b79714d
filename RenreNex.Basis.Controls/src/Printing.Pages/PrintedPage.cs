using System;

namespace Printing.Pages {
    /// <summary>
    /// A printed page.
    /// </summary>
    [Serializable]
    public class PrintedPage : Items.PrintedItem {
    }
}
