using System;

namespace Printing.g {
    /// <summary>
    /// A printed page.
    /// </summary>
    [Serializable]
    public class Z : Items.k {
    }
}
