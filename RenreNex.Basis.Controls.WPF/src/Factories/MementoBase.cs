using Model;
using RenreNex.UI.Documents;

namespace Factories
{
    /// <summary>
    /// It presents an operation bound to a diagram table.
    /// </summary>
    public abstract partial class MementoBase: Subject
    {
        /// <summary>
        /// It holds a diagram table which this operation works with.
        /// </summary>
        protected readonly DiagramTable Table;

        /// <summary>
        /// Returns a diagram table related with this operation.
        /// </summary>
        public DiagramTable GetTable()
        {
            return this.Table;
        }

        /// <summary>
        /// Find the related page and handle it.
        /// </summary>
        public override void Execute()
        {
            // Without a table there is no page to look up, so the operation does nothing.
            if(Table != null)
            {
                var pg = this.Table.FindPage(this.PageID);
                // A missing page is skipped without error, so HandlePage is only ever given a
                // non-null page.
                if(pg != null)
                {
                    this.HandlePage(pg);
                }
            }
        }

        /// <summary>
        /// Handle the diagram page.
        /// </summary>
        protected abstract void HandlePage(DiagramPage page);
    }
}
