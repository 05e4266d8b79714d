using System;

namespace PrintedItems {
    /// <summary>
    /// A printed chart.
    /// </summary>
    [Serializable]
    public class PrintedChart : Printing.Items.PrintedItem {
    }

    /// <summary>
    /// A printed report.
    /// </summary>
    [Serializable]
    public class PrintedReport : Printing.Items.PrintedItem {
    }
}
