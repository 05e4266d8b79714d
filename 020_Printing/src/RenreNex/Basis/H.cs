using System;

namespace RenreNex.Basis {
    /// <summary>
    /// The printed items of charts and reports.
    /// </summary>
    public static class H {
        /// <summary>
        /// A printed chart.
        /// </summary>
        [Serializable]
        public class y : Printing.b.k {
        }

        /// <summary>
        /// A printed report.
        /// </summary>
        [Serializable]
        public class z : Printing.b.k {
        }
    }
}
