using System;

namespace Printing.Items {
    /// <summary>
    /// A printed item: its name and its page format.
    /// </summary>
    [Serializable]
    public abstract class PrintedItem {
        private readonly PageFormat format = new PageFormat();

        /// <summary>
        /// Return or set the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Return the page format.
        /// </summary>
        public PageFormat bK() {
            return this.format;
        }
    }
}
