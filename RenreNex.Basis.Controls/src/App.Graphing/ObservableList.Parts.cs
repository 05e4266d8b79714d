namespace App.Graphing
{
    public partial class ObservableList
    {
        /// <summary>
        /// The history that records the changes of the list, or null when they are not recorded.
        /// </summary>
        private Factories.ChangeHistory history;

        public void SetHistory(Factories.ChangeHistory value)
        {
            history = value;
        }
    }
}
