namespace Printing.Settings {
    /// <summary>
    /// The layout of a printed page.
    /// </summary>
    public enum PageLayout {
    }
}
