using System;
using System.Collections;

using RenreNex.UI.Projects;
using RenreNex.UI.Names;

namespace App.Tree
{
    /// <summary>
    /// It keeps the items of the project in step with its runtime.
    /// </summary>
    public partial class Container
    {
        private ProjectForm project;
        private EventHandler projectAttached;
        private EventHandler projectDetached;

        /// <summary>
        /// Create a new container.
        /// </summary>
        public Container()
        {
            // The bridge is created up front, because adding and removing items go through it as
            // soon as a project is set.
            bridge = new OwnerBridge(this);
        }

        /// <summary>
        /// Get or set the project form.
        /// </summary>
        public ProjectForm Project
        {
            get
            {
                return project;
            }

            set
            {
                // Assigning the same project again raises no events and does not re-add its items.
                if (project != value)
                {
                    // Despite their names, the attached step runs before the field changes and
                    // releases the old project, and the detached step runs after and takes up the
                    // new one.
                    OnProjectAttached(EventArgs.Empty);
                    project = value;
                    OnProjectDetached(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Add a handler invoked before the project is replaced.
        /// </summary>
        public void SubscribeProjectAttached(EventHandler value)
        {
            projectAttached += value;
        }

        /// <summary>
        /// Remove the handler invoked before the project is replaced.
        /// </summary>
        public void UnsubscribeProjectAttached(EventHandler value)
        {
            projectAttached -= value;
        }

        /// <summary>
        /// Add a handler invoked after the project was replaced.
        /// </summary>
        public void SubscribeProjectDetached(EventHandler value)
        {
            projectDetached += value;
        }

        /// <summary>
        /// Remove the handler invoked after the project was replaced.
        /// </summary>
        public void UnsubscribeProjectDetached(EventHandler value)
        {
            projectDetached -= value;
        }

        /// <summary>
        /// Release the current project before it is replaced.
        /// </summary>
        protected virtual void OnProjectAttached(EventArgs e)
        {
            // Handlers are removed before the old items are dropped, so no add or remove notice
            // from the old runtime arrives during the switch.
            if (project != null)
            {
                project.Runtime.GetPages().RemoveAddedHandler(new Abstractions.OpenHandler(HandleItemsAdded));
                project.Runtime.GetPages().RemoveRemovedHandler(new Abstractions.OpenHandler(HandleItemsRemoved));
                RemoveItems(project.Runtime.GetPages());
            }

            if (projectAttached != null)
            {
                projectAttached(this, e);
            }
        }

        /// <summary>
        /// Take up the current project after it was replaced.
        /// </summary>
        protected virtual void OnProjectDetached(EventArgs e)
        {
            if (project != null)
            {
                // Existing items are added before subscribing, so changes made after subscription
                // are not counted twice.
                AddItems(project.Runtime.GetPages());
                project.Runtime.GetPages().AddAddedHandler(new Abstractions.OpenHandler(HandleItemsAdded));
                project.Runtime.GetPages().AddRemovedHandler(new Abstractions.OpenHandler(HandleItemsRemoved));
            }

            if (projectDetached != null)
            {
                projectDetached(this, e);
            }
        }

        /// <summary>
        /// Handle the items added.
        /// </summary>
        private void HandleItemsAdded(object sender, Abstractions.ItemsChangedEventArgs e)
        {
            AddItems(e.a());
        }

        /// <summary>
        /// Handle the items removed.
        /// </summary>
        private void HandleItemsRemoved(object sender, Abstractions.ItemsChangedEventArgs e)
        {
            RemoveItems(e.a());
        }

        /// <summary>
        /// Add the items.
        /// </summary>
        private void AddItems(ICollection items)
        {
            bridge.A().A(items);
        }

        /// <summary>
        /// Remove the items.
        /// </summary>
        private void RemoveItems(ICollection items)
        {
            bridge.A().a(items);
        }

        /// <summary>
        /// It shows the popup to name a location of the project.
        /// </summary>
        protected partial class NamePopupLauncher
        {
            private ProjectForm project;

            /// <summary>
            /// Show the popup.
            /// </summary>
            public void Launch()
            {
                // The state object carries the editor and the launcher to both the fill callback
                // and the finish callback.
                var state = new LauncherState();
                state.launcher = this;
                state.nameEditor = new NameLocationControl();

                project.ShowPopupThen(new Action<ProjectPopup>(state.FillPopup), new Action(state.FinishPopup));
            }

            /// <summary>
            /// The state shared by the popup.
            /// </summary>
            private sealed partial class LauncherState
            {
                public NameLocationControl nameEditor;
                public NamePopupLauncher launcher;
            }

            /// <summary>
            /// The state of the popup result.
            /// </summary>
            private sealed class PopupResultState
            {
                public ProjectPopup popup;
                public LauncherState launchState;

                /// <summary>
                /// Close the popup.
                /// </summary>
                internal void OnCancel(object sender, EventArgs e)
                {
                    popup.IsShown = false;
                }

                /// <summary>
                /// Apply the name and close the popup.
                /// </summary>
                internal void OnConfirm(object sender, EventArgs e)
                {
                    // The name is applied before the popup hides, so closing handlers run with the
                    // name already set.
                    launchState.launcher.ApplyName(launchState.nameEditor.A().a());
                    popup.IsShown = false;
                }
            }
        }

        /// <summary>
        /// A handler without arguments.
        /// </summary>
        protected delegate void VoidHandler();
    }
}
