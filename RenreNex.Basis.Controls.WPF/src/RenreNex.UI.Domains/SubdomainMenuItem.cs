using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Diagnostics;
using System.Resources;

using Simulation.Qualeto;
using RenreNex.Diagrams;
using RenreNex.UI.Projects;
using Model;

namespace RenreNex.UI.Domains
{
    /// <summary>
    /// Represents a subdomain menu item.
    /// </summary>
    public partial class SubdomainMenuItem
    {
        /// <summary>
        /// Loaded once per type by the static constructor.
        /// </summary>
        private static readonly string entireModelText;
        private static readonly string editSubdomainText;
        
        private MenuItem item;
        private ProjectForm projectForm;
        private EventHandler modelChanging;
        private EventHandler modelChanged;

        static SubdomainMenuItem()
        {
            ResourceManager resources = new ResourceManager(typeof(SubdomainMenuItem));
            entireModelText = resources.GetString("entireModelText");
            editSubdomainText = resources.GetString("editSubdomainText");
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public SubdomainMenuItem()
        {
            item = new MenuItem();
            // Items are rebuilt every time the submenu opens, so they reflect subdomains added or
            // removed since the last project change.
            item.SubmenuOpened += item_SubmenuOpened;
        }

        /// <summary>
        /// Gets the menu item.
        /// </summary>
        public MenuItem Menu
        {
            get
            {
                return item;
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
                // Assigning the same form again raises no events. Changing fires before the field
                // changes and Changed fires after, so handlers see the old form and then the new
                // one.
                if (!object.ReferenceEquals(projectForm, value))
                {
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
            // Lock-free add: if another thread swaps the delegate between the read and the
            // exchange, the exchange fails and the loop retries with the fresh value. Combine with
            // a null list yields just the new handler.
            EventHandler handler = modelChanging;
            EventHandler comparand;
            do
            {
                comparand = handler;
                EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref modelChanging, newHandler, comparand);
            }
            while (handler != (object)comparand);
        }

        /// <summary>
        /// Removes a handler called when the project is changing.
        /// </summary>
        public void RemoveChanging(EventHandler value)
        {
            // Same retry loop as adding. Removing a handler that is not in the list leaves the
            // list unchanged.
            EventHandler handler = modelChanging;
            EventHandler comparand;
            do
            {
                comparand = handler;
                EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref modelChanging, newHandler, comparand);
            }
            while (handler != (object)comparand);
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
            while (handler != (object)comparand);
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
            while (handler != (object)comparand);
        }

        /// <summary>
        /// Notifies the handlers that the project is changing.
        /// </summary>
        protected virtual void OnChanging(EventArgs e)
        {
            // Drops the model view of the outgoing form before the handlers run. A null form had
            // no view to drop.
            if (projectForm != null)
            {
                modelView = null;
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
            if (projectForm != null)
            {
                // Requires the new form's Runtime. When the form is set to null, modelView stays
                // null from OnChanging.
                modelView = projectForm.Runtime;
            }

            // Rebuilt before the Changed handlers run, so they see the menu for the new project.
            UpdateMenuItem();

            if (modelChanged != null)
            {
                modelChanged(this, e);
            }
        }

        /// <summary>
        /// Layout: entire model, then a separator and one item per subdomain only if any exist,
        /// then a separator and the edit entry. Without a model view the menu is left empty.
        /// </summary>
        private void UpdateMenuItem()
        {
            item.Items.Clear();
            if (modelView != null)
            {
                item.Items.Add(CreateItemForObject(modelView));
                if (modelView.Subdomains.Count > 0)
                {
                    item.Items.Add(new Separator());
                    foreach (Subdomain subdomain in modelView.Subdomains)
                    {
                        item.Items.Add(CreateSubdomainItem(modelView, subdomain));
                    }
                }
                item.Items.Add(new Separator());
                item.Items.Add(CreateItemForEditMenuItem(projectForm));
            }
        }

        /// <summary>
        /// The click handler captures the form passed in at build time. Because the menu is rebuilt
        /// on each open and each project change, this is the form that was current when the menu
        /// was built.
        /// </summary>
        private static MenuItem CreateItemForEditMenuItem(ProjectForm projectForm)
        {
            MenuItem anItem = new MenuItem();
            anItem.Header = editSubdomainText;
            anItem.Click += delegate(object sender, RoutedEventArgs e)
            {
                projectForm.EditorPanel.SetSubdomainEditorOpen(true);
            };
            return anItem;
        }

        private void item_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            UpdateMenuItem();
        }
    }
}
