/*
 * Hosts a WPF TreeView that shows the tree presentation of whichever project form is assigned
 * through Project. Assigning a different form first runs OnChanging, which unbinds the selector
 * from the old form and raises the changing handlers. It then stores the form and runs OnChanged,
 * which binds the selector to the new form's runtime binding target and raises the changed
 * handlers. The selector's own ModelChanging and ModelChanged events clear the tree, then add its
 * current presentation and expand it. The two handler lists sit in delegate fields that are
 * updated with compare-and-swap loops rather than a lock.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using RenreNex.UI.Projects;
using App.Tree;
using App.Panels;
using Bindings;

namespace Model
{
    /// <summary>
    /// Represents a project tree view.
    /// </summary>
    public partial class ProjectTreeView
    {
        /// <summary>
        /// The single control exposed through Tree; it is created in the constructor and refilled
        /// only by the selector event handlers.
        /// </summary>
        private TreeView item;
        private ProjectForm projectForm;
        /// <summary>
        /// Invocation lists for the changing and changed notifications, written only by the
        /// Add/Remove methods and read by OnChanging and OnChanged.
        /// </summary>
        private EventHandler modelChanging;
        private EventHandler modelChanged;

        /// <summary>
        /// Gets the tree view.
        /// </summary>
        public TreeView Tree
        {
            get
            {
                return item;
            }
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ProjectTreeView()
        {
            // The selector drives the tree contents; both of its handlers dereference item, which
            // is assigned on the last line of this constructor.
            modelTreePresentationChanger = new ProjectSelector();
            modelTreePresentationChanger.ModelChanging += modelTreePresentationChanger_ModelChanging;
            modelTreePresentationChanger.ModelChanged += modelTreePresentationChanger_ModelChanged;
            item = new TreeView();
        }

        void modelTreePresentationChanger_ModelChanging(object sender, EventArgs e)
        {
            // Clears only when the selector currently has a presentation; with none, the existing
            // items stay.
            if (modelTreePresentationChanger.ModelTreePresentation != null)
            {
                item.Items.Clear();
            }
        }

        void modelTreePresentationChanger_ModelChanged(object sender, EventArgs e)
        {
            if (modelTreePresentationChanger.ModelTreePresentation != null)
            {
                // The presentation object itself becomes a root item, and ExpandItems then opens
                // every root.
                item.Items.Add(modelTreePresentationChanger.ModelTreePresentation);
                ExpandItems();
            }
        }

        /// <summary>
        /// Gets or sets the current project form.
        /// </summary>
        public ProjectForm Project
        {
            get
            {
                return projectForm;
            }
            set
            {
                // Reference comparison: assigning the same form again raises nothing, while
                // assigning null after a form still runs both notifications.
                if (!object.ReferenceEquals(projectForm, value))
                {
                    // Order matters: OnChanging still sees the old form so it can unbind it, and
                    // OnChanged sees the new one so it can bind it.
                    OnChanging(EventArgs.Empty);
                    projectForm = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Adds a handler called when the project is changing.
        /// </summary>
        public void AddChanging(EventHandler value)
        {
            EventHandler handler = modelChanging;
            EventHandler comparand;
            do
            {
                // Builds the combined list from a snapshot; CompareExchange stores it only if the
                // field still holds that snapshot, otherwise it returns the newer value and the
                // loop retries from it, so a concurrent add or remove is not lost.
                comparand = handler;
                EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref modelChanging, newHandler, comparand);
            }
            while ((object)handler != (object)comparand);
        }

        /// <summary>
        /// Removes a handler called when the project is changing.
        /// </summary>
        public void RemoveChanging(EventHandler value)
        {
            EventHandler handler = modelChanging;
            EventHandler comparand;
            do
            {
                comparand = handler;
                // Same retry loop as AddChanging; Delegate.Remove leaves the list unchanged when
                // value is not in it and yields null when the last handler is removed.
                EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref modelChanging, newHandler, comparand);
            }
            while ((object)handler != (object)comparand);
        }

        /// <summary>
        /// Adds a handler called when the project has been changed.
        /// </summary>
        public void AddChanged(EventHandler value)
        {
            EventHandler handler = modelChanged;
            EventHandler comparand;
            do
            {
                comparand = handler;
                EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref modelChanged, newHandler, comparand);
            }
            while ((object)handler != (object)comparand);
        }

        /// <summary>
        /// Removes a handler called when the project has been changed.
        /// </summary>
        public void RemoveChanged(EventHandler value)
        {
            EventHandler handler = modelChanged;
            EventHandler comparand;
            do
            {
                comparand = handler;
                EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref modelChanged, newHandler, comparand);
            }
            while ((object)handler != (object)comparand);
        }

        /// <summary>
        /// Notifies the handlers that the project is changing.
        /// </summary>
        protected virtual void OnChanging(EventArgs e)
        {
            // Unbinds only if a form was set before, so the first assignment from null skips this
            // step.
            if (projectForm != null)
            {
                ((IParameterBinding)modelTreePresentationChanger).Bind(null);
            }

            if (modelChanging != null)
            {
                modelChanging(this, e);
            }
        }

        /// <summary>
        /// Notifies the handlers that the project has been changed.
        /// </summary>
        protected virtual void OnChanged(EventArgs e)
        {
            // When the new value is null nothing is bound, leaving the selector in the unbound
            // state set by the preceding OnChanging.
            if (projectForm != null)
            {
                ((IParameterBinding)modelTreePresentationChanger).Bind(projectForm.Runtime.GetBindingTarget());
            }

            if (modelChanged != null)
            {
                modelChanged(this, e);
            }
        }

        private void ExpandItems()
        {
            foreach (object anObject in item.Items)
            {
                // Every root item must be a TreeViewItem; any other object in Items makes this
                // cast throw InvalidCastException.
                TreeViewItem treeViewItem = (TreeViewItem)anObject;
                treeViewItem.IsExpanded = true;
            }
        }
    }
}
