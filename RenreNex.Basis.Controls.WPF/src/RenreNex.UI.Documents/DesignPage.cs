using System;
using System.Windows;

using RenreNex.UI;
using Factories;
using Model;
using App.Layout;

using WPF = System.Windows.Controls;

namespace RenreNex.UI.Documents
{
    /// <summary>
    /// Represents a document page with a diagram.
    /// </summary>
    public partial class DesignPage: PrintableTabItem
    {
        private static string exportNameText;
        private static string printNameText;
        private DiagramPage curPage;
        private DesignToolBar designToolbar;

        static DesignPage()
        {
            // Resource strings are loaded once per type, so every page shares the same export and
            // print names; a missing key leaves the field null.
            var resman = new System.Resources.ResourceManager(typeof(DesignPage));
            exportNameText = resman.GetString("exportNameText");
            printNameText = resman.GetString("printNameText");
        }

        /// <summary>
        /// Refreshes the page and updates the command grid.
        /// </summary>
        public override void Refresh()
        {
            // The base refresh runs first so the command grid updates against the refreshed page
            // state.
            base.Refresh();
            // update
            toolBar.MyBackgroundGrid().Update();
        }

        /// <summary>
        /// Reloads the page and updates the toolbar.
        /// </summary>
        public override void Reload()
        {
            // The base reload runs before the toolbar update, so the toolbar reflects the reloaded
            // page.
            base.Reload();
            // update
            designToolbar.Update();
        }

        /// Get the memento of this document.
        public override Subject CreateView()
        {
            // The memento captures curPage's active flag and undo step count at the moment of the
            // call.
            return new DiagramPageMemento(curPage);
        }

        private void onSettingClick(object sender, RoutedEventArgs e)
        {
            
        }

        public override bool IsModified
        {
            // This page always reports itself as modified.
            get { return true; }
        }

        /// <summary>
        /// Indicates whether the cut command can execute.
        /// </summary>
        public override bool IsDirty 
        {
            get {
                // Each of these state properties asks the grid's command for its CanExecute result
                // with a null parameter, so the answer follows the grid's current selection and
                // clipboard.
                return toolBar.MyBackgroundGrid().MyCutCommand().CanExecute(null);
            }
        }

        /// <summary>
        /// Indicates whether the copy command can execute.
        /// </summary>
        public override bool IsLocked
        {
            get { return toolBar.MyBackgroundGrid().MyCopyCommand().CanExecute(null); }
        }

        /// <summary>
        /// Indicates whether the paste command can execute.
        /// </summary>
        public override bool IsSaved 
        {
            get { return toolBar.MyBackgroundGrid().MyPasteCommand().CanExecute(null); }
        }

        /// <summary>
        /// Indicates whether the delete command can execute.
        /// </summary>
        public override bool IsLoaded
        {
            get { return toolBar.MyBackgroundGrid().MyDeleteCommand().CanExecute(null); }
        }

        /// <summary>
        /// Indicates whether the select-all command can execute.
        /// </summary>
        public override bool IsPinned
        {
            get { return toolBar.MyBackgroundGrid().MySelectAllCommand().CanExecute(null); }
        }

        /// <summary>
        /// Executes the cut command.
        /// </summary>
        public override void Validate() 
        {
            // These action methods forward to the grid's command with a null parameter; the grid
            // decides what is cut, copied, pasted, deleted or selected.
            toolBar.MyBackgroundGrid().MyCutCommand().Execute(null);
        }

        /// <summary>
        /// Copy the selected diagram.
        /// </summary>
        public override void Compile() 
        {
            toolBar.MyBackgroundGrid().MyCopyCommand().Execute(null);
        }

        /// <summary>
        /// Paste from the clipboard.
        /// </summary>
        public override void Run() 
        {
            toolBar.MyBackgroundGrid().MyPasteCommand().Execute(null);
        }
        
        /// <summary>
        /// Paste from the clipboard at the specified position.
        /// </summary>
        public override void MoveTo(Point p) 
        {
            // The point is not passed on; this runs the same paste as Run.
            toolBar.MyBackgroundGrid().MyPasteCommand().Execute(null);
        }

        /// <summary>
        /// Delete the selected diagram.
        /// </summary>
        public override void Select() 
        {
            toolBar.MyBackgroundGrid().MyDeleteCommand().Execute(null);
        }

        /// <summary>
        /// Executes the select-all command.
        /// </summary>
        public override void Deselect() 
        {
            toolBar.MyBackgroundGrid().MySelectAllCommand().Execute(null);
        }

        /// <summary>
        /// Get the text that shoud be used for exporting in the Qualeto format.
        /// </summary>
        public override string Title 
        {
            // Returns the same shared resource text for every page.
            get { return exportNameText; }
        }

        /// <summary>
        /// Get the text that shoud be used for printing.
        /// </summary>
        public override string Status 
        {
            get { return printNameText; }
        }

        /// <summary>
        /// Get the control to be added to the stack panel of the main window.
        /// </summary>    
        public WPF::Control DiagramView
        {
            get { return designControl; }
        }
        
        /// <summary>
        /// Get the zoom level.
        /// </summary>
        public override double Zoom
        {
            // The zoom transform is replaced rather than changed in place, so assigning it is what
            // lets the control pick up the new zoom.
            get { return designControl.zoomTransform.zoom; }
            set { designControl.zoomTransform = designControl.zoomTransform.withZoom(value); }
        }

        /// <summary>
        /// Apply zooming.
        /// </summary>
        public override void Focus2()
        {
            // Steps the zoom one level up; Blur steps it one level down by the same mechanism.
            designControl.zoomTransform = designControl.zoomTransform.plus();
        }

        /// <summary>
        /// Cancel zooming.
        /// </summary>
        public override void Blur()
        {
            designControl.zoomTransform = designControl.zoomTransform.minus();
        }

        /// <summary>
        /// Handle the event when the diagram origin was updated.
        /// </summary>
        private void diagramOriginUpdated(Object source, EventArgs args)
        {
            // One origin update raises three page events in this order, so handlers of later
            // events see the earlier ones already raised.
            OnSaved (args);
            OnModified (args);
            OnRenamed (args);
        }

        /// <summary>
        /// Each diagram event below is relayed as a single page event; the pairing is fixed here
        /// and handlers depend on it.
        /// </summary>
        private void diagram_BuildChanged(Object source, EventArgs args)
        {
            OnCompiled(args);
        }

        private void diagram_ElementsChanged(Object source, EventArgs args)
        {
            OnRunning (args);
        }

        private void diagram_CurrentPageChanged(Object source, EventArgs args)
        {
            OnStopped (args);
        }

        private void diagram_ConnectionsChanged(Object source, EventArgs args)
        {
            OnZoomChanged (args);
        }

        private void diagram_SizeChanged(Object source, EventArgs args)
        {
            OnResized (args);
        }

        /// <summary>
        /// Get the view control.
        /// </summary>		
        public override Object DataContext {
            get {
                // Returns the view root rather than a data object, so bindings resolve against the
                // view.
                return this.viewRoot;
            }
        }
        
    }
}
