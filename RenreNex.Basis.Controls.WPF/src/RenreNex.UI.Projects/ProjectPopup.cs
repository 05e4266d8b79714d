/*
 * Wraps popup content in a top-level window that is built on demand, so callers can set content,
 * show or hide it and listen for closing without holding the window themselves. createRealControl
 * builds the window when content is set, when the popup is shown, when Host is read or when a
 * close handler is added. Hiding closes and drops the window. The next show builds a fresh one
 * from the stored child and the stored close handlers, because a closed WPF window cannot be shown
 * again. closedList is the state that carries the handlers from one window to the next.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Resources;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using RenreNex.UI.Utils;

namespace RenreNex.UI.Projects
{
    /// <summary>
    /// It represents the project popup.
    /// </summary>
    public class ProjectPopup
    {
        /// <summary>
        /// The project popup window title.
        /// </summary>
        private static readonly String windowTitle;

        private UIElement child;
        private Window window;
        private Popup popup;

        /// <summary>
        /// The static initializer.
        /// </summary>
        static ProjectPopup()
        {
            // The title is looked up once, under the key windowTitle, in the resources of this
            // type and shared by all instances.
            ResourceManager res = new ResourceManager(typeof(ProjectPopup));
            windowTitle = res.GetString(nameof(windowTitle));
        }

        /// <summary>
        /// Get the real control.
        /// </summary>
        public UIElement Host
        {
            get
            {
                // Reading Host builds a window if neither a window nor a popup exists yet.
                createRealControl();

                if (window != null)
                {
                    return window;
                }

                if (popup != null)
                {
                    return popup;
                }

                throw new InvalidOperationException();
            }
        }
        
        /// <summary>
        /// Get or set a popup content.
        /// </summary>
        public UIElement Content
        {
           get
           {
               return child;
           }

           set
           {
               // Only non-null content forces the control to be built, so clearing content before
               // anything is shown just clears child.
               if (value != null)
               {
                   createRealControl();
               }

               if (child != value)
               {
                   // child is stored apart from the window so that a window built later by
                   // createWindow picks it up.
                   child = value;

                   if (window != null)
                   {
                       window.Content = value;
                   }

                   if (popup != null)
                   {
                       popup.Child = value;
                   }
               }
           }
        }

        /// <summary>
        /// Get or set whether the popup is open.
        /// </summary>
        public Boolean IsShown
        {
            get 
            {
                if (window != null)
                {
                    return window.IsVisible;
                }

                if (popup != null)
                {
                    return popup.IsOpen;
                }

                // With no control built, the popup counts as hidden.
                return false;
            }

            set
            {
                if (value)
                {
                    createRealControl();
                }

                if (window != null)
                {
                    if (window.IsVisible != value)
                    {
                        if (value)
                        {
                            window.Show();
                        }
                        else
                        {
                            // A closed WPF window cannot be shown again, so the reference is
                            // dropped and the next IsShown = true builds a new window through
                            // createRealControl.
                            window.Close();
                            window = null;
                        }
                    }

                    return;
                }

                if (popup != null)
                {
                    popup.IsOpen = value;
                    return;
                }
            }
        }

        /// <summary>
        /// Center the popup in the parent window.
        /// </summary>
        public void ConfigurePlacement()
        {
            if (window == null)
            {
                if (popup != null)
                {
                    popup.Placement = PlacementMode.Center;
                }
            }
        }

        /// <summary>
        /// Handlers kept here are attached to each new window, so a subscriber stays hooked across
        /// a hide and a later show.
        /// </summary>
        private IList<EventHandler> closedList = new List<EventHandler>();

        /// <summary>
        /// Add the close event handler.
        /// </summary>
        public void SubscribeClosed(EventHandler value)
        {
            createRealControl();
            // The handler is added to the list only after createRealControl, so a window built by
            // that call does not already carry it, and the line below attaches it once.
            closedList.Add(value);

            if (window != null)
            {
                window.Closed += value;
                return;
            }

            if (popup != null)
            {
                popup.Closed += delegate(Object sender, EventArgs e)
                {
                    value(sender, e);
                };
                return;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Remove the close event handler.
        /// </summary>
        public void UnsubscribeClosed(EventHandler value)
        {
            closedList.Remove(value);

            if (window != null)
            {
                window.Closed -= value;
                return;
            }

            if (popup != null)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Create a real control.
        /// </summary>
        private void createRealControl()
        {
            if (window != null)
            {
                return;
            }

            if (popup != null)
            {
                return;
            }

            createWindow();
        }

        /// <summary>
        /// Create a window.
        /// </summary>
        private void createWindow()
        {
            var newWindow = new Window();

            window = newWindow;
            window.Title = windowTitle;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Content = child;

            window.Closed += delegate(Object sender, EventArgs e)
            {
                window = null;
                // Detaching the child from the closed window lets the same element become the
                // content of the next window, since a WPF element can have only one parent.
                newWindow.Content = null;

                foreach (var item in closedList)
                {
                    // newWindow is used here rather than window, because the field was already set
                    // to null above.
                    newWindow.Closed -= item;    
                }
            };

            foreach (var item in closedList)
            {
                window.Closed += item;
            }
        }
    }
}
