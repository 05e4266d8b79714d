using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Printing;

using Model;
using RenreNex.UI.Projects;

namespace Factories
{
    /// <summary>
    /// Represents the printable tab item.
    /// </summary>
    public abstract class PrintableTabItem: ProjectTabBase
    {
	    /// <summary>
	    /// Stores the print ticket.
	    /// </summary>
	    private PrintTicket currentPrintTicket;
	    
	    /// <summary>
	    /// It is true if the current print ticket was initialized.
	    /// </summary>
	    private bool isCurrentPrintTicketInitialized;
	    
	    /// <summary>
	    /// Stores the default printer.
	    /// </summary>
	    private PrintQueue defaultPrintQueue;
	    
	    /// <summary>
	    /// It is true if the print queue was initialized.
	    /// </summary>
	    private bool isPrintQueueInitialized;
	    
	    /// <summary>
	    /// It is true if the form is active.
	    /// </summary>
	    private bool isActive;
	    
	    /// <summary>
	    /// Return the print ticket to printer.
	    /// </summary>
	    protected PrintTicket GetPrintTicket()
	    {
		    // The flag is set before the lookup, so a missing printer is looked up once and null
		    // is then returned on every later call.
		    if (!isCurrentPrintTicketInitialized)
		    {
			    isCurrentPrintTicketInitialized = true;
			    // The ticket comes from the queue chosen by GetPrintQueue, so both stay on the
			    // same printer.
			    PrintQueue pt = GetPrintQueue();
			    if (pt != null)
			    {
				    // Left null when no print queue was found; callers must handle a null ticket.
				    currentPrintTicket = pt.DefaultPrintTicket;
			    }
		    }
		    return currentPrintTicket;
	    }
	    
	    /// <summary>
	    /// Return the print queue.
	    /// </summary>
	    protected PrintQueue GetPrintQueue()
	    {
		    // Initialize the print processing
		    if (!isPrintQueueInitialized)
		    {
			    // Set before enumerating, so a failed or empty enumeration is not retried on later
			    // calls.
			    isPrintQueueInitialized = true;

			    // Extract the default printer
			    LocalPrintServer printServer = new LocalPrintServer();
			    // Takes the queue the system marks as default; the first listed queue is used only
			    // when no default is set.
			    defaultPrintQueue = printServer.DefaultPrintQueue;
			    System.Collections.IEnumerator printQueuesEnum = printServer.GetPrintQueues().GetEnumerator();
                // With no installed queues the enumerator yields nothing and defaultPrintQueue
                // stays null.
                if (defaultPrintQueue == null && printQueuesEnum.MoveNext())
                {
				    defaultPrintQueue = (PrintQueue)printQueuesEnum.Current;
                }
		    }
		    return defaultPrintQueue;
	    }

	    /// <summary>
	    /// Indicates whether the content was modified.
	    /// </summary>
	    public override bool IsModified
	    {
		    // The flags below are all constant false, so the host never prompts to save, close,
		    // undo or redo this tab.
		    get { return false; }
	    }
	    
	    /// <summary>
	    /// Indicates whether the content is read-only.
	    /// </summary>
	    public override bool IsReadOnly
	    {
		    get { return false; }
	    }
	    
	    /// <summary>
	    /// Indicates whether the item is visible in the tree.
	    /// </summary>
	    public override bool IsVisibleInTree
	    {
		    get { return false; }
	    }
	    
	    /// <summary>
	    /// Indicates whether the file can be closed.
	    /// </summary>
	    public override bool CanClose
	    {
		    get { return false; }
	    }
	    
	    /// <summary>
	    /// Indicates whether the file can be saved.
	    /// </summary>
	    public override bool CanSave
	    {
		    get { return false; }
	    }
	    
	    /// <summary>
	    /// Indicates that an undo operation can be performed.
	    /// </summary>
        public override bool CanUndo
        {
            get { return false; }
        }
        
        /// <summary>
        /// Indicates that a redo operation can be performed.
        /// </summary>
        public override bool CanRedo
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether the content is dirty.
        /// </summary>
        public override bool IsDirty
        {
            get { return false; }
        }
        
        /// <summary>
        /// Indicates whether the content is locked.
        /// </summary>
        public override bool IsLocked
        {
            get { return false; }
        }
        
