/*
 * Keeps the editing commands attached to whichever project form is current, and mirrors that
 * form's diagram list into the view of changeCommand. SetForm runs the changing step while the old
 * form is still stored. That step unhooks the item handlers and removes the old list. SetForm then
 * stores the new form and runs the changed step, which adds the new list and subscribes to its
 * item-added and item-removed events, so later changes reach the same view. The nested
 * RenameCommand shows a name prompt in a project popup and writes a confirmed, non-empty name onto
 * the referenced page.
 */
using System;
using System.Collections;
using App.Diagrams.Links;
using App.Selection;
using Collections;
using RenreNex.UI.Names;
using RenreNex.UI.Projects;

namespace App
{
    /// <summary>
    /// Provides the editing commands for the current project form.
    /// </summary>
    public partial class EditCommands
    {
        /// <summary>
        /// Null until SetForm is first given a form; while it is null, both On methods skip all
        /// diagram wiring and only raise their events.
        /// </summary>
        private RenreNex.UI.Projects.ProjectForm projectForm;
        /// <summary>
        /// Multicast delegate that changes only through the compare-exchange loops below, so
        /// concurrent adds and removes do not overwrite each other.
        /// </summary>
        private System.EventHandler projectChanging;
        private System.EventHandler projectChanged;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public EditCommands()
        {
            // changeCommand is built here with a back reference, so every diagram add or remove
            // can go through changeCommand.GetView() from the first SetForm on.
            changeCommand = new ChangeCommand(this);
        }

        /// <summary>
        /// Gets the current project form.
        /// </summary>
        public RenreNex.UI.Projects.ProjectForm GetForm()
        {
            return projectForm;
        }

