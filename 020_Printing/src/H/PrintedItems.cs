using System;

namespace PrintedItems {
    /// <summary>
    /// A printed chart.
    /// </summary>
    [Serializable]
    public class PrintedChart : Printing.b.k {
    }

    /// <summary>
    /// A printed report.
    /// </summary>
    [Serializable]
    public class z : Printing.b.k {
    }
}