        /// <summary>
        /// Indicates whether the content was saved.
        /// </summary>
        public override bool IsSaved
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether the content was loaded.
        /// </summary>
        public override bool IsLoaded
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether the item is pinned.
        /// </summary>
        public override bool IsPinned
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether the item is expanded.
        /// </summary>
        public override bool IsExpanded
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether the item can be focused.
        /// </summary>
        public override bool IsFocusable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public override string Title
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        public override string Status
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        public override object Content
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the data context.
        /// </summary>
        public override object DataContext
        {
            get { return null; }
        }
        
        /// <summary>
        /// Gets the zoom factor.
        /// </summary>
        public override double Zoom
        {
            // Zoom is unsupported here; callers must not read or apply zoom on a printable tab.
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Apply the zoom factor.
        /// </summary>
        /// <param name="zoom">The zoom factor.</param>
        public override void ApplyZoom(double zoom)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Refresh the item.
        /// </summary>
        public override void Refresh()
        {
        }

        /// <summary>
        /// Reload the item.
        /// </summary>
        public override void Reload()
        {
        }
        
        /// <summary>
        /// Open the item in the specified project form.
        /// </summary>
	    public override void Open(ProjectForm form)
	    {
		    // Project-level operations throw instead of doing nothing, so a call that reaches this
		    // tab fails loudly.
		    throw new NotSupportedException();
	    }
	    
	    /// <summary>
	    /// Close the item in the specified project form.
	    /// </summary>
	    public override void Close(ProjectForm form)
	    {
		    throw new NotSupportedException();
	    }
	    
	    /// <summary>
	    /// Save the item in the specified project form.
	    /// </summary>
        public override void Save(ProjectForm form)
        {
	        throw new NotSupportedException();
        }
	    
	    /// <summary>
	    /// Export the item in the specified project form.
	    /// </summary>
	    public override void Export(ProjectForm form)
	    {
		    throw new NotSupportedException();
	    }

        /// <summary>
        /// Validate the item.
        /// </summary>
        public override void Validate()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Compile the item.
        /// </summary>
        public override void Compile()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Run the item.
        /// </summary>
        public override void Run()
        {
            throw new NotSupportedException();
        }
	    
	    /// <summary>
	    /// Move the form to the given point.
	    /// </summary>
	    /// <param name="point">The point to move the form to</param>
	    public override void MoveTo(Point point)
	    {
		    throw new NotSupportedException();
	    }

        /// <summary>
        /// Select the item.
        /// </summary>
        public override void Select()
	    {
		    // Selection and focus through these overrides are unsupported; activation goes through
		    // SetActive instead.
		    throw new NotSupportedException();
	    }
	    
	    /// <summary>
	    /// Deselect the item.
	    /// </summary>
	    public override void Deselect()
	    {
		    throw new NotSupportedException();
	    }
	    
	    /// <summary>
	    /// Focus the item.
	    /// </summary>
	    public override void Focus2()
	    {
		    throw new NotSupportedException();
	    }
	    
	    /// <summary>
	    /// Blur the item.
	    /// </summary>
	    public override void Blur()
	    {
		    throw new NotSupportedException();
	    }

        /// <summary>
        /// Create the view.
        /// </summary>
        public override Subject CreateView()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the presenter.
        /// </summary>
        public override UIElement Presenter
        {
            get { throw new NotSupportedException(); }
        }
	    
	    /// <summary>
	    /// Indicates whether the form is active.
	    /// </summary>
	    public override bool IsActive
	    {
		    get { return isActive; }
	    }

	    /// <summary>
	    /// Set whether the form is active.
	    /// </summary>
	    /// <param name="value">True if the form should be active.</param>
	    public override void SetActive(bool value)
	    {
		    // Repeated calls with the same value do nothing, so events fire only on a real change.
		    if (isActive != value)
		    {
			    isActive = value;
			    // Raised on both activation and deactivation, before the tab is brought forward.
			    OnDeselected(EventArgs.Empty);
			    if (isActive)
			    {
				    // Assumes the tab is hosted; a null HostTab would throw here.
				    TabItem tabItem = HostTab();
				    if (tabItem.Parent is TabControl tabControl)
                    {
					    // The panel is activated and the tab selected only when the tab control
					    // carries a DiagramCommandSet in its Tag; focus is set either way.
					    if (tabControl.Tag is DiagramCommandSet panel)
					    {
						    panel.SetActive(true);
						    tabControl.SelectedItem = tabItem;
					    }
					    tabItem.Focus();
				    }
			    }
		    }
	    }
    }    
}