        /// <summary>
        /// Sets the current project form.
        /// </summary>
        public void SetForm(RenreNex.UI.Projects.ProjectForm value)
        {
            // Passing the same form again raises no events and keeps the current subscriptions;
            // passing null detaches the old form and attaches nothing.
            if (projectForm != value)
            {
                // Must run before the assignment, because OnProjectChanging unhooks from
                // projectForm, which at this point still holds the old form.
                OnProjectChanging(EventArgs.Empty);
                projectForm = value;
                OnProjectChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds a handler that is invoked before the project changes.
        /// </summary>
        public void AddProjectChanging(EventHandler value)
        {
            EventHandler handler = projectChanging;
            EventHandler original;
            do
            {
                // Retry loop: Combine builds a new delegate from the snapshot, and CompareExchange
                // stores it only if the field still holds that snapshot. If another thread changed
                // the field meanwhile, the returned value differs and the loop repeats with the
                // fresh value.
                original = handler;
                EventHandler handlerAdd = (EventHandler)System.Delegate.Combine(original, value);
                handler = System.Threading.Interlocked.CompareExchange(ref projectChanging, handlerAdd, original);
            }
            while (handler != original);
        }

        /// <summary>
        /// Removes a handler that is invoked before the project changes.
        /// </summary>
        public void RemoveProjectChanging(EventHandler value)
        {
            EventHandler handler = projectChanging;
            EventHandler original;
            do
            {
                original = handler;
                // Removing a handler that was never added leaves the delegate as it was, so the
                // exchange just writes back the same value.
                EventHandler handlerRemove = (EventHandler)System.Delegate.Remove(original, value);
                handler = System.Threading.Interlocked.CompareExchange(ref projectChanging, handlerRemove, original);
            }
            while (handler != original);
        }

        /// <summary>
        /// Adds a handler that is invoked after the project has changed.
        /// </summary>
        public void AddProjectChanged(EventHandler value)
        {
            EventHandler handler = projectChanged;
            EventHandler original;
            do
            {
                original = handler;
                EventHandler handlerAdd = (EventHandler)System.Delegate.Combine(original, value);
                handler = System.Threading.Interlocked.CompareExchange(ref projectChanged, handlerAdd, original);
            }
            while (handler != original);
        }

        /// <summary>
        /// Removes a handler that is invoked after the project has changed.
        /// </summary>
        public void RemoveProjectChanged(EventHandler value)
        {
            EventHandler handler = projectChanged;
            EventHandler original;
            do
            {
                original = handler;
                EventHandler handlerRemove = (EventHandler)System.Delegate.Remove(original, value);
                handler = System.Threading.Interlocked.CompareExchange(ref projectChanged, handlerRemove, original);
            }
            while (handler != original);
        }

        protected virtual void OnProjectChanging(EventArgs e)
        {
            if (projectForm != null)
            {
                // A new LinkHandler over the same method and target compares equal to the one
                // added in OnProjectChanged, so Remove finds and detaches it.
                projectForm.SimulationState.GetDiagrams().RemoveItemAdded(new LinkHandler(HandleItemsAdding));
                projectForm.SimulationState.GetDiagrams().RemoveItemRemoved(new LinkHandler(HandleItemsRemoved));
                // The list leaves the view only after its events are unhooked, so no item event
                // from the old form reaches the view afterwards.
                RemoveItem(projectForm.SimulationState.GetDiagrams());
            }
            if (projectChanging != null)
            {
                projectChanging(this, e);
            }
        }

        protected virtual void OnProjectChanged(EventArgs e)
        {
            if (projectForm != null)
            {
                // The whole list is added before subscribing; items added later arrive one batch
                // at a time through HandleItemsAdding.
                AddItem(projectForm.SimulationState.GetDiagrams());
                projectForm.SimulationState.GetDiagrams().AddItemAdded(new LinkHandler(HandleItemsAdding));
                projectForm.SimulationState.GetDiagrams().AddItemRemoved(new LinkHandler(HandleItemsRemoved));
            }
            if (projectChanged != null)
            {
                projectChanged(this, e);
            }
        }

        private void HandleItemsAdding(object sender, ItemChangeArgs e)
        {
            // Passes the batch of changed items straight to the view of changeCommand, as
            // RemoveItems does for removals.
            AddItems(e.GetItems());
        }

        private void HandleItemsRemoved(object sender, ItemChangeArgs e)
        {
            RemoveItems(e.GetItems());
        }

        private void AddItems(ICollection collection)
        {
            changeCommand.GetView().AddItems(collection);
        }

        private void RemoveItems(ICollection collection)
        {
            changeCommand.GetView().RemoveItems(collection);
        }

        private void AddItem(DiagramList item)
        {
            changeCommand.GetView().AddItem(item);
        }

        private void RemoveItem(DiagramList item)
        {
            changeCommand.GetView().RemoveItem(item);
        }

        /// <summary>
        /// Renames the item of a reference by a prompt.
        /// </summary>
        protected partial class RenameCommand
        {
            private DiagramList items;
            private RenreNex.UI.Projects.ProjectForm form;
            private ReferenceBinding binding;

            public RenameCommand(ReferenceBinding reference, RenreNex.UI.Projects.ProjectForm form)
            {
                this.binding = reference;
                // items is null when the reference points at something other than a DiagramList;
                // Rename then does nothing.
                this.items = reference.GetReference().GetTarget() as DiagramList;
                this.form = form;
            }

            /// <summary>
            /// Gives the referenced page the new name; a reference to anything else keeps its
            /// name.
            /// </summary>
            private void Rename(string name)
            {
                // A null or empty name from the prompt is ignored, so a page is never renamed to
                // nothing.
                if (items != null && !string.IsNullOrEmpty(name))
                {
                    items.GetName().SetText(name);
                }
            }

            public void BeginRename()
            {
                // The host carries this command and a fresh name control. ShowNamePrompt fills the
                // popup, and OnPromptClosed is the after-close callback, which has nothing left to
                // do.
                RenamePromptHost host = new RenamePromptHost(this, new NameLocationControl());
                form.ShowPopupThen(host.ShowNamePrompt, host.OnPromptClosed);
            }

            private sealed partial class RenamePromptHost
            {
                internal NameLocationControl nameControl;
                internal RenameCommand owner;

                public RenamePromptHost(RenameCommand owner, NameLocationControl nameControl)
                {
                    this.owner = owner;
                    this.nameControl = nameControl;
                }

                /// <summary>
                /// The prompt closed: the name, if confirmed, was applied already.
                /// </summary>
                internal void OnPromptClosed()
                {
                }

                internal void ShowNamePrompt(RenreNex.UI.Projects.ProjectPopup popup)
                {
                    // The handlers keep this popup, so OK and Cancel close the same popup they
                    // were shown in.
                    RenamePromptHandlers handlers = new RenamePromptHandlers(this, popup);
                    nameControl.ApplyBackground(owner.form.MainDiagram.GetControl());
                    // Prefills the control with the reference's current name, as NameUtilities
                    // reports it.
                    nameControl.SetText(NameUtilities.GetName(owner.binding.GetReference()));
                    nameControl.AddCancelHandler(handlers.OnCancel);
                    nameControl.AddOkHandler(handlers.OnConfirm);
                    popup.SetContent(nameControl);
                }
            }

            private sealed class RenamePromptHandlers
            {
                private RenreNex.UI.Projects.ProjectPopup popup;
                private RenamePromptHost host;

                public RenamePromptHandlers(RenamePromptHost host, RenreNex.UI.Projects.ProjectPopup popup)
                {
                    this.host = host;
                    this.popup = popup;
                }

                internal void OnCancel(object sender, EventArgs e)
                {
                    popup.SetShown(false);
                }

                internal void OnConfirm(object sender, EventArgs e)
                {
                    // The name is applied before the popup is hidden; OnCancel hides it without
                    // renaming.
                    host.owner.Rename(host.nameControl.GetValue().GetName());
                    popup.SetShown(false);
                }
            }
        }

        protected delegate void RefreshCallback();
    }
}
