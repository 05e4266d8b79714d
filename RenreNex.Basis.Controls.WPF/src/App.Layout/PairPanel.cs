using App.Panels;
using App.Tree;

namespace App.Layout
{
    /// <summary>
    /// Represents a panel that places an inner panel between a first and a last item.
    /// </summary>
    public class PairPanel : ItemPanel
    {
        private TreeItem first;
        private TreeItem last;
        private TreeItem inner;

        /// <summary>
        /// Initializes a new instance of the <see cref="PairPanel" /> class.
        /// </summary>
        /// <param name="firstItem">The first item.</param>
        /// <param name="lastItem">The last item.</param>
        public PairPanel(TreeItem firstItem,
            TreeItem lastItem) : base(3)
        {
            // The three children are added in the order first, inner, last, so they get indexes 0,
            // 1 and 2 in this panel's own list.
            this.first = firstItem;
            this.last = lastItem;
            // The inner panel has to exist before the children are added, because it goes between
            // the first and last items. CreateInnerPanel is virtual, so an override runs here
            // before the constructor body of any derived class.
            inner = this.CreateInnerPanel();
            this.GetChildren().Add2(firstItem);
            this.GetChildren().Add2(inner);
            this.GetChildren().Add2(lastItem);
        }

        /// <summary>
        /// Gets the children of the inner panel.
        /// </summary>
        public sealed override TreeItemCollection GetChildCollection()
        {
            // Items added through this collection go into the inner panel. The sealed GetChildren
            // still returns the three-slot list that holds the first, inner and last items.
            return inner.GetChildCollection();
        }

        /// <summary>
        /// Returns the first item.
        /// </summary>
        public TreeItem FirstItem()
        {
            return this.first;
        }

        /// <summary>
        /// Returns the last item.
        /// </summary>
        public TreeItem GetPadding()
        {
            return this.last;
        }

        /// <summary>
        /// Gets the inner panel.
        /// </summary>
        protected TreeItem InnerItem()
        {
            return inner;
        }

        /// <summary>
        /// Creates the inner panel.
        /// </summary>
        protected virtual TreeItem CreateInnerPanel()
        {
            // The default inner panel is a plain ItemPanel, so it gets the default leading column.
            return new ItemPanel();
        }

        /// <summary>
        /// Gets the width of the leading column.
        /// </summary>
        protected override int GetColumnWidth()
        {
            // A zero width makes BuildLayout build a single-column grid. BuildLayout runs in the
            // base constructor, so this override already applies there.
            return 0;
        }
    }
}
