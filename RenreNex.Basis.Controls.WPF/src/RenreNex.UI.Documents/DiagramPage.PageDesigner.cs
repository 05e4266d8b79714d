namespace RenreNex.UI.Documents;

public partial class DiagramPage : global::DocumentPages.DocumentPage
{
    /// <summary>
    /// The designer of a diagram page.
    /// </summary>
    protected partial class PageDesigner : DesignPage
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PageDesigner(DiagramPage page) : base(page)
        {
            // The page is also kept in its own field as a DiagramPage.
            this.diagramPage = page;
        }
    }
}
