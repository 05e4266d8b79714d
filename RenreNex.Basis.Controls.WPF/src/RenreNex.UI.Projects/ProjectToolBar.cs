/*
 * Builds a WPF tool bar of image buttons and keeps each button's enabled state and picture in step
 * with whichever project form is attached through ActiveForm. Assigning a new form first detaches
 * every handler from the previous form's session, diagram command set, simulation, panel manager
 * and primary and secondary commands. It then reads those objects afresh from the new form,
 * subscribes to their change notifications and recomputes all buttons in one pass. After that,
 * each notification handler re-evaluates only the buttons it affects, swapping between a normal
 * and a disabled image alongside IsEnabled, while clicks are forwarded to the objects cached from
 * the current form.
 */
using System;
using System.Windows.Controls;
using App.Layout;
using App.Tree;
using Model;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// Represents a tool bar for projects.
	/// </summary>
	public class ProjectToolBar : ToolBar
	{
		/// <summary>
		/// Form whose objects the buttons act on; null means no form is attached, and UpdateButtons
		/// then disables every button.
		/// </summary>
		private ProjectForm activeForm;

		/// <summary>
		/// This field and the five after it are read from activeForm in OnActiveFormChanged and
		/// reassigned on each change of form, so handlers act on the current form's objects.
		/// </summary>
		private IProjectSession session;
		private DiagramCommandSet diagramCommands;
		private ProjectFile file;
		private ProjectHelp help;
		private ProjectSimulation simulation;
		private ElementCollection panelManager;
		/// <summary>
		/// One button per command, each created once in the constructor; afterwards only its
		/// IsEnabled and its Content (which image it shows) change.
		/// </summary>
		private Button newButton;
		private Button openButton;
		private Button saveAllButton;
		private Button cutButton;
		private Button copyButton;
		private Button pasteButton;
		private Button deleteButton;
		private Button undoButton;
		private Button redoButton;
		private Button zoomInButton;
		private Button zoomOutButton;
		private Button printButton;
		private Button feedbackButton;
		private Button startButton;
		private Button stopButton;
		/// <summary>
		/// Tool-tip strings shared by every instance, filled once by the static constructor from
		/// the class's resource set.
		/// </summary>
		private static readonly string newText;
		private static readonly string openText;
		private static readonly string saveAllText;
		private static readonly string cutText;
		private static readonly string copyText;
		private static readonly string pasteText;
		private static readonly string deleteText;
		private static readonly string undoText;
		private static readonly string redoText;
		private static readonly string zoomInText;
		private static readonly string zoomOutText;
		private static readonly string printText;
		private static readonly string feedbackText;
		private static readonly string startText;
		private static readonly string stopText;
		/// <summary>
		/// Pictures shown while the matching button is enabled.
		/// </summary>
		private Image newImage;
		private Image openImage;
		private Image saveAllImage;
		private Image cutImage;
		private Image copyImage;
		private Image pasteImage;
		private Image deleteImage;
		private Image undoImage;
		private Image redoImage;
		private Image zoomInImage;
		private Image zoomOutImage;
		private Image printImage;
		private Image feedbackImage;
		private Image startImage;
		private Image stopImage;
		/// <summary>
		/// Pictures swapped in as a button's Content while it is disabled; each Image belongs to
		/// one button, because a WPF element can have only one parent at a time.
		/// </summary>
		private Image newDisabledImage;
		private Image openDisabledImage;
		private Image saveAllDisabledImage;
		private Image cutDisabledImage;
		private Image copyDisabledImage;
		private Image pasteDisabledImage;
		private Image deleteDisabledImage;
		private Image undoDisabledImage;
		private Image redoDisabledImage;
		private Image zoomInDisabledImage;
		private Image zoomOutDisabledImage;
		private Image printDisabledImage;
		private Image feedbackDisabledImage;
		private Image startDisabledImage;
		private Image stopDisabledImage;

		/// <summary>
		/// Gets or sets the project form.
		/// </summary>
		public ProjectForm ActiveForm
		{
			get => activeForm;
			set
			{
				// Reference comparison: assigning the form already set raises no events and leaves
				// subscriptions untouched, so handlers are never attached twice to the same form.
				if (activeForm != value)
				{
					// Order matters: Changing runs while activeForm still holds the old form so it
					// can unsubscribe from it, and Changed runs after the assignment so it
					// subscribes to the new one.
					OnActiveFormChanging(EventArgs.Empty);
					activeForm = value;
					OnActiveFormChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs before the project form changes.
		/// </summary>
		public event EventHandler ActiveFormChanging;

		/// <summary>
		/// Occurs after the project form has changed.
		/// </summary>
		public event EventHandler ActiveFormChanged;
		
		/// <summary>
		/// Raises the ActiveFormChanging event.
		/// </summary>
		protected virtual void OnActiveFormChanging(EventArgs e)
		{
			// PrimaryCommand() and SecondaryCommand() are called again here, so removal only works
			// if they return the same command objects they returned when the handlers were added.
			if (activeForm != null)
			{
				activeForm.PrimaryCommand().CanExecuteChanged -= OnPrimaryCommandCanExecuteChanged;
				activeForm.SecondaryCommand().CanExecuteChanged -= OnSecondaryCommandCanExecuteChanged;
			}
			
			// Each Remove call mirrors an Add call in OnActiveFormChanged; a handler added there
			// but not removed here would keep the old command set notifying this tool bar after
			// the switch.
			if (diagramCommands != null)
			{
				diagramCommands.RemoveSelectionChanged(OnSelectionChanged);
				diagramCommands.RemoveCanZoomInChanged(OnCanZoomInChanged);
				diagramCommands.RemoveCanZoomOutChanged(OnCanZoomOutChanged);
				diagramCommands.RemoveDocumentChanged(OnDocumentChanged);
				diagramCommands.RemoveCanPrintChanged(OnCanPrintChanged);
				diagramCommands.RemoveCanCutChanged(OnCanCutChanged);
				diagramCommands.RemoveCanCopyChanged(OnCanCopyChanged);
				diagramCommands.RemoveCanPasteChanged(OnCanPasteChanged);
				diagramCommands.RemoveCanDeleteChanged(OnCanDeleteChanged);
				diagramCommands.RemoveUndoLockChanged(OnUndoLockChanged);
				diagramCommands.RemoveRedoLockChanged(OnRedoLockChanged);
				
				diagramCommands = null;
			}
			
			// The session came from the old form's Content, so this detaches that form's undo,
			// redo and save-all notifications.
			if (session != null)
			{
				session.RemoveCanUndoChanged(OnCanUndoChanged);
				session.RemoveCanRedoChanged(OnCanRedoChanged);
				session.RemoveCanSaveAllChanged(OnCanSaveAllChanged);
				
				session = null;
			}
			
			// Detaches the run notification and drops the old simulation before the new form's one
			// is cached.
			if (simulation != null)
			{
				simulation.RemoveRunChanged(OnRunChanged);
				
				simulation = null;
			}
			
			// The panel manager's exclusive-element notification is a plain .NET event, so it is
			// removed with -= rather than a Remove method.
			if (panelManager != null)
			{
				panelManager.ExclusiveChanged -= OnExclusiveChanged;
				
				panelManager = null;
			}
			
			// Subscribers are told last, after detachment, while ActiveForm still returns the old
			// form.
			if (ActiveFormChanging != null)
			{
				ActiveFormChanging(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ActiveFormChanged event.
		/// </summary>
		protected virtual void OnActiveFormChanged(EventArgs e)
		{
			// Each object is fetched from the form once and cached; a null form gives null for all
			// six, and nothing is subscribed in that case.
			session = activeForm == null ? null : activeForm.Content;
			file = activeForm == null ? null : activeForm.File();
			diagramCommands = activeForm == null ? null : activeForm.Diagram();
			help = activeForm == null ? null : activeForm.Help();
			simulation = activeForm == null ? null : activeForm.Simulation();
			panelManager = activeForm == null ? null : activeForm.PanelManager();
			
			// Subscriptions here must stay symmetric with the removals in OnActiveFormChanging,
			// otherwise switching forms leaves handlers behind or removes ones never added.
			if (activeForm != null)
			{
				activeForm.PrimaryCommand().CanExecuteChanged += OnPrimaryCommandCanExecuteChanged;
				activeForm.SecondaryCommand().CanExecuteChanged += OnSecondaryCommandCanExecuteChanged;
			}
			
			if (session != null)
			{
				session.AddCanUndoChanged(OnCanUndoChanged);
				session.AddCanRedoChanged(OnCanRedoChanged);
				session.AddCanSaveAllChanged(OnCanSaveAllChanged);
			}
			
			if (diagramCommands != null)
			{
				diagramCommands.AddSelectionChanged(OnSelectionChanged);
				diagramCommands.AddCanZoomInChanged(OnCanZoomInChanged);
				diagramCommands.AddCanZoomOutChanged(OnCanZoomOutChanged);
				diagramCommands.AddDocumentChanged(OnDocumentChanged);
				diagramCommands.AddCanPrintChanged(OnCanPrintChanged);
				diagramCommands.AddCanCutChanged(OnCanCutChanged);
				diagramCommands.AddCanCopyChanged(OnCanCopyChanged);
				diagramCommands.AddCanPasteChanged(OnCanPasteChanged);
				diagramCommands.AddCanDeleteChanged(OnCanDeleteChanged);
				diagramCommands.AddUndoLockChanged(OnUndoLockChanged);
				diagramCommands.AddRedoLockChanged(OnRedoLockChanged);
			}
			
			if (simulation != null)
			{
				simulation.AddRunChanged(OnRunChanged);
			}
			
			if (panelManager != null)
			{
				panelManager.ExclusiveChanged += OnExclusiveChanged;
			}
			
			// Full refresh after subscribing, so the buttons show the new form's current state
			// without waiting for its first notification.
			UpdateButtons();
			
			// Raised only once the new form's objects are cached and every button has been
			// updated.
			if (ActiveFormChanged != null)
			{
				ActiveFormChanged(this, e);
			}
		}
		
		/// <summary>
		/// Runs once before the first instance is built, so all tool bars share tool tips in the UI
		/// culture current at that moment; changing culture later does not reload them.
		/// </summary>
		static ProjectToolBar()
		{
			// ResourceManager(Type) looks up the resources embedded under the type's full name in
			// its assembly; a key missing from an existing resource set yields null, leaving that
			// tool tip empty.
			var resources = new System.Resources.ResourceManager(typeof(ProjectToolBar));
			
			newText = resources.GetString("newText");
			openText = resources.GetString("openText");
			saveAllText = resources.GetString("saveAllText");
			cutText = resources.GetString("cutText");
			copyText = resources.GetString("copyText");
			pasteText = resources.GetString("pasteText");
			deleteText = resources.GetString("deleteText");
			undoText = resources.GetString("undoText");
			redoText = resources.GetString("redoText");
			zoomInText = resources.GetString("zoomInText");
			zoomOutText = resources.GetString("zoomOutText");
			printText = resources.GetString("printText");
			feedbackText = resources.GetString("feedbackText");
			startText = resources.GetString("startText");
			stopText = resources.GetString("stopText");
		}
		
		//==========================================================
		// CONSTRUCTION
		//==========================================================
		
		/// <summary>
		/// Initializes a new instance of the ProjectToolBar class.
		/// </summary>
		public ProjectToolBar()
		{
			// Two Image elements per command, one normal and one disabled, so switching a button's
			// look later is a swap of references with no bitmap reloading.
			newImage = new Image();
			openImage = new Image();
			saveAllImage = new Image();
			cutImage = new Image();
			copyImage = new Image();
			pasteImage = new Image();
			deleteImage = new Image();
			undoImage = new Image();
			redoImage = new Image();
			zoomInImage = new Image();
			zoomOutImage = new Image();
			printImage = new Image();
			feedbackImage = new Image();
			startImage = new Image();
			stopImage = new Image();
			newDisabledImage = new Image();
			openDisabledImage = new Image();
			saveAllDisabledImage = new Image();
			cutDisabledImage = new Image();
			copyDisabledImage = new Image();
			
			pasteDisabledImage = new Image();
			deleteDisabledImage = new Image();
			undoDisabledImage = new Image();
			redoDisabledImage = new Image();
			zoomInDisabledImage = new Image();
			zoomOutDisabledImage = new Image();
			printDisabledImage = new Image();
			feedbackDisabledImage = new Image();
			startDisabledImage = new Image();
			stopDisabledImage = new Image();
			
			// Pack URIs point at PNG resources in the RenreNex.Basis.Controls.WPF assembly, and
			// every bitmap passes through ConvertImage before it becomes an Image source.
			newImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/New.png")));
			openImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Open.png")));
			saveAllImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/SaveAll.png")));
			cutImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Cut.png")));
			copyImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Copy.png")));
			pasteImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Paste.png")));
			deleteImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Delete.png")));
			undoImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Undo.png")));
			redoImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Redo.png")));
			zoomInImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/ZoomIn.png")));
			zoomOutImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/ZoomOut.png")));
			printImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Print.png")));
			feedbackImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Feedback.png")));
			startImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Start.png")));
			stopImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24/Stop.png")));
			
			// The disabled set mirrors the normal set file for file, under the
			// ProjectToolBar24x24Disabled folder.
			newDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/New.png")));
			openDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Open.png")));
			saveAllDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/SaveAll.png")));
			cutDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Cut.png")));
			copyDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Copy.png")));
			pasteDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Paste.png")));
			deleteDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Delete.png")));
			undoDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Undo.png")));
			redoDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Redo.png")));
			zoomInDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/ZoomIn.png")));
			zoomOutDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/ZoomOut.png")));
			printDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Print.png")));
			feedbackDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Feedback.png")));
			startDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Start.png")));
			stopDisabledImage.Source = ConvertImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenreNex.Basis.Controls.WPF;component/Images/ProjectToolBar24x24Disabled/Stop.png")));
			
			// Layout rounding snaps each image to whole device pixels, so the 24x24 bitmaps are
			// not blurred by fractional positions.
			newImage.UseLayoutRounding = true;
			openImage.UseLayoutRounding = true;
			saveAllImage.UseLayoutRounding = true;
			cutImage.UseLayoutRounding = true;
			copyImage.UseLayoutRounding = true;
			pasteImage.UseLayoutRounding = true;
			deleteImage.UseLayoutRounding = true;
			redoImage.UseLayoutRounding = true;
			undoImage.UseLayoutRounding = true;
			zoomInImage.UseLayoutRounding = true;
			zoomOutImage.UseLayoutRounding = true;
			printImage.UseLayoutRounding = true;
			feedbackImage.UseLayoutRounding = true;
			startImage.UseLayoutRounding = true;
			stopImage.UseLayoutRounding = true;
			newDisabledImage.UseLayoutRounding = true;
			openDisabledImage.UseLayoutRounding = true;
			saveAllDisabledImage.UseLayoutRounding = true;
			cutDisabledImage.UseLayoutRounding = true;
			copyDisabledImage.UseLayoutRounding = true;
			
			pasteDisabledImage.UseLayoutRounding = true;
			deleteDisabledImage.UseLayoutRounding = true;
			redoDisabledImage.UseLayoutRounding = true;
			undoDisabledImage.UseLayoutRounding = true;
			zoomInDisabledImage.UseLayoutRounding = true;
			zoomOutDisabledImage.UseLayoutRounding = true;
			printDisabledImage.UseLayoutRounding = true;
			feedbackDisabledImage.UseLayoutRounding = true;
			startDisabledImage.UseLayoutRounding = true;
			stopDisabledImage.UseLayoutRounding = true;
			
			// Until ActiveForm is first assigned a form, UpdateButtons has not run, so every
			// button starts enabled and showing its normal image.
			newButton = new Button();
			newButton.Content = newImage;
			newButton.Click += NewButton_Click;
			openButton = new Button();
			openButton.Content = openImage;
			openButton.Click += OpenButton_Click;
			saveAllButton = new Button();
			saveAllButton.Content = saveAllImage;
			saveAllButton.Click += SaveAllButton_Click;
			printButton = new Button();
			printButton.Content = printImage;
			printButton.Click += PrintButton_Click;
			cutButton = new Button();
			cutButton.Content = cutImage;
			cutButton.Click += CutButton_Click;
			copyButton = new Button();
			copyButton.Content = copyImage;
			copyButton.Click += CopyButton_Click;
			pasteButton = new Button();
			pasteButton.Content = pasteImage;
			pasteButton.Click += PasteButton_Click;
			deleteButton = new Button();
			deleteButton.Content = deleteImage;
			deleteButton.Click += DeleteButton_Click;
			undoButton = new Button();
			undoButton.Content = undoImage;
			undoButton.Click += UndoButton_Click;
			redoButton = new Button();
			redoButton.Content = redoImage;
			redoButton.Click += RedoButton_Click;
			zoomInButton = new Button();
			zoomInButton.Content = zoomInImage;
			zoomInButton.Click += ZoomInButton_Click;
			zoomOutButton = new Button();
			zoomOutButton.Content = zoomOutImage;
			zoomOutButton.Click += ZoomOutButton_Click;
			feedbackButton = new Button();
			feedbackButton.Content = feedbackImage;
			feedbackButton.Click += FeedbackButton_Click;
			startButton = new Button();
			startButton.Content = startImage;
			startButton.Click += StartButton_Click;
			stopButton = new Button();
			stopButton.Content = stopImage;
			stopButton.Click += StopButton_Click;
			
			// Each tool tip wraps the matching resource string loaded by the static constructor.
			var newToolTip = new ToolTip();
			newToolTip.Content = newText;
			var openToolTip = new ToolTip();
			openToolTip.Content = openText;
			var saveAllToolTip = new ToolTip();
			saveAllToolTip.Content = saveAllText;
			var cutToolTip = new ToolTip();
			cutToolTip.Content = cutText;
			var copyToolTip = new ToolTip();
			copyToolTip.Content = copyText;
			var pasteToolTip = new ToolTip();
			pasteToolTip.Content = pasteText;
			var deleteToolTip = new ToolTip();
			deleteToolTip.Content = deleteText;
			var undoToolTip = new ToolTip();
			undoToolTip.Content = undoText;
			var redoToolTip = new ToolTip();
			redoToolTip.Content = redoText;
			var zoomInToolTip = new ToolTip();
			zoomInToolTip.Content = zoomInText;
			var zoomOutToolTip = new ToolTip();
			zoomOutToolTip.Content = zoomOutText;
			var printToolTip = new ToolTip();
			printToolTip.Content = printText;
			var feedbackToolTip = new ToolTip();
			feedbackToolTip.Content = feedbackText;
			var startToolTip = new ToolTip();
			startToolTip.Content = startText;
			var stopToolTip = new ToolTip();
			stopToolTip.Content = stopText;
			
			newButton.ToolTip = newToolTip;
			openButton.ToolTip = openToolTip;
			saveAllButton.ToolTip = saveAllToolTip;
			cutButton.ToolTip = cutToolTip;
			copyButton.ToolTip = copyToolTip;
			pasteButton.ToolTip = pasteToolTip;
			deleteButton.ToolTip = deleteToolTip;
			undoButton.ToolTip = undoToolTip;
			redoButton.ToolTip = redoToolTip;
			zoomInButton.ToolTip = zoomInToolTip;
			zoomOutButton.ToolTip = zoomOutToolTip;
			printButton.ToolTip = printToolTip;
			feedbackButton.ToolTip = feedbackToolTip;
			startButton.ToolTip = startToolTip;
			stopButton.ToolTip = stopToolTip;
			
			// A disabled label holding a space adds a gap before the feedback button, setting it
			// apart from the command groups.
			var spacer = new Label();
			spacer.Content = " ";
			spacer.IsEnabled = false;
			
			// Items are added in display order: file commands, edit commands, undo and redo, start
			// and stop, then zoom out before zoom in, with separators between the groups.
			foreach (var control in new Control[] { newButton, openButton, saveAllButton, new Separator(), cutButton, copyButton, pasteButton, deleteButton, new Separator(), undoButton, redoButton, new Separator(), startButton,
				stopButton, new Separator(), zoomOutButton, zoomInButton })
			{
				Items.Add(control);
			}
			
			// Feedback is placed last, after a separator and the spacer.
			Items.Add(new Separator());
			Items.Add(spacer);
			Items.Add(feedbackButton);
		}
		
		/// <summary>
		/// Recomputes every button from the cached objects in one pass: it first sets IsEnabled and
		/// then picks each picture by reading IsEnabled back, so the image matches the state just
		/// set.
		/// </summary>
		private void UpdateButtons()
		{
			if (activeForm != null)
			{
				SetEnabled(newButton, true);
				SetEnabled(openButton, true);
				// With a form set, session, diagramCommands and simulation are used without null
				// checks, so the form must supply all three.
				SetEnabled(saveAllButton, session.CanSaveAll());
				SetEnabled(printButton, diagramCommands.CanPrint());
				SetEnabled(cutButton, diagramCommands.CanCut());
				SetEnabled(copyButton, diagramCommands.CanCopy());
				SetEnabled(pasteButton, diagramCommands.CanPaste());
				SetEnabled(deleteButton, diagramCommands.CanDelete());
				// Undo needs an available step in the session and no undo lock on the diagram; for
				// example CanUndo true with IsUndoLocked true leaves the button disabled. Redo
				// below follows the same rule.
				SetEnabled(undoButton, session.CanUndo() && !diagramCommands.IsUndoLocked());
				SetEnabled(redoButton, session.CanRedo() && !diagramCommands.IsRedoLocked());
				SetEnabled(zoomOutButton, diagramCommands.CanZoomOut());
				SetEnabled(zoomInButton, diagramCommands.CanZoomIn());
				SetEnabled(feedbackButton, true);
				// Start and stop take opposite values of simulation.CanRun(): when CanRun is true
				// stop is enabled and start disabled, and the reverse when it is false.
				SetEnabled(startButton, !simulation.CanRun());
				SetEnabled(stopButton, simulation.CanRun());
			}
			else
			{
				// Without a form every button, feedback included, is disabled.
				SetEnabled(newButton, false);
				SetEnabled(openButton, false);
				SetEnabled(saveAllButton, false);
				SetEnabled(printButton, false);
				SetEnabled(cutButton, false);
				SetEnabled(copyButton, false);
				SetEnabled(pasteButton, false);
				SetEnabled(deleteButton, false);
				SetEnabled(undoButton, false);
				SetEnabled(redoButton, false);
				SetEnabled(zoomOutButton, false);
				SetEnabled(zoomInButton, false);
				SetEnabled(feedbackButton, false);
				SetEnabled(startButton, false);
				SetEnabled(stopButton, false);
			}
			
			// Pictures follow IsEnabled rather than re-testing the conditions, so both branches
			// above feed this one block.
			SetImage(newButton, GetEnabled(newButton) ? newImage : newDisabledImage);
			SetImage(openButton, GetEnabled(openButton) ? openImage : openDisabledImage);
			SetImage(saveAllButton, GetEnabled(saveAllButton) ? saveAllImage : saveAllDisabledImage);
			SetImage(printButton, GetEnabled(printButton) ? printImage : printDisabledImage);
			SetImage(cutButton, GetEnabled(cutButton) ? cutImage : cutDisabledImage);
			SetImage(copyButton, GetEnabled(copyButton) ? copyImage : copyDisabledImage);
			SetImage(pasteButton, GetEnabled(pasteButton) ? pasteImage : pasteDisabledImage);
			SetImage(deleteButton, GetEnabled(deleteButton) ? deleteImage : deleteDisabledImage);
			SetImage(undoButton, GetEnabled(undoButton) ? undoImage : undoDisabledImage);
			SetImage(redoButton, GetEnabled(redoButton) ? redoImage : redoDisabledImage);
			SetImage(zoomOutButton, GetEnabled(zoomOutButton) ? zoomOutImage : zoomOutDisabledImage);
			SetImage(zoomInButton, GetEnabled(zoomInButton) ? zoomInImage : zoomInDisabledImage);
			SetImage(feedbackButton, GetEnabled(feedbackButton) ? feedbackImage : feedbackDisabledImage);
			SetImage(startButton, GetEnabled(startButton) ? startImage : startDisabledImage);
			SetImage(stopButton, GetEnabled(stopButton) ? stopImage : stopDisabledImage);
		}

		/// <summary>
		/// Click handlers forward to the object cached from the current form and rely on
		/// OnActiveFormChanged having set that field.
		/// </summary>
		private void NewButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			file.RequestNew();
		}
		
		private void OpenButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			file.Open();
		}
		
		private void SaveAllButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			file.Save();
		}
		
		private void PrintButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
		}
		
		private void UndoButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			session.Undo();
		}
		
		private void RedoButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			session.Redo();
		}
		
		private void CutButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			diagramCommands.Cut();
		}
		
		private void CopyButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			diagramCommands.Copy();
		}
		
		private void PasteButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			diagramCommands.Paste();
		}
		
		private void DeleteButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			diagramCommands.Delete();
		}
		
		private void ZoomInButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			diagramCommands.NavigateFirst();
		}
		
		private void ZoomOutButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			diagramCommands.NavigateLast();
		}
		
		private void FeedbackButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			help.SendFeedbackEmail();
		}
		
		private void StartButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			simulation.RequestClose();
		}
		
		private void StopButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			simulation.RequestRun();
		}
		
		private void OnSelectionChanged(object sender, EventArgs e)
		{
		}
		
		private void OnDocumentChanged(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Each Can...Changed handler re-queries its one condition and updates only its own button,
		/// leaving the others as UpdateButtons or their own handlers last set them.
		/// </summary>
		private void OnCanZoomInChanged(object sender, EventArgs e)
		{
			bool enabled = diagramCommands.CanZoomIn();
			
			SetEnabled(zoomInButton, enabled);
			SetImage(zoomInButton, enabled ? zoomInImage : zoomInDisabledImage);
		}
		
		private void OnCanZoomOutChanged(object sender, EventArgs e)
		{
			bool enabled = diagramCommands.CanZoomOut();
			
			SetEnabled(zoomOutButton, enabled);
			SetImage(zoomOutButton, enabled ? zoomOutImage : zoomOutDisabledImage);
		}
		
		private void OnCanPrintChanged(object sender, EventArgs e)
		{
			bool enabled = diagramCommands.CanPrint();
			
			SetEnabled(printButton, enabled);
			SetImage(printButton, enabled ? printImage : printDisabledImage);
		}
		
		private void OnCanUndoChanged(object sender, EventArgs e)
		{
			// Undo is enabled only when the session has a step, the diagram holds no undo lock and
			// the form's primary command can execute with a null parameter; lock and command
			// notifications all route here so the three are always combined.
			bool enabled = session.CanUndo() && !diagramCommands.IsUndoLocked() && activeForm.PrimaryCommand().CanExecute(null);
			
			SetEnabled(undoButton, enabled);
			SetImage(undoButton, enabled ? undoImage : undoDisabledImage);
		}
		
		private void OnCanRedoChanged(object sender, EventArgs e)
		{
			// Redo uses the same three-part rule with the redo lock and the form's secondary
			// command.
			bool enabled = session.CanRedo() && !diagramCommands.IsRedoLocked() && activeForm.SecondaryCommand().CanExecute(null);
			
			SetEnabled(redoButton, enabled);
			SetImage(redoButton, enabled ? redoImage : redoDisabledImage);
		}
		
		private void OnCanSaveAllChanged(object sender, EventArgs e)
		{
			bool enabled = session.CanSaveAll();
			
			SetEnabled(saveAllButton, enabled);
			SetImage(saveAllButton, enabled ? saveAllImage : saveAllDisabledImage);
		}
		
		private void OnCanCutChanged(object sender, EventArgs e)
		{
			bool enabled = diagramCommands.CanCut();
			
			SetEnabled(cutButton, enabled);
			SetImage(cutButton, enabled ? cutImage : cutDisabledImage);
		}
		
		private void OnCanCopyChanged(object sender, EventArgs e)
		{
			bool enabled = diagramCommands.CanCopy();
			
			SetEnabled(copyButton, enabled);
			SetImage(copyButton, enabled ? copyImage : copyDisabledImage);
		}
		
		private void OnCanPasteChanged(object sender, EventArgs e)
		{
			bool enabled = diagramCommands.CanPaste();
			
			SetEnabled(pasteButton, enabled);
			SetImage(pasteButton, enabled ? pasteImage : pasteDisabledImage);
		}
		
		private void OnCanDeleteChanged(object sender, EventArgs e)
		{
			bool enabled = diagramCommands.CanDelete();
			
			SetEnabled(deleteButton, enabled);
			SetImage(deleteButton, enabled ? deleteImage : deleteDisabledImage);
		}
		
		/// <summary>
		/// A lock change reuses the undo computation, so all of its inputs are re-evaluated
		/// together rather than the lock alone.
		/// </summary>
		private void OnUndoLockChanged(object sender, EventArgs e)
		{
			OnCanUndoChanged(sender, e);
		}
		
		private void OnRedoLockChanged(object sender, EventArgs e)
		{
			OnCanRedoChanged(sender, e);
		}
		
		/// <summary>
		/// A CanExecuteChanged from the primary command also feeds the undo computation, and the
		/// secondary command feeds redo below.
		/// </summary>
		private void OnPrimaryCommandCanExecuteChanged(object sender, EventArgs e)
		{
			OnCanUndoChanged(sender, e);
		}
		
		private void OnSecondaryCommandCanExecuteChanged(object sender, EventArgs e)
		{
			OnCanRedoChanged(sender, e);
		}
		
		private void OnRunChanged(object sender, EventArgs e)
		{
			// Start requires no exclusive element in the panel manager and simulation.CanRun()
			// false, while stop follows CanRun alone; with an exclusive element present and CanRun
			// false, both are disabled.
			bool canStart = panelManager.ExclusiveElement == null && !simulation.CanRun();
			bool canStop = simulation.CanRun();
			
			SetEnabled(startButton, canStart);
			SetImage(startButton, canStart ? startImage : startDisabledImage);
			
			SetEnabled(stopButton, canStop);
			SetImage(stopButton, canStop ? stopImage : stopDisabledImage);
		}
		
		/// <summary>
		/// While an element is exclusive, start, new and open are disabled; when it clears they
		/// return, but other buttons keep whatever state their own handlers last set.
		/// </summary>
		private void OnExclusiveChanged(object sender, EventArgs e)
		{
			bool noExclusive = panelManager.ExclusiveElement == null;
			bool canStart = noExclusive && !simulation.CanRun();
			bool canNew = noExclusive;
			bool canOpen = noExclusive;
			
			SetEnabled(startButton, canStart);
			SetImage(startButton, canStart ? startImage : startDisabledImage);
			
			SetEnabled(newButton, canNew);
			SetImage(newButton, canNew ? newImage : newDisabledImage);
			
			SetEnabled(openButton, canOpen);
			SetImage(openButton, canOpen ? openImage : openDisabledImage);
			
			// OnRunChanged applies the same start rule again and also refreshes stop, so start
			// ends with the same value computed just above.
			OnRunChanged(sender, e);
			
			// In WPF a disabled parent forces its children's IsEnabled to false, so every button,
			// feedback included, is inert while an element is exclusive.
			IsEnabled = noExclusive;
		}
		
		/// <summary>
		/// The notification handlers change a button's state and picture only through SetEnabled,
		/// GetEnabled and SetImage, keeping those changes in one form.
		/// </summary>
		private void SetEnabled(Button button, bool enabled)
		{
			button.IsEnabled = enabled;
		}
		
		private bool GetEnabled(Button button)
		{
			return button.IsEnabled;
		}
		
		/// <summary>
		/// Replacing Content swaps which pre-built Image the button shows; no bitmap is reloaded.
		/// </summary>
		private void SetImage(Button button, Image image)
		{
			button.Content = image;
		}

		/// <summary>
		/// Passes each loaded bitmap through BitmapConverter.ConvertToBgra32 and returns its result
		/// as the image source; the constructor uses it for all thirty pictures.
		/// </summary>
		private System.Windows.Media.Imaging.BitmapSource ConvertImage(System.Windows.Media.Imaging.BitmapImage image)
		{
			return BitmapConverter.ConvertToBgra32(image);
		}
	}
}
