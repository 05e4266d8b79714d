namespace App.Graphing
{
    public partial class ObservableShape
    {
        /// <summary>
        /// The history that records the changes of the shape, or null when they are not recorded.
        /// </summary>
        private Factories.ChangeHistory history;

        public void SetHistory(Factories.ChangeHistory value)
        {
            history = value;
        }
    }
}
