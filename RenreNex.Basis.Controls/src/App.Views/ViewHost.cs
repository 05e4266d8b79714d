using System;

namespace App.Views
{
    /// <summary>
    /// Represents a view model of model iteration information.
    /// </summary>
    public abstract class ViewHost : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ViewHost(string name) : base(name)
        {
        }

        /// <summary>
        /// Creates the adapter of this view.
        /// </summary>
        protected override Observable CreateAdapter()
        {
            // Each call builds a new adapter bound to this view.
            return new Adapter(this);
        }

        /// <summary>
        /// Gets whether the view is read-only.
        /// </summary>
        protected override bool IsReadOnly
        {
            // Always false, so views derived from this host are editable.
            get { return false; }
        }

        /// <summary>
        /// Raises the events after any change.
        /// </summary>
        public override void OnRefreshed(EventArgs e)
        {
            // The iteration-info change notification is raised before the base refresh handling
            // runs, so anything the base refresh triggers sees it already raised.
            RaiseModelIterationInfoChanged();
            base.OnRefreshed(e);
        }

        /// <summary>
        /// Tracks any changes of properties.
        /// </summary>
        protected class Adapter : MembersModelProp
        {
            /// <summary>
            /// Initializes a new instance.
            /// </summary>
            public Adapter(ViewHost model) : base(model)
            {
                // The adapter holds the host as its ModelIterationInfoModel, tying it to this view
                // instance.
                this.ModelIterationInfoModel = model;
            }

            /// <summary>
            /// Gets the level of this adapter.
            /// </summary>
            public override int Level
            {
                // The level is a fixed constant and never depends on the model's state.
                get { return 5; }
            }
        }
    }
}
