using System;
using System.Collections.Generic;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace RenreNex.UI.Projects
{
    /// <summary>
    /// Represents a popup that can be represented in different ways depending on the platform.
    /// </summary>
    public class ProjectPopup
    {
        private static readonly String windowTitle;

        /// <summary>
        /// Looks up the window title once for all instances; with a missing resource the title is
        /// null.
        /// </summary>
        static ProjectPopup()
        {
            ResourceManager res = new ResourceManager(typeof(ProjectPopup));
            windowTitle = res.GetString("windowTitle");
        }

        /// <summary>
        /// Gets the popup control to display.
        /// </summary>
        public Avalonia.Controls.Control GetHost()
        {
            // The host is created on first use; with none created this throws, which InitPopup
            // normally prevents.
            InitPopup();
            if (window != null)
            {
                return window;
            }
            else if (popup != null)
            {
                return popup;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets the content of the popup.
        /// </summary>
        public Avalonia.Controls.Control GetContent()
        {
            return content;
        }

        /// <summary>
        /// Sets the content of the popup.
        /// </summary>
        public void SetContent(Avalonia.Controls.Control value)
        {
            // Passing null never creates a host; it only clears the content of an existing one.
            if (value != null)
            {
                InitPopup();
            }
            // The content is also kept here so that a host created later can be given it.
            if (content != value)
            {
                content = value;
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

        /// <summary>
        /// Gets a value indicating whether the popup is shown.
        /// </summary>
        public Boolean IsShown()
        {
            if (window != null)
            {
                return window.IsVisible;
            }
            else if (popup != null)
            {
                return popup.IsOpen;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Shows or closes the popup depending on the specified value.
        /// </summary>
        public void SetShown(Boolean value)
        {
            // Showing creates a host if needed; hiding never creates one.
            if (value)
            {
                InitPopup();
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
                        // A closed window cannot be shown again, so it is dropped and the next
                        // show builds a fresh one.
                        window.Close();
                        window = null;
                    }
                }
            }
            else if (popup != null)
            {
                popup.IsOpen = value;
            }
        }

        /// <summary>
        /// Ensures that the specified control was correctly positioned.
        /// </summary>
        public void ApplyPlacement()
        {
            // Only the browser popup is placed; a window centres itself through its startup
            // location.
            if (window == null)
            {
                if (popup != null)
                {
                    popup.Placement = PlacementMode.Center;
                }
            }
        }

        /// <summary>
        /// Registers a callback to be invoked when a popup is closed.
        /// </summary>
        public void AddClosed(EventHandler handler)
        {
            InitPopup();
            // Stored handlers are attached again to each window that InitWindow creates later.
            closedHandlers.Add(handler);
            if (window != null)
            {
                window.Closed += handler;
            }
            else if (popup != null)
            {
                // The popup is given a wrapper lambda, so a later removal cannot find it;
                // RemoveClosed throws for popups for this reason.
                popup.Closed += (object p, EventArgs q) => handler(p, q);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Removes the callback that is invoked when the popup is closed.
        /// </summary>
        public void RemoveClosed(EventHandler handler)
        {
            // Dropping the handler from the list keeps it off windows created later.
            closedHandlers.Remove(handler);
            if (window != null)
            {
                window.Closed -= handler;
            }
            else if (popup != null)
            {
                throw new NotSupportedException();
            }
        }

        private void InitPopup()
        {
            if (window != null)
            {
                return;
            }
            if (popup != null)
            {
                return;
            }
            // The browser has no separate windows, so an in-page popup is used there and a dialog
            // window everywhere else.
            if (OperatingSystem.IsBrowser())
            {
                popup = new Popup();
            }
            else
            {
                InitWindow();
            }
        }

        private void InitWindow()
        {
            // The local copy lets the close handler detach from this window after the field has
            // been cleared or replaced.
            Window createdWindow = new Window();
            window = createdWindow;
            window.Title = windowTitle;
            window.CanResize = false;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.SizeToContent = SizeToContent.WidthAndHeight;        
            window.Content = content;
            // On close the field is cleared and the stored handlers are detached, so the closed
            // window holds no reference to them.
            window.Closed += delegate (Object sender, EventArgs ev)
            {
                this.window = null;
                createdWindow.Content = null;
                foreach (EventHandler handler in this.closedHandlers)
                {
                    createdWindow.Closed -= handler;
                }                
            };
            // Handlers registered earlier carry over to the new window.
            foreach (EventHandler handler in closedHandlers)
            {
                window.Closed += handler;
            }            
        }

        private IList<EventHandler> closedHandlers = new List<EventHandler>();

        /// <summary>
        /// Gets or sets the content of the popup.
        /// </summary>
        private Avalonia.Controls.Control content;

        /// <summary>
        /// Represents the popup as the window.
        /// </summary>
        private Window window;

        /// <summary>
        /// Represents the popup as the popup window.
        /// </summary>
        private Popup popup;
    }
}
