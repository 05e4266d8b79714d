//
// A simple panel with standard buttons such as Open, Save, etc.
//

using System;

using Avalonia.Controls;
using Avalonia.Layout;

using App;
using App.Selection;
using Modifications;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// A simple panel with standard buttons such as Open, Save, etc.
	/// </summary>
	public class ProjectToolBar: StackPanel
	{
		private ProjectForm form;
		/// <summary>
		/// Subscribers are added and removed through AddDetaching and RemoveDetaching. The event is
		/// raised at the end of OnDetaching, while form still holds the old form.
		/// </summary>
		private event EventHandler detaching;
		/// <summary>
		/// Raised at the end of OnAttached, after form, the cached parts and the button states have
		/// been updated for the new form.
		/// </summary>
		private event EventHandler attached;
		/// <summary>
		/// Cached from the form in OnAttached and cleared in OnDetaching. Detaching unsubscribes
		/// through these cached references rather than through the form's properties, so each
		/// handler is removed from the same object it was added to. This one is read from the
		/// form's Simulation property and supplies the undo, redo and save-all state.
		/// </summary>
		private ProjectEditor editor;
		private ControlAdapter controlAdapter;
		/// <summary>
		/// Set on attach from the form's FileManager and used by New, Open and Save All.
		/// OnDetaching leaves it as it is, and the next OnAttached overwrites it.
		/// </summary>
		private ProjectFile fileManager;
		/// <summary>
		/// Handled like fileManager: set on attach, not cleared on detach, and used only by the
		/// Feedback button.
		/// </summary>
		private ProjectHelp help;
		/// <summary>
		/// The form's SimulationPanel. Its IsResetAllowed flag decides which of Start and Stop
		/// takes clicks.
		/// </summary>
		private ProjectSimulation simulation;
		/// <summary>
		/// The form's ContentHost. While its ActiveControl is non-null, the whole toolbar is
		/// disabled.
		/// </summary>
		private ControlCollection controls;

		/// <summary>
		/// One button per action. Each gets its click handler, tooltip, white background and
		/// padding in the constructor.
		/// </summary>
		private Button buttonNew;
		private Button buttonOpen;
		private Button buttonSaveAll;
		private Button buttonCut;
		private Button buttonCopy;
		private Button buttonPaste;
		private Button buttonDelete;
		private Button buttonUndo;
		private Button buttonRedo;
		private Button buttonZoomIn;
		private Button buttonZoomOut;
		private Button buttonPrint;
		private Button buttonFeedback;
		private Button buttonStart;
		private Button buttonStop;

		/// <summary>
		/// Tooltip texts, loaded once per type by the static constructor and shared by every
		/// instance.
		/// </summary>
		private static string newText;
		private static string openText;
		private static string saveAllText;
		private static string cutText;
		private static string copyText;
		private static string pasteText;
		private static string deleteText;
		private static string undoText;
		private static string redoText;
		private static string zoomInText;
		private static string zoomOutText;
		private static string printText;
		private static string feedbackText;
		private static string startText;
		private static string stopText;

		/// <summary>
		/// Each button has two Image controls, a normal one and a disabled one, and setButtonImage
		/// switches the button's content between them. Separate instances are kept per button
		/// because a control can sit in only one place in the visual tree.
		/// </summary>
		private Image imageNew;
		private Image imageOpen;
		private Image imageSaveAll;
		private Image imageCut;
		private Image imageCopy;
		private Image imagePaste;
		private Image imageDelete;
		private Image imageUndo;
		private Image imageRedo;
		private Image imageZoomIn;
		private Image imageZoomOut;
		private Image imagePrint;
		private Image imageFeedback;
		private Image imageStart;
		private Image imageStop;
		private Image imageNewDisabled;
		private Image imageOpenDisabled;
		private Image imageSaveAllDisabled;
		private Image imageCutDisabled;
		private Image imageCopyDisabled;
		private Image imagePasteDisabled;
		private Image imageDeleteDisabled;
		private Image imageUndoDisabled;
		private Image imageRedoDisabled;
		private Image imageZoomInDisabled;
		private Image imageZoomOutDisabled;
		private Image imagePrintDisabled;
		private Image imageFeedbackDisabled;
		private Image imageStartDisabled;
		private Image imageStopDisabled;

		/// <summary>
		/// Gets a project form.
		/// </summary>
		public ProjectForm GetForm ()
		{
			return form;
		}

		/// <summary>
		/// Sets a project form.
		/// </summary>
		public void SetForm (ProjectForm p)
		{
			// The comparison is by reference, so setting the form that is already attached returns
			// without raising either event or touching any subscription. Detach runs before the
			// assignment so that it still sees the old form and its commands, and attach runs
			// after it so that it reads the new one. Passing null detaches and leaves every button
			// unusable.
			if (form != p)
			{
				OnDetaching (EventArgs.Empty);
				// Between the two calls, every cached part except fileManager and help is null, so
				// nothing here may raise a toolbar update.
				form = p;
				OnAttached (EventArgs.Empty);
			}
		}

		/// <summary>
		/// Triggers an event when the current project form is being detached.
		/// </summary>
		public void AddDetaching (EventHandler p)
		{
			// This is a plain delegate combine: adding the same handler twice makes it run twice
			// per raise, and each removal takes off one occurrence.
			detaching += p;
		}

		/// <summary>
		/// Untriggers an event when the current project form is being detached.
		/// </summary>
		public void RemoveDetaching (EventHandler p)
		{
			detaching -= p;
		}

		/// <summary>
		/// Triggers an event when the current project form has been attached.
		/// </summary>
		public void AddAttached (EventHandler p)
		{
			attached += p;
		}

		/// <summary>
		/// Untriggers an event when the current project form has been attached.
		/// </summary>
		public void RemoveAttached (EventHandler p)
		{
			attached -= p;
		}

		/// <summary>
		/// Unregisters the existing event handlers and then raises an event "Detaching".
		/// </summary>
		virtual protected void OnDetaching (EventArgs p)
		{
			// form is null on the first attach and after a null form has been set. The commands
			// are read from the old form here because SetForm calls this method before replacing
			// form.
			if (form != null)
			{
				form.FirstCommand.CanExecuteChanged -= HandleFirstCommandCanExecuteChanged;
				form.SecondCommand.CanExecuteChanged -= HandleSecondCommandCanExecuteChanged;
			}

			// Every adapter subscription made in OnAttached is undone here. The field is then
			// cleared, so a second detach without an attach in between skips this block.
			if (controlAdapter != null)
			{
				controlAdapter.RemoveSelectionChanged (HandleSelectionChanged);
				controlAdapter.RemoveZoomInChanged (HandleZoomInChanged);
				controlAdapter.RemoveZoomOutChanged (HandleZoomOutChanged);
				controlAdapter.RemoveContentChanged (HandleContentChanged);
				controlAdapter.RemovePrintChanged (HandlePrintChanged);
				controlAdapter.RemoveCutChanged (HandleCutChanged);
				controlAdapter.RemoveCopyChanged (HandleCopyChanged);
				controlAdapter.RemovePasteChanged (HandlePasteChanged);
				controlAdapter.RemoveDeleteChanged (HandleDeleteChanged);
				controlAdapter.RemoveUndoChanged (HandleAdapterUndoChanged);
				controlAdapter.RemoveRedoChanged (HandleAdapterRedoChanged);
				controlAdapter = null;
			}

			// The editor's undo, redo and save events are removed before the cache is dropped.
			// Otherwise the old editor would keep calling into this toolbar.
			if (editor != null)
			{
				editor.RemoveUndoChanged (HandleUndoChanged);
				editor.RemoveRedoChanged (HandleRedoChanged);
				editor.RemoveSaveChanged (HandleSaveAllChanged);
				editor = null;
			}

			if (simulation != null)
			{
				simulation.UnsubscribeResetAllowedChanged (HandleResetAllowedChanged);
				simulation = null;
			}

			// Refreshed is a plain .NET event, so it is removed with -= rather than through a
			// Remove method.
			if (controls != null)
			{
				controls.Refreshed -= HandleControlsRefreshed;
				controls = null;
			}

			// Listeners run only after every subscription to the old form's parts is gone.
			if (detaching != null)
			{
				detaching (this, p);
			}
		}

		/// <summary>
		/// Registers the event handlers when the current project form has been changed
		/// and then raises an event "Attached".
		/// </summary>
		virtual protected void OnAttached (EventArgs p)
		{
			// All six parts are read from the new form, or set to null when it is null, before any
			// subscription is made. The editor comes from the form's Simulation property, while
			// simulation comes from SimulationPanel.
			editor = (form == null) ? null : form.Simulation;
			fileManager = (form == null) ? null : form.FileManager;
			controlAdapter = (form == null) ? null : form.MainDiagram;
			help = (form == null) ? null : form.HelpPanel;
			simulation = (form == null) ? null : form.SimulationPanel;
			controls = (form == null) ? null : form.ContentHost;

			// The two commands are one of the three inputs to the undo and redo rules. Their
			// CanExecuteChanged events lead back to HandleUndoChanged and HandleRedoChanged.
			if (form != null)
			{
				form.FirstCommand.CanExecuteChanged += HandleFirstCommandCanExecuteChanged;
				form.SecondCommand.CanExecuteChanged += HandleSecondCommandCanExecuteChanged;
			}

			if (editor != null)
			{
				editor.AddUndoChanged (HandleUndoChanged);
				editor.AddRedoChanged (HandleRedoChanged);
				editor.AddSaveChanged (HandleSaveAllChanged);
			}

			// Besides the clipboard, zoom and print states, the adapter reports undo and redo
			// blocking. HandleAdapterUndoChanged and HandleAdapterRedoChanged route those reports
			// to the same recomputation as the editor's events.
			if (controlAdapter != null)
			{
				controlAdapter.AddSelectionChanged (HandleSelectionChanged);
				controlAdapter.AddZoomInChanged (HandleZoomInChanged);
				controlAdapter.AddZoomOutChanged (HandleZoomOutChanged);
				controlAdapter.AddContentChanged (HandleContentChanged);
				controlAdapter.AddPrintChanged (HandlePrintChanged);
				controlAdapter.AddCutChanged (HandleCutChanged);
				controlAdapter.AddCopyChanged (HandleCopyChanged);
				controlAdapter.AddPasteChanged (HandlePasteChanged);
				controlAdapter.AddDeleteChanged (HandleDeleteChanged);
				controlAdapter.AddUndoChanged (HandleAdapterUndoChanged);
				controlAdapter.AddRedoChanged (HandleAdapterRedoChanged);
			}

			if (simulation != null)
			{
				simulation.SubscribeResetAllowedChanged (HandleResetAllowedChanged);
			}

			if (controls != null)
			{
				controls.Refreshed += HandleControlsRefreshed;
			}

			// The whole panel is enabled only when there is no content host or the host has no
			// active control. For example, with no form, controls is null and IsEnabled becomes
			// true, although adjust then makes every button unusable on its own.
			IsEnabled = (controls == null) || (controls.ActiveControl == null);
			// adjust must run after the caches are set, because it reads editor, controlAdapter
			// and simulation directly.
			adjust ();
			if (attached != null)
			{
				attached (this, p);
			}
		}

		/// <summary>
		/// Runs once, before the first instance is built, so the tooltip texts are ready when the
		/// constructor passes them to ToolTip.SetTip.
		/// </summary>
		static ProjectToolBar ()
		{
			// A ResourceManager built from the type looks up resources named after the type's full
			// name in its assembly. GetString returns null for a key that is not there, which
			// leaves that button with no tooltip text.
			System.Resources.ResourceManager resources = new global::System.Resources.ResourceManager (typeof (ProjectToolBar));
			newText = resources.GetString ("newText");
			openText = resources.GetString ("openText");
			saveAllText = resources.GetString ("saveAllText");
			cutText = resources.GetString ("cutText");
			copyText = resources.GetString ("copyText");
			pasteText = resources.GetString ("pasteText");
			deleteText = resources.GetString ("deleteText");
			undoText = resources.GetString ("undoText");
			redoText = resources.GetString ("redoText");
			zoomInText = resources.GetString ("zoomInText");
			zoomOutText = resources.GetString ("zoomOutText");
			printText = resources.GetString ("printText");
			feedbackText = resources.GetString ("feedbackText");
			startText = resources.GetString ("startText");
			stopText = resources.GetString ("stopText");
		}

		public ProjectToolBar ()
		{
			// Thirty bitmaps are loaded from the assembly's embedded assets: one normal and one
			// disabled icon for each of the fifteen buttons. The two folders hold files with the
			// same names.
			imageNew = new Image();
			imageNew.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/New.png")));
			imageOpen = new Image();
			imageOpen.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Open.png")));
			imageSaveAll = new Image();
			imageSaveAll.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/SaveAll.png")));
			imageCut = new Image();
			imageCut.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Cut.png")));
			imageCopy = new Image();
			imageCopy.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Copy.png")));
			imagePaste = new Image();
			imagePaste.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Paste.png")));
			imageDelete = new Image();
			imageDelete.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Delete.png")));
			imageUndo = new Image();
			imageUndo.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Undo.png")));
			imageRedo = new Image();
			imageRedo.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Redo.png")));
			imageZoomIn = new Image();
			imageZoomIn.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/ZoomIn.png")));
			imageZoomOut = new Image();
			imageZoomOut.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/ZoomOut.png")));
			imagePrint = new Image();
			imagePrint.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Print.png")));
			imageFeedback = new Image();
			imageFeedback.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Feedback.png")));
			imageStart = new Image();
			imageStart.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Start.png")));
			imageStop = new Image();
			imageStop.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24/Stop.png")));
			imageNewDisabled = new Image();
			imageNewDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/New.png")));
			imageOpenDisabled = new Image();
			imageOpenDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Open.png")));
			imageSaveAllDisabled = new Image();
			imageSaveAllDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/SaveAll.png")));
			imageCutDisabled = new Image();
			imageCutDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Cut.png")));
			imageCopyDisabled = new Image();
			imageCopyDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Copy.png")));
			imagePasteDisabled = new Image();
			imagePasteDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Paste.png")));
			imageDeleteDisabled = new Image();
			imageDeleteDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Delete.png")));
			imageUndoDisabled = new Image();
			imageUndoDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Undo.png")));
			imageRedoDisabled = new Image();
			imageRedoDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Redo.png")));
			imageZoomInDisabled = new Image();
			imageZoomInDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/ZoomIn.png")));
			imageZoomOutDisabled = new Image();
			imageZoomOutDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/ZoomOut.png")));
			imagePrintDisabled = new Image();
			imagePrintDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Print.png")));
			imageFeedbackDisabled = new Image();
			imageFeedbackDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Feedback.png")));
			imageStartDisabled = new Image();
			imageStartDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Start.png")));
			imageStopDisabled = new Image();
			imageStopDisabled.Source = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri("avares://RenreNex.Basis.Controls/Images/ProjectToolBar24x24Disabled/Stop.png")));
			// Each button starts with its normal icon as content. Until the first form change runs
			// adjust, the buttons keep their normal icons.
			buttonNew = new Button();
			buttonNew.Content = imageNew;
			// New is wired to HandleNewCommand, which closes the current project through the file
			// manager.
			buttonNew.Click += HandleNewCommand;
			buttonOpen = new Button();
			buttonOpen.Content = imageOpen;
			buttonOpen.Click += HandleOpenCommand;
			buttonSaveAll = new Button();
			buttonSaveAll.Content = imageSaveAll;
			buttonSaveAll.Click += HandleSaveAllCommand;
			buttonPrint = new Button();
			buttonPrint.Content = imagePrint;
			buttonPrint.Click += HandlePrintCommand;
			buttonCut = new Button();
			buttonCut.Content = imageCut;
			buttonCut.Click += HandleCutCommand;
			buttonCopy = new Button();
			buttonCopy.Content = imageCopy;
			buttonCopy.Click += HandleCopyCommand;
			buttonPaste = new Button();
			buttonPaste.Content = imagePaste;
			buttonPaste.Click += HandlePasteCommand;
			buttonDelete = new Button();
			buttonDelete.Content = imageDelete;
			buttonDelete.Click += HandleDeleteCommand;
			buttonUndo = new Button();
			buttonUndo.Content = imageUndo;
			buttonUndo.Click += HandleUndoCommand;
			buttonRedo = new Button();
			buttonRedo.Content = imageRedo;
			buttonRedo.Click += HandleRedoCommand;
			buttonZoomIn = new Button();
			buttonZoomIn.Content = imageZoomIn;
			buttonZoomIn.Click += HandleZoomInCommand;
			buttonZoomOut = new Button();
			buttonZoomOut.Content = imageZoomOut;
			buttonZoomOut.Click += HandleZoomOutCommand;
			buttonFeedback = new Button();
			buttonFeedback.Content = imageFeedback;
			// The Feedback button is wired to HandleOnlineHelp, which opens feedback through the
			// help panel.
			buttonFeedback.Click += HandleOnlineHelp;
			buttonStart = new Button();
			buttonStart.Content = imageStart;
			buttonStart.Click += HandleStartCommand;
			buttonStop = new Button();
			buttonStop.Content = imageStop;
			buttonStop.Click += HandleStopCommand;
			// Horizontal orientation makes the StackPanel lay its children out in a single row.
			Orientation = Avalonia.Layout.Orientation.Horizontal;
			// The texts come from the static fields filled by the static constructor.
			ToolTip.SetTip (buttonNew, newText);
			ToolTip.SetTip (buttonOpen, openText);
			ToolTip.SetTip (buttonSaveAll, saveAllText);
			ToolTip.SetTip (buttonCut, cutText);
			ToolTip.SetTip (buttonCopy, copyText);
			ToolTip.SetTip (buttonPaste, pasteText);
			ToolTip.SetTip (buttonDelete, deleteText);
			ToolTip.SetTip (buttonUndo, undoText);
			ToolTip.SetTip (buttonRedo, redoText);
			ToolTip.SetTip (buttonZoomIn, zoomInText);
			ToolTip.SetTip (buttonZoomOut, zoomOutText);
			ToolTip.SetTip (buttonPrint, printText);
			ToolTip.SetTip (buttonFeedback, feedbackText);
			ToolTip.SetTip (buttonStart, startText);
			ToolTip.SetTip (buttonStop, stopText);
			buttonNew.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonOpen.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonSaveAll.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonPrint.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonCut.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonCopy.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonPaste.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonDelete.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonUndo.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonRedo.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonZoomIn.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonZoomOut.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonFeedback.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonStart.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			buttonStop.Background = new global::Avalonia.Media.SolidColorBrush (global::Avalonia.Media.Colors.White);
			// A Thickness built from one value applies it to all four sides, so each button's icon
			// is inset by 3 on the left, top, right and bottom.
			int padding = 3;
			buttonNew.Padding = new global::Avalonia.Thickness (padding);
			buttonOpen.Padding = new global::Avalonia.Thickness (padding);
			buttonSaveAll.Padding = new global::Avalonia.Thickness (padding);
			buttonPrint.Padding = new global::Avalonia.Thickness (padding);
			buttonCut.Padding = new global::Avalonia.Thickness (padding);
			buttonCopy.Padding = new global::Avalonia.Thickness (padding);
			buttonPaste.Padding = new global::Avalonia.Thickness (padding);
			buttonDelete.Padding = new global::Avalonia.Thickness (padding);
			buttonUndo.Padding = new global::Avalonia.Thickness (padding);
			buttonRedo.Padding = new global::Avalonia.Thickness (padding);
			buttonZoomIn.Padding = new global::Avalonia.Thickness (padding);
			buttonZoomOut.Padding = new global::Avalonia.Thickness (padding);
			buttonFeedback.Padding = new global::Avalonia.Thickness (padding);
			buttonStart.Padding = new global::Avalonia.Thickness (padding);
			buttonStop.Padding = new global::Avalonia.Thickness (padding);
			// Labels holding a single space serve only as gaps between button groups. They are
			// disabled because they are spacers only.
			Label separator1 = new global::Avalonia.Controls.Label ();
			Label separator2 = new global::Avalonia.Controls.Label ();
			Label separator3 = new global::Avalonia.Controls.Label ();
			Label separator4 = new global::Avalonia.Controls.Label ();
			Label separator5 = new global::Avalonia.Controls.Label ();
			separator1.Content = " ";
			separator2.Content = " ";
			separator3.Content = " ";
			separator4.Content = " ";
			separator5.Content = " ";
			separator1.IsEnabled = false;
			separator2.IsEnabled = false;
			separator3.IsEnabled = false;
			separator4.IsEnabled = false;
			separator5.IsEnabled = false;
			// The order here is the on-screen order from left to right: file buttons, clipboard
			// buttons, undo and redo, start and stop, then zoom out before zoom in, with a
			// separator between groups.
			Control[] items = new global::Avalonia.Controls.Control[] {
				buttonNew,
				buttonOpen,
				buttonSaveAll,
				separator1,
				buttonCut,
				buttonCopy,
				buttonPaste,
				buttonDelete,
				separator2,
				buttonUndo,
				buttonRedo,
				separator3,
				buttonStart,
				buttonStop,
				separator4,
				buttonZoomOut,
				buttonZoomIn};

			foreach (var item in items) {
				Children.Add (item);
			}

			// IsBrowser is true when running on WebAssembly in a browser. In that case the
			// feedback button and its separator are not added, and the row ends at Zoom In.
			if (!OperatingSystem.IsBrowser()) {
				Children.Add (separator5);
				Children.Add (buttonFeedback);
			}
		}

		/// <summary>
		/// Adjusts this component.
		/// </summary>
		private void adjust ()
		{
			// Usability is expressed through IsHitTestVisible, not IsEnabled: an unusable button
			// stays in the row but ignores the pointer, and its icon is swapped further below.
			// This branch requires editor, controlAdapter and simulation to be non-null whenever
			// form is.
			if (form != null)
			{
				setVisible (buttonNew, true);
				setVisible (buttonOpen, true);
				setVisible (buttonSaveAll, editor.CanSaveAll);
				setVisible (buttonPrint, controlAdapter.CanPrint);
				setVisible (buttonCut, controlAdapter.CanCut);
				setVisible (buttonCopy, controlAdapter.CanCopy);
				setVisible (buttonPaste, controlAdapter.CanPaste);
				setVisible (buttonDelete, controlAdapter.CanDelete);
				// Undo needs three things at once: the editor has something to undo, the adapter
				// is not blocking undo, and the form's first command can execute with a null
				// parameter. For example, CanUndo true with IsUndoBlocked true gives false, so the
				// button ignores clicks and shows its disabled icon.
				setVisible (buttonUndo, editor.CanUndo && !controlAdapter.IsUndoBlocked && form.FirstCommand.CanExecute (null));
				// Redo follows the same three-part rule, using CanRedo, IsRedoBlocked and the
				// second command.
				setVisible (buttonRedo, editor.CanRedo && !controlAdapter.IsRedoBlocked && form.SecondCommand.CanExecute (null));
				setVisible (buttonZoomOut, controlAdapter.CanZoomOut);
				setVisible (buttonZoomIn, controlAdapter.CanZoomIn);
				setVisible (buttonFeedback, true);
				// Start and Stop are opposite here: with IsResetAllowed true only Stop is usable,
				// and with it false only Start is.
				setVisible (buttonStart, !simulation.IsResetAllowed);
				setVisible (buttonStop, simulation.IsResetAllowed);
			}
			else
			{
				// With no form, every button is made unusable, including New, Open and Feedback.
				setVisible (buttonNew, false);
				setVisible (buttonOpen, false);
				setVisible (buttonSaveAll, false);
				setVisible (buttonPrint, false);
				setVisible (buttonCut, false);
				setVisible (buttonCopy, false);
				setVisible (buttonPaste, false);
				setVisible (buttonDelete, false);
				setVisible (buttonUndo, false);
				setVisible (buttonRedo, false);
				setVisible (buttonZoomOut, false);
				setVisible (buttonZoomIn, false);
				setVisible (buttonFeedback, false);
				setVisible (buttonStart, false);
				setVisible (buttonStop, false);
			}

			// Icons are derived from the hit-test state set just above, so each button's picture
			// matches whether it takes clicks.
			setButtonImage (buttonNew, getVisible (buttonNew) ? imageNew : imageNewDisabled);
			setButtonImage (buttonOpen, getVisible (buttonOpen) ? imageOpen : imageOpenDisabled);
			setButtonImage (buttonSaveAll, getVisible (buttonSaveAll) ? imageSaveAll : imageSaveAllDisabled);
			setButtonImage (buttonPrint, getVisible (buttonPrint) ? imagePrint : imagePrintDisabled);
			setButtonImage (buttonCut, getVisible (buttonCut) ? imageCut : imageCutDisabled);
			setButtonImage (buttonCopy, getVisible (buttonCopy) ? imageCopy : imageCopyDisabled);
			setButtonImage (buttonPaste, getVisible (buttonPaste) ? imagePaste : imagePasteDisabled);
			setButtonImage (buttonDelete, getVisible (buttonDelete) ? imageDelete : imageDeleteDisabled);
			setButtonImage (buttonUndo, getVisible (buttonUndo) ? imageUndo : imageUndoDisabled);
			setButtonImage (buttonRedo, getVisible (buttonRedo) ? imageRedo : imageRedoDisabled);
			setButtonImage (buttonZoomOut, getVisible (buttonZoomOut) ? imageZoomOut : imageZoomOutDisabled);
			setButtonImage (buttonZoomIn, getVisible (buttonZoomIn) ? imageZoomIn : imageZoomInDisabled);
			setButtonImage (buttonFeedback, getVisible (buttonFeedback) ? imageFeedback : imageFeedbackDisabled);
			setButtonImage (buttonStart, getVisible (buttonStart) ? imageStart : imageStartDisabled);
			setButtonImage (buttonStop, getVisible (buttonStop) ? imageStop : imageStopDisabled);
		}

		/// <summary>
		/// When hanlding the New menu command.
		/// </summary>
		private void HandleNewCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// New closes the current project through the file manager. adjust turns this button's
			// hit testing off while no form is attached.
			fileManager.CloseProject ();
		}

		/// <summary>
		/// When hanlding the Open menu command.
		/// </summary>
		private void HandleOpenCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// Opening is handed entirely to the file manager cached on attach.
			fileManager.Open ();
		}

		/// <summary>
		/// When hanlding the Save All menu command.
		/// </summary>
		private void HandleSaveAllCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// Save All calls the file manager's Save.
			fileManager.Save ();
		}

		/// <summary>
		/// When hanlding the Print menu command.
		/// </summary>
		private void HandlePrintCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
		}

		/// <summary>
		/// When hanlding the Undo menu command.
		/// </summary>
		private void HandleUndoCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// Undo is performed by the editor, the same object whose CanUndo drives this button's
			// state.
			editor.Undo ();
		}

		/// <summary>
		/// When hanlding the Redo menu command.
		/// </summary>
		private void HandleRedoCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// Redo is performed by the editor, whose CanRedo drives this button's state.
			editor.Redo ();
		}

		/// <summary>
		/// When hanlding the Cut menu command.
		/// </summary>
		private void HandleCutCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// The clipboard and delete actions go to the control adapter. Its CanCut, CanCopy,
			// CanPaste and CanDelete flags decide whether these buttons take clicks.
			controlAdapter.Cut ();
		}

		/// <summary>
		/// When hanlding the Copy menu command.
		/// </summary>
		private void HandleCopyCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			controlAdapter.Copy ();
		}

		/// <summary>
		/// When hanlding the Paste menu command.
		/// </summary>
		private void HandlePasteCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			controlAdapter.Paste ();
		}

		/// <summary>
		/// When hanlding the Delete menu command.
		/// </summary>
		private void HandleDeleteCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			controlAdapter.Delete ();
		}

		/// <summary>
		/// When hanlding the Zoom In menu command.
		/// </summary>
		private void HandleZoomInCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// Zooming is done by the adapter. Its ZoomInChanged and ZoomOutChanged events then
			// reach HandleZoomInChanged and HandleZoomOutChanged, which refresh both zoom buttons.
			controlAdapter.ZoomIn ();
		}

		/// <summary>
		/// When hanlding the Zoom Out menu command.
		/// </summary>
		private void HandleZoomOutCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			controlAdapter.ZoomOut ();
		}

		/// <summary>
		/// When hanlding the Feedback menu command.
		/// </summary>
		private void HandleOnlineHelp (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// Feedback opens through the help panel cached on attach.
			help.OpenFeedback ();
		}

		/// <summary>
		/// When hanlding the Start menu command.
		/// </summary>
		private void HandleStartCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// Asks the simulation panel to try to start. If this changes IsResetAllowed,
			// HandleResetAllowedChanged swaps which of Start and Stop is usable.
			simulation.TryStartSimulation ();
		}

		/// <summary>
		/// When hanlding the Stop menu command.
		/// </summary>
		private void HandleStopCommand (object p, global::Avalonia.Interactivity.RoutedEventArgs q)
		{
			// Stop resets the model through the simulation panel.
			simulation.ResetModel ();
		}

		/// <summary>
		/// Handles the Selection Changed.
		/// </summary>
		private void HandleSelectionChanged (object p, System.EventArgs q)
		{
		}

		/// <summary>
		/// Handles the Content Changed.
		/// </summary>
		private void HandleContentChanged (object p, System.EventArgs q)
		{
		}

		/// <summary>
		/// Handles the Zoom In Changed.
		/// </summary>
		private void HandleZoomInChanged (object p, System.EventArgs q)
		{
			// Each change handler re-reads one flag and updates only its own button, setting hit
			// testing and the icon together instead of rerunning adjust.
			bool x = controlAdapter.CanZoomIn;
			setVisible (buttonZoomIn, x);
			setButtonImage (buttonZoomIn, x ? imageZoomIn : imageZoomInDisabled);
		}

		/// <summary>
		/// Handles the Zoom Out Changed.
		/// </summary>
		private void HandleZoomOutChanged (object p, System.EventArgs q)
		{
			bool x = controlAdapter.CanZoomOut;
			setVisible (buttonZoomOut, x);
			setButtonImage (buttonZoomOut, x ? imageZoomOut : imageZoomOutDisabled);
		}

		/// <summary>
		/// Handles the Print Changed.
		/// </summary>
		private void HandlePrintChanged (object p, System.EventArgs q)
		{
			bool x = controlAdapter.CanPrint;
			setVisible (buttonPrint, x);
			setButtonImage (buttonPrint, x ? imagePrint : imagePrintDisabled);
		}

		/// <summary>
		/// Handles the Undo Changed.
		/// </summary>
		private void HandleUndoChanged (object p, System.EventArgs q)
		{
			// Uses the same three-part rule as adjust. Three events lead here: the editor's undo
			// event directly, and the adapter's undo event and the first command's
			// CanExecuteChanged through forwarding handlers. A change in any one of the three
			// inputs can flip the result.
			bool x = editor.CanUndo && !controlAdapter.IsUndoBlocked && form.FirstCommand.CanExecute (null);
			setVisible (buttonUndo, x);
			setButtonImage (buttonUndo, x ? imageUndo : imageUndoDisabled);
		}

		/// <summary>
		/// Handles the Redo Changed.
		/// </summary>
		private void HandleRedoChanged (object p, System.EventArgs q)
		{
			// Redo mirrors the undo rule. It is reached from the editor's redo event, the
			// adapter's redo event and the second command's CanExecuteChanged.
			bool x = editor.CanRedo && !controlAdapter.IsRedoBlocked && form.SecondCommand.CanExecute (null);
			setVisible (buttonRedo, x);
			setButtonImage (buttonRedo, x ? imageRedo : imageRedoDisabled);
		}

		/// <summary>
		/// Handles the Save All Changed.
		/// </summary>
		private void HandleSaveAllChanged (object p, System.EventArgs q)
		{
			// Save All depends only on the editor's CanSaveAll.
			bool x = editor.CanSaveAll;
			setVisible (buttonSaveAll, x);
			setButtonImage (buttonSaveAll, x ? imageSaveAll : imageSaveAllDisabled);
		}

		/// <summary>
		/// Handles the Cut Changed.
		/// </summary>
		private void HandleCutChanged (object p, System.EventArgs q)
		{
			bool x = controlAdapter.CanCut;
			setVisible (buttonCut, x);
			setButtonImage (buttonCut, x ? imageCut : imageCutDisabled);
		}

		/// <summary>
		/// Handles the Copy Changed.
		/// </summary>
		private void HandleCopyChanged (object p, System.EventArgs q)
		{
			bool x = controlAdapter.CanCopy;
			setVisible (buttonCopy, x);
			setButtonImage (buttonCopy, x ? imageCopy : imageCopyDisabled);
		}

		/// <summary>
		/// Handles the Paste Changed.
		/// </summary>
		private void HandlePasteChanged (object p, System.EventArgs q)
		{
			bool x = controlAdapter.CanPaste;
			setVisible (buttonPaste, x);
			setButtonImage (buttonPaste, x ? imagePaste : imagePasteDisabled);
		}

		/// <summary>
		/// Handles the Delete Changed.
		/// </summary>
		private void HandleDeleteChanged (object p, System.EventArgs q)
		{
			bool x = controlAdapter.CanDelete;
			setVisible (buttonDelete, x);
			setButtonImage (buttonDelete, x ? imageDelete : imageDeleteDisabled);
		}

		/// <summary>
		/// Handles the Undo Changed of the control adapter.
		/// </summary>
		private void HandleAdapterUndoChanged (object p, System.EventArgs q)
		{
			// Forwarded because the adapter's undo-blocking flag is one of the three inputs to the
			// undo rule.
			HandleUndoChanged (p, q);
		}

		/// <summary>
		/// Handles the Redo Changed of the control adapter.
		/// </summary>
		private void HandleAdapterRedoChanged (object p, System.EventArgs q)
		{
			// Forwarded because the adapter's redo-blocking flag is one of the three inputs to the
			// redo rule.
			HandleRedoChanged (p, q);
		}

		/// <summary>
		/// Handles the Can Execute Changed of the first command.
		/// </summary>
		private void HandleFirstCommandCanExecuteChanged (object p, System.EventArgs q)
		{
			// Forwarded because the first command's executability is the third input to the undo
			// rule. The sender and arguments are passed through unchanged.
			HandleUndoChanged (p, q);
		}

		/// <summary>
		/// Handles the Can Execute Changed of the second command.
		/// </summary>
		private void HandleSecondCommandCanExecuteChanged (object p, System.EventArgs q)
		{
			// Forwarded because the second command's executability is the third input to the redo
			// rule.
			HandleRedoChanged (p, q);
		}

		/// <summary>
		/// Handles the Reset Allowed Changed.
		/// </summary>
		private void HandleResetAllowedChanged (object p, System.EventArgs q)
		{
			// Here Start also requires that the content host has no active control, on top of
			// reset not being allowed, while Stop depends only on IsResetAllowed. For example, an
			// active control with IsResetAllowed false makes both Start and Stop unusable.
			bool x = (controls.ActiveControl == null) && !simulation.IsResetAllowed;
			bool y = simulation.IsResetAllowed;
			setVisible (buttonStart, x);
			setButtonImage (buttonStart, x ? imageStart : imageStartDisabled);
			setVisible (buttonStop, y);
			setButtonImage (buttonStop, y ? imageStop : imageStopDisabled);
		}

		/// <summary>
		/// Adjust this component, handling the control collection's event.
		/// </summary>
		private void HandleControlsRefreshed (object p, System.EventArgs q)
		{
			// x is true when no control is active in the content host. z and w are copies of it,
			// used for New and Open.
			bool x = controls.ActiveControl == null;
			bool y = x && !simulation.IsResetAllowed;
			bool z = x;
			bool w = x;

			// Start is set here and then recomputed the same way by HandleResetAllowedChanged
			// below, which also updates Stop.
			setVisible (buttonStart, y);
			setButtonImage (buttonStart, y ? imageStart : imageStartDisabled);
			setVisible (buttonNew, z);
			setButtonImage (buttonNew, z ? imageNew : imageNewDisabled);
			setVisible (buttonOpen, w);
			setButtonImage (buttonOpen, w ? imageOpen : imageOpenDisabled);

			HandleResetAllowedChanged (p, q);
			// Setting IsEnabled last disables the whole panel while a control is active, whatever
			// the per-button states are. When no control is active, the panel is re-enabled: New,
			// Open, Start and Stop have just been recomputed, and the other buttons keep their
			// last states.
			IsEnabled = x;
		}

		/// <summary>
		/// Sets up the hit test visible for the specified button.
		/// </summary>
		private void setVisible (Button b, bool x)
		{
			// Hit testing, not IsEnabled, marks a button usable here. A button with hit testing
			// off still lays out normally, so its disabled look comes only from the swapped icon.
			b.IsHitTestVisible = x;
		}

		/// <summary>
		/// Gets the hit test visible of the specified button.
		/// </summary>
		private bool getVisible (Button b)
		{
			// adjust reads this back to choose each button's icon after setting its state.
			return b.IsHitTestVisible;
		}

		/// <summary>
		/// Sets up the icon for the specified button.
		/// </summary>
		private void setButtonImage (Button b, Image img)
		{
			// Replaces the content with one of the two Image controls held for that button.
			b.Content = img;
		}
	}
}
