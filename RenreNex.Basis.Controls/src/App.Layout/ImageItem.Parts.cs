namespace App.Layout
{
    public partial class ImageItem
    {
        private int selection;

        /// <summary>
        /// Gets the default selection: no image of the list selected.
        /// </summary>
        protected virtual int GetDefaultSelection()
        {
            return -1;
        }

        /// <summary>
        /// Gets the index of the image of the list selected for the item, or -1.
        /// </summary>
        public int GetSelection()
        {
            return selection;
        }

        public void SetSelection(int value)
        {
            if (selection != value)
            {
                OnChanging(Corner.Selection);
                selection = value;
                OnChanged(Corner.Selection);
            }
        }
    }
}
