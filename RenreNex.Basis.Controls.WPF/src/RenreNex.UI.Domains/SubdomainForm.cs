/*
 * Shows a SubdomainEditor in a dialog-style window owned by the application's main window. The
 * editor is active only while the window is visible, and both its accept and cancel requests
 * activate the owner and close the window. A Closing handler cancels any close while the editor
 * reports it can apply. Each change of that can-apply state claims or releases the project's
 * exclusive panel element for this window, throwing if another element already holds it.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Resources;

using RenreNex.Diagrams;
using App.Tree;

namespace RenreNex.UI.Domains
{
    /// <summary>
    /// Represents a subdomain editor form.
    /// </summary>
    public class SubdomainForm : Window
    {
        /// <summary>
        /// Localized texts loaded once by the static constructor; ResourceManager.GetString yields
        /// null for a missing key.
        /// </summary>
        private static readonly string subdomainFormText;
        private static readonly string savingSubdomainText;
        private static readonly string savingSubdomainCaption;
        
        SubdomainEditor editor;

        static SubdomainForm()
        {
            ResourceManager resources = new ResourceManager(typeof(SubdomainForm));
            subdomainFormText = resources.GetString("subdomainFormText");
            savingSubdomainText = resources.GetString("savingSubdomainText");
            savingSubdomainCaption = resources.GetString("savingSubdomainCaption");
        }

        /// <summary>
        /// Initializes a new instance of the form editor.
        /// </summary>
        public SubdomainForm()
        {
            editor = new SubdomainEditor();
            editor.VerticalAlignment = VerticalAlignment.Stretch;
            editor.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Starts inactive; Window_IsVisibleChanged switches it on once the window is shown.
            editor.SetIsActive(false);

            // Accept and cancel share one handler, so either one ends by activating the owner and
            // closing.
            editor.AddAcceptRequested(editor_ObjectSaved);
            editor.AddCancelRequested(editor_ObjectSaved);
            editor.AddCanApplyChanged(editor_ParentFormRequested);

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            // Takes whatever the main window is at construction time; if there is none the owner
            // is null, which editor_ObjectSaved checks for.
            Owner = Application.Current.MainWindow;
            IsVisibleChanged += Window_IsVisibleChanged;
            Closing += SubdomainForm_Closing;
            Title = subdomainFormText;
            Content = editor;
        }

        /// <summary>
        /// Gets the editor.
        /// </summary>
        public SubdomainEditor Editor
        {
            get
            {
                return editor;
            }
        }

        /// <summary>
        /// Adapts the WPF event signature; the forwarded call binds to the EventArgs overload
        /// because EventArgs.Empty is not a DependencyPropertyChangedEventArgs.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Window_IsVisibleChanged(sender, EventArgs.Empty);
        }

        private void SubdomainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Window_Closing(sender, e);
        }
        
        private void Window_IsVisibleChanged(object sender, EventArgs e)
        {
            editor.SetIsActive(IsVisible);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The close is refused while the editor can still apply; this also covers the Close()
            // in editor_ObjectSaved, so accept or cancel only closes the window once the can-apply
            // state is false.
            if (editor.GetCanApply())
            {
                e.Cancel = true;
            }
        }

        private void editor_ObjectSaved(object sender, EventArgs e)
        {
            if (Owner != null)
            {
                Owner.Activate();
            }
            Close();
        }

        private void editor_ParentFormRequested(object sender, EventArgs e)
        {
            if (editor.GetProject() != null)
            {
                ElementCollection frmCtrl = editor.GetProject().PanelManager();
                // Claims the element when can-apply is true and releases it when false. For
                // example, while this form holds the element, a second form turning can-apply on
                // throws, and this form turning it off sets the element back to null.
                if (editor.GetCanApply())
                {
                    if (frmCtrl.ExclusiveElement == null)
                    {
                        frmCtrl.ExclusiveElement = this;
                    }
                    else if (!object.ReferenceEquals(frmCtrl.ExclusiveElement, this))
                    {
                        throw new InvalidOperationException();
                    }
                }
                else
                {
                    if (object.ReferenceEquals(frmCtrl.ExclusiveElement, this))
                    {
                        frmCtrl.ExclusiveElement = null;
                    }
                    else if (frmCtrl.ExclusiveElement != null)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
    }
}
