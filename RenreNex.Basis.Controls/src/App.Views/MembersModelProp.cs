namespace App.Views
{
    /// <summary>
    /// The adapter of a view host, showing the host as the model of its iteration information.
    /// </summary>
    public abstract class MembersModelProp : Observable
    {
        private ViewHost modelIterationInfoModel;

        protected MembersModelProp(ViewHost model)
        {
            modelIterationInfoModel = model;
        }

        /// <summary>
        /// Gets or sets the node whose iteration information is shown.
        /// </summary>
        public ViewHost ModelIterationInfoModel
        {
            get { return modelIterationInfoModel; }
            set { modelIterationInfoModel = value; }
        }
    }
}
