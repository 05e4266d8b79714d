using Collections;
using RenreNex.UI.Documents;

namespace Factories
{
    public abstract partial class MementoBase
    {
        /// <summary>
        /// The page's model, by which the page is found again in the table.
        /// </summary>
        protected readonly DiagramList PageID;

        private readonly DiagramPage page;

        /// <summary>
        /// Binds the operation to the page, its table and its model.
        /// </summary>
        protected MementoBase(DiagramPage page)
        {
            this.page = page;
            this.Table = page.Table;
            this.PageID = page.Element;
        }

        /// <summary>
        /// Returns the page the operation was made for.
        /// </summary>
        public DiagramPage Page()
        {
            return this.page;
        }
    }
}
