using System;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform.Storage;

using App;
using App.Diagrams.Descriptors;
using App.Selection;
using Collections;
using Domain;
using Modifications;
using RenreNex.UI.Utils;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// This class represents the common project file.
	/// </summary>
	public partial class ProjectFile : IDisposable
	{
		private static string saveText;
		private static string openText;
		private static string saveFilter;
		private static string openFilter;
		private static string saveBeforeOpen;
		private static string saveBeforeClose;
		private static string saveBeforeNew;
		private static string unsavedEquations;
		private static string fileName;
		private static string defaultExt;
		private static string defaultExtWPF;
		private static string filePattern;
		private static string tooManyInputFilesText;
		private static string doYouTrustExternalModulesText;

		private bool disposed;
		private string filePath = String.Empty;
		private ICommand saveCommand;
		private ICommand openCommand;
		private ProjectForm form;
		private EventHandler formChanged;
		private EventHandler modified;
		private ProjectEditor commandEditor;
		private ControlAdapter modelEditor;
		private ProjectSimulation simulation;
		private ExportOptions exportOptions;
		private ProjectModel model;
		private string lastFileSavedPath;

		/// <summary>
		/// Load the localized strings.
		/// </summary>
		static ProjectFile()
		{
			ResourceManager resources = new ResourceManager(typeof(ProjectFile));
			saveText = resources.GetString("saveText");
			openText = resources.GetString("openText");
			saveFilter = resources.GetString("saveFilter");
			openFilter = resources.GetString("openFilter");
			saveBeforeOpen = resources.GetString("saveBeforeOpen");
			saveBeforeClose = resources.GetString("saveBeforeClose");
			saveBeforeNew = resources.GetString("saveBeforeNew");
			unsavedEquations = resources.GetString("unsavedEquations");
			fileName = resources.GetString("fileName");
			defaultExt = resources.GetString("defaultExt");
			defaultExtWPF = resources.GetString("defaultExt.WPF");
			filePattern = resources.GetString("filePattern");
			tooManyInputFilesText = resources.GetString("tooManyInputFilesText");
			doYouTrustExternalModulesText = resources.GetString("doYouTrustExternalModulesText");
		}

		/// <summary>
		/// This is invoked when disposing the object.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				ReleaseResources(true);
				disposed = true;
			}
		}

		/// <summary>
		/// This is invoked when disposing the object.
		/// </summary>
		protected virtual void ReleaseResources(bool disposing)
		{
		}

		/// <summary>
		/// Command for saving the project.
		/// </summary>
		public ICommand SaveCommand()
		{
			return saveCommand;
		}

		/// <summary>
		/// Command for opening a project.
		/// </summary>
		public ICommand OpenCommand()
		{
			return openCommand;
		}

		// Invoked to initialize the class.
		private void Init()
		{
			// Command for saving the project
			saveCommand = new SaveCommandHandler(this, commandEditor);
			// Command for opening a project
			openCommand = new OpenCommandHandler(this);
		}

		// Invoked to uninitialize the class.
		private void Uninit()
		{
			// Command for saving the project
			saveCommand = null;
			// Command for opening a project
			openCommand = null;
		}

		/// <summary>
		/// Control module used to show the user forms.
		/// </summary>
		public ProjectForm Form()
		{
			return form;
		}

		/// <summary>
		/// Control module used to show the user forms.
		/// </summary>
		public void SetForm(ProjectForm value)
		{
			if (form != value)
			{
				OnFormChanging(EventArgs.Empty);
				form = value;
				OnFormChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Leaves the parts of the form that is replaced.
		/// </summary>
		protected virtual void OnFormChanging(EventArgs e)
		{
			if (form != null)
			{
				model.RemoveModelChanged(HandleFormChanged);
				form.RemoveClosing(HandleFormClosing);
				Uninit();
				commandEditor = null;
				modelEditor = null;
				simulation = null;
				exportOptions = null;
				model = null;
			}
		}

		/// <summary>
		/// Takes the editor, the page table, the simulation and the model of the new form.
		/// </summary>
		protected virtual void OnFormChanged(EventArgs e)
		{
			if (form != null)
			{
				commandEditor = form.Simulation;
				modelEditor = form.MainDiagram;
				simulation = form.SimulationPanel;
				exportOptions = form.Model;
				model = exportOptions.Model();
				model.AddModelChanged(HandleFormChanged);
				form.AddClosing(HandleFormClosing);
				Init();
			}
			if (formChanged != null)
			{
				formChanged(this, e);
			}
		}

		/// <summary>
		/// Invoked when changing the form.
		/// </summary>
		public void AddFormChanged(EventHandler e)
		{
			// Lock-free subscribe: the combined delegate is published only if formChanged still
			// holds the value it was built from; otherwise the loop retries with the newer value,
			// so concurrent adds and removes are never lost.
			EventHandler snapshot = formChanged;
			EventHandler current;
			do
			{
				current = snapshot;
				EventHandler desired = (EventHandler) Delegate.Combine(current, e);
				snapshot = System.Threading.Interlocked.CompareExchange(ref formChanged, desired, current);
			}
			while (snapshot != current);
		}

		/// <summary>
		/// Invoked when changing the form.
		/// </summary>
		public void RemoveFormChanged(EventHandler e)
		{
			// Same compare-and-swap loop as AddFormChanged; removing a handler that was never
			// added leaves the list unchanged.
			EventHandler snapshot = formChanged;
			EventHandler current;
			do
			{
				current = snapshot;
				EventHandler desired = (EventHandler) Delegate.Remove(current, e);
				snapshot = System.Threading.Interlocked.CompareExchange(ref formChanged, desired, current);
			}
			while (snapshot != current);
		}

		/// <summary>
		/// Invoked when the project is modified.
		/// </summary>
		public void AddModified(EventHandler e)
		{
			// Compare-and-swap loop so concurrent subscriptions to modified do not overwrite each
			// other.
			EventHandler snapshot = modified;
			EventHandler current;
			do
			{
				current = snapshot;
				EventHandler desired = (EventHandler) Delegate.Combine(current, e);
				snapshot = System.Threading.Interlocked.CompareExchange(ref modified, desired, current);
			}
			while (snapshot != current);
		}

		/// <summary>
		/// Invoked when the project is modified.
		/// </summary>
		public void RemoveModified(EventHandler e)
		{
			// Compare-and-swap loop matching AddModified.
			EventHandler snapshot = modified;
			EventHandler current;
			do
			{
				current = snapshot;
				EventHandler desired = (EventHandler) Delegate.Remove(current, e);
				snapshot = System.Threading.Interlocked.CompareExchange(ref modified, desired, current);
			}
			while (snapshot != current);
		}

		/// <summary>
		/// Create a new project.
		/// </summary>
		public void CloseProject()
		{
			if (form != null)
			{
				bool requestForSave = commandEditor.HasAnyModification();
				if (requestForSave)
				{
					form.ShowPopup((p)=>
					{
						YesNoControl control = new YesNoControl(saveBeforeNew);
						control.InheritBackground(form.MainDiagram.GetControl());
						control.NoClicked += (sender, e)=>
						{
							p.SetShown(false);
							CreateNewFile();
						};
						control.YesClicked += async (sender, e)=>
						{
							p.SetShown(false);
							await SaveAsync();
							// Modifications are checked again because the save may have failed or the
							// picker may have been cancelled; a new project is created only when nothing
							// is left unsaved.
							requestForSave = commandEditor.HasAnyModification();
							if (!requestForSave) CreateNewFile();
						};
						p.SetContent(control);
					});
				}
				else
				{
					CreateNewFile();
				}
			}
		}

		// Invoked to create a new file.
		private void CreateNewFile()
		{
			// reinitialize, because the project will be released
			commandEditor.BeginUpdate();
			ReleaseProject();
			commandEditor.Refresh();
			UpdateForm();
			CreateInitialModel();
			commandEditor.EndUpdate();
			commandEditor.Refresh();
			modelEditor.ResetTab();
			modelEditor.SetSelectedIndex(SelectedTabIndex());
			// update the model
			modelEditor.Update();
			// set the file name as initial
			lastFileSavedPath = null;
			filePath = "";
			// assign the new title of the form
			Avalonia.Controls.Window window = form.TopLevelWindow as Avalonia.Controls.Window;
			if (window != null)
				window.Title = ProjectTitle();
		}

		/// <summary>
		/// Save the project to the file being already opened.
		/// If the project has not been opened from a file yet then
		/// invoke 'SaveAs()' instead.
		/// </summary>
		public void Save()
		{
			if (form != null) {
				string fileName = filePath;
				// Only a path ending in .qualeto, compared case-insensitively, is written again in
				// place; any other path, including the empty one after New or Open, goes through
				// the picker. In the browser no file path can be written, so the picker is always
				// used.
				if (fileName.ToLower().EndsWith(".qualeto")) {
					if (OperatingSystem.IsBrowser()) {
						SaveAs();
						return ;
					} else {
						SaveToPath(fileName);
						return;
					}
				}
				SaveAs();
			}
		}

		/// <summary>
		/// Save the project to the file being already opened.
		/// If the project has not been opened from a file yet then
		/// invoke 'SaveAsAsync()' instead.
		/// </summary>
		public async Task SaveAsync()
		{
			if (form != null) {
				string fileName = filePath;
				if (fileName.ToLower().EndsWith(".qualeto")) {
					if (OperatingSystem.IsBrowser()) {
						await SaveAsAsync();
						return ;
					} else {
						SaveToPath(fileName);
						return;
					}
				}
				await SaveAsAsync();
			}
		}

		/// <summary>
		/// Save the project to the file chosen by the user.
		/// </summary>
		public void SaveAs()
		{
			if (form != null) {
				FileName();
				// RunSynchronously only runs SaveAsWithPicker until its first await, because that
				// method is async void; SaveAs returns while the picker is still open.
				Task task = new Task(SaveAsWithPicker);
				task.RunSynchronously();
			}
		}

		/// <summary>
		/// Save the project to the file chosen by the user.
		/// </summary>
		public async Task SaveAsAsync()
		{
			if (form != null) {
				FileName();
				var storageProvider = 
					form.TopLevelWindow.StorageProvider;
				var file = await storageProvider.SaveFilePickerAsync(
					new FilePickerSaveOptions {
						Title = saveText,
						DefaultExtension = defaultExt
					});
				if (file is not null) {
					using (var fileStream = await file.OpenWriteAsync()) {
						await SaveToStream (fileStream, file.Path.LocalPath);
					}
				}
			}
		}

		// Save the project to the file chosen in the picker
		private async void SaveAsWithPicker()
		{
			var storageProvider = 
				form.TopLevelWindow.StorageProvider;
			var file = await storageProvider.SaveFilePickerAsync(
				new FilePickerSaveOptions {
					Title = saveText,
					DefaultExtension = defaultExt
				});
			if (file is not null) {
				using (var fileStream = await file.OpenWriteAsync()) {
					await SaveToStream (fileStream, file.Path.LocalPath);
				}
			}
		}

		// Save the project to the specified file path
		private void SaveToPath(string fileName)
		{
			if (form != null) {
				// The wait cursor is shown during the save, and the finally block restores the
				// previous cursor whether or not the save fails.
				Avalonia.Input.Cursor previousCursor =
                    form.TopLevelWindow.Cursor;
                form.TopLevelWindow.Cursor = new Avalonia.Input.Cursor(StandardCursorType.Wait);
				try {
					filePath = fileName;
					modelEditor.CommitChanges();
					SaveToFile(fileName);
					commandEditor.MarkAsSaved();
					simulation.DisableCancel();
					lastFileSavedPath = fileName;
					// assign the new title of the form
					Avalonia.Controls.Window window = form.TopLevelWindow as Avalonia.Controls.Window;
					if (window != null)
						window.Title = ProjectTitle();
				} catch (Exception e) {
					form.ShowPopup((p)=>
					{
						MessageControl control = new MessageControl(e.Message);
						control.ApplyTopLevelBackground(form.MainDiagram.GetControl());
						control.Confirmed += (sender, args)=>
						{
							p.SetShown(false);
						};
						p.SetContent(control);
					});
				} finally {
                    form.TopLevelWindow.Cursor = previousCursor;
				}
			}
		}

		// Save the project to the specified stream
		private async Task SaveToStream (Stream fileStream, string fileName)
		{
			if (form != null) {
				Avalonia.Input.Cursor previousCursor =
                    form.TopLevelWindow.Cursor;
                form.TopLevelWindow.Cursor = new Avalonia.Input.Cursor(StandardCursorType.Wait);
				try {
					filePath = fileName;
					modelEditor.CommitChanges();
					await WriteFileStream (fileStream);
					commandEditor.MarkAsSaved();
					simulation.DisableCancel();
					lastFileSavedPath = fileName;
					// assign the new title of the form
					Avalonia.Controls.Window window = form.TopLevelWindow as Avalonia.Controls.Window;
					if (window != null)
						window.Title = ProjectTitle();
				} catch (Exception e) {
					form.ShowPopup((p)=>
					{
						MessageControl control = new MessageControl(e.Message);
						control.ApplyTopLevelBackground(form.MainDiagram.GetControl());
						control.Confirmed += (sender, args)=>
						{
							p.SetShown(false);
						};
						p.SetContent(control);
					});
				} finally {
                    form.TopLevelWindow.Cursor = previousCursor;
				}
			}
		}

		// Write the compressed project to the specified stream
		private async Task WriteFileStream (Stream fileStream)
		{
			bool containsExternalFiles = exportOptions.Model() == null || !exportOptions.Model().IsBuiltin();
			bool hasExternalModules = false;
			using (MemoryStream memFileStream = new MemoryStream ()) {
				// Projects are serialized uncompressed into memory first, then gzip-compressed
				// into the target stream. The cast to int means a serialized size above
				// int.MaxValue would not fit.
				int fileSize = (int) model.SaveToStream (memFileStream, containsExternalFiles, out hasExternalModules);
				// GetBuffer returns the whole underlying array, which is usually longer than the
				// written data, so only the first fileSize bytes returned by SaveToStream are
				// compressed.
				byte[] fileContent = memFileStream.GetBuffer ();
				await GzipFile.CompressAsync (fileStream, fileContent, 0, fileSize);
			}
			if (hasExternalModules) {
				form.ShowPopup ((p) => {
					MessageControl control = new MessageControl(unsavedEquations);
					control.ApplyTopLevelBackground(form.MainDiagram.GetControl());
					control.Confirmed += (sender, e) => {
						p.SetShown(false);
					};
					p.SetContent(control);
				});
			}
		}

		// Ask the user whether to save the modified project before opening another one.
		private void AskSaveBeforeOpen (Action<bool> callback)
		{
			bool requestForSave = commandEditor.HasAnyModification ();
			if (requestForSave) {
				form.ShowPopup ((p) => {
					YesNoControl control = new YesNoControl(saveBeforeOpen);
					control.InheritBackground(form.MainDiagram.GetControl());
					control.NoClicked += (sender, e) => {
						p.SetShown(false);
						callback (true);
					};
					control.YesClicked += async (sender, e) => {
						p.SetShown(false);
						await SaveAsync ();
						// The callback receives false while modifications remain, for example when
						// the save failed or the picker was cancelled, so opening another file
						// does not discard unsaved work.
						callback (!commandEditor.HasAnyModification ());
					};
					p.SetContent(control);
				});
			} else {
				callback (true);
			}
		}

		/// <summary>
		/// Open a file.
		/// </summary>
		public void Open()
		{
			if (form != null) 
			{
				AskSaveBeforeOpen (OnOpenConfirmed);
			}
		}

		// Invoked when the user may proceed with opening a file
		private void OnOpenConfirmed (bool flag)
		{
			if (flag) {
				// As in SaveAs, the task ends at the first await in OpenWithPicker, so the file is
				// opened after this method returns, and exceptions there are not observed by this
				// task.
				Task task = new Task(OpenWithPicker);
				task.RunSynchronously();
			}
		}

		// Open the file chosen in the picker
		private async void OpenWithPicker ()
		{
			var storageProvider = 
				form.TopLevelWindow.StorageProvider;

			var fileType1 = new FilePickerFileType(fileName)
			{
				Patterns = new[] { filePattern },
				MimeTypes = new[] { "application/octet-stream" },
				AppleUniformTypeIdentifiers = new[] { "public.data" }
			};
			var files = await storageProvider.OpenFilePickerAsync(
				new FilePickerOpenOptions {
					Title = openText,
					FileTypeFilter = new[] { fileType1 }
				});
			if (files.Count > 0) {
				using (var fileStream = await files [0].OpenReadAsync ()) {
					await OpenFromFileStream (fileStream, files [0].Path.LocalPath);
				}
			}
		}

		/// <summary>
		/// Open the project given by the arguments. Without files the diagrams
		/// are reset, a single file is opened, and for more files the user
		/// is told that there are too many input files.
		/// </summary>
		public void OpenFromArgs(string[] fileNames)
		{
			if (fileNames.Length == 0)
			{
				// A new project starts with three diagram pages, and the first tab is selected.
				form.SecondaryDiagram.CreateNewDiagram();
				form.SecondaryDiagram.CreateNewDiagram();
				form.SecondaryDiagram.CreateNewDiagram();
				((ControlAdapter)form.SecondaryDiagram).SetSelectedIndex(0);
				form.SecondaryDiagram.Update();
                form.Simulation.Refresh();
				return;
			}
			if (fileNames.Length == 1)
			{
				OpenFile(fileNames[0]);
				return;
			}
			form.ShowPopup((p)=>
			{
				MessageControl control = new MessageControl(tooManyInputFilesText);
				control.ApplyTopLevelBackground(form.MainDiagram.GetControl());
				control.Confirmed += (sender, e)=>
				{
					p.SetShown(false);
				};
				p.SetContent(control);
			});
		}

		/// <summary>
		/// Open the specified file. It handles any unhandled exception 
		/// occurred so far, or asks the user if he/she trusts the
		/// external modules (libraries and functions) being saved
		/// within the project. If the user doesn't trust them, then we will create a new file.
		/// </summary>
		public void OpenFile(string fileName)
		{
			if (form != null) 
			{
				Avalonia.Input.Cursor previousCursor = form.TopLevelWindow.Cursor;
                form.TopLevelWindow.Cursor = new Avalonia.Input.Cursor(StandardCursorType.Wait);
				try {
					// reinitialize, because the project will be released
					commandEditor.BeginUpdate ();
					ReleaseProject ();
					commandEditor.Refresh ();
					UpdateForm ();
					// open
					OpenFileFromPath (fileName);
					commandEditor.EndUpdate ();
					commandEditor.Refresh ();
					modelEditor.ResetTab ();
					modelEditor.SetSelectedIndex (SelectedTabIndex ());
					// update the model
					modelEditor.Update()	;
					// set the file name as initial
					lastFileSavedPath = fileName;
					// filePath is cleared even though the file was just opened, so the next Save
					// goes through the picker and never overwrites the opened file without asking;
					// lastFileSavedPath still records where it came from.
					filePath = "";
					// assign the new title of the form
					Avalonia.Controls.Window window = form.TopLevelWindow as Avalonia.Controls.Window;
					if (window != null)
						window.Title = ProjectTitle ();
					// External modules inside an opened project must be confirmed by the user;
					// answering No discards the loaded project and starts a new one.
					if (HasExternalModules ()) {
						form.ShowPopup ((p) => {
							YesNoControl control = new YesNoControl (doYouTrustExternalModulesText);
							control.InheritBackground (form.MainDiagram.GetControl ());
							control.NoClicked += (sender, e) => {
								p.SetShown (false);
								CreateNewFile ();
							};
							control.YesClicked += (sender, e) => {
								p.SetShown (false);
							};
							p.SetContent (control);
						});
					}
				} catch (Exception e) {
					// The released project is not left under the old file's name: a new one
					// takes its place, and the editor records edits again.
					commandEditor.EndUpdate ();
					CreateNewFile ();
					form.ShowPopup ((p) => {
						MessageControl control = new MessageControl (e.Message);
						control.ApplyTopLevelBackground (form.MainDiagram.GetControl ());
						control.Confirmed += (sender, args) => {
							p.SetShown (false);
						};
						p.SetContent (control);
					});
				} finally {
                    form.TopLevelWindow.Cursor = previousCursor;
				}
			}
		}

		// Open file from the specified stream
		private async Task OpenFromFileStream (Stream fileStream, string fileName)
		{
			if (form != null) {
				Avalonia.Input.Cursor previousCursor =
                    form.TopLevelWindow.Cursor;
                form.TopLevelWindow.Cursor = new Avalonia.Input.Cursor(StandardCursorType.Wait);
				try {
					// reinitialize, because the project will be released
					commandEditor.BeginUpdate ();
					ReleaseProject ();
					commandEditor.Refresh ();
					UpdateForm ();
					// open
					await OpenFileFromStream (fileStream);
					commandEditor.EndUpdate ();
					commandEditor.Refresh ();
					modelEditor.ResetTab ();
					modelEditor.SetSelectedIndex (SelectedTabIndex ());
					// update the model
					modelEditor.Update()	;
					// set the file name as initial
					lastFileSavedPath = fileName;
					filePath = "";
					// assign the new title of the form
					Avalonia.Controls.Window window = 
						form.TopLevelWindow as Avalonia.Controls.Window;
					if (window != null)
						window.Title = ProjectTitle ();
					if (HasExternalModules ()) {
						form.ShowPopup ((p) => {
							YesNoControl control = new YesNoControl (doYouTrustExternalModulesText);
							control.InheritBackground (form.MainDiagram.GetControl ());
							control.NoClicked += (sender, e) => {
								p.SetShown (false);
								CreateNewFile ();
							};
							control.YesClicked += (sender, e) => {
								p.SetShown (false);
							};
							p.SetContent (control);
						});
					}
				} catch (Exception e) {
					// The released project is not left under the old file's name: a new one
					// takes its place, and the editor records edits again.
					commandEditor.EndUpdate ();
					CreateNewFile ();
					form.ShowPopup ((p) => {
						MessageControl control = new MessageControl (e.Message);
						control.ApplyTopLevelBackground (form.MainDiagram.GetControl ());
						control.Confirmed += (sender, args) => {
							p.SetShown (false);
						};
						p.SetContent (control);
					});
				} finally {
                    form.TopLevelWindow.Cursor = previousCursor;
				}
			}
		}

		// Release the project
		private void ReleaseProject()
		{
			// Selecting the first tab before release keeps the selection off tabs whose objects
			// are about to be disposed.
			if (((ItemsControl)modelEditor.GetControl()).Items.Count > 0)
			{
				modelEditor.SetSelectedIndex(0);
			}
			// Undo batching and history listeners are turned off while objects are removed, so the
			// teardown does not appear in the undo history. The finally block turns them back on
			// even if a removal throws.
			commandEditor.BeginUpdate();
			((UndoBatch)model.History().Batch()).Suspend();
			model.History().Listeners().Handlers().Disable();
			try
			{
				simulation.ResetModel();
				simulation.CancelRun();
				int i;
				// Items are removed from the end towards the start, so RemoveAt never shifts an
				// index that is still to be visited.
				for (i = model.RespondingEquations().Count - 1; i >= 0; i--)
				{
					DiagramItem obj = model.RespondingEquations().Get(i);
					obj.RemoveFromModel();
					model.RespondingEquations().RemoveAt(i);
					obj.Dispose();
				}
				for (i = model.LibraryObjects().Count - 1; i >= 0; i--)
				{
					DiagramList obj = model.LibraryObjects().GetItem(i);
					model.LibraryObjects().RemoveAt(i);
					obj.Dispose();
				}
				model.RequestedObjects().Clear();
				model.SetSubdomainsXml("");
				model.BuiltinObjects().Clear();
			}
			finally
			{
				model.History().Listeners().Handlers().Enable();
				((UndoBatch)model.History().Batch()).Resume();
				commandEditor.EndUpdate();
			}
		}

		// Ask the user whether to save the modified project before the window closes
		private void HandleFormClosing(object sender, CancelEventArgs e)
		{
			if (commandEditor.HasAnyModification())
			{
				e.Cancel = true;
				form.ShowPopup((p)=>
				{
					YesNoControl control = new YesNoControl(saveBeforeClose);
					control.InheritBackground(form.MainDiagram.GetControl());
					control.NoClicked += (sender2, e2)=>
					{
						p.SetShown(false);
						CloseWindow();
					};
					control.YesClicked += async (sender2, e2)=>
					{
						p.SetShown(false);
						await SaveAsync();
						// Posted, so that a picker window, from whose close the save goes on here, is closed
						// before the main one: left open, it would cancel the shutdown on the main one's close.
						if (!commandEditor.HasAnyModification()) Avalonia.Threading.Dispatcher.UIThread.Post(CloseWindow);
					};
					p.SetContent(control);
				});
			}
		}

		// Close the window without asking again
		private void CloseWindow()
		{
			form.RemoveClosing(HandleFormClosing);
			((Avalonia.Controls.Window)form.TopLevelWindow).Close();
		}

		// Update the form
		private void UpdateForm()
		{
			form.MainDiagram.Update();
		}

		// Handle the event
		private void HandleFormChanged(object sender, ModelChangedArgs e)
		{
			Avalonia.Controls.Window window = 
				form.TopLevelWindow as Avalonia.Controls.Window;
			if (window != null)
				window.Title = ProjectTitle ();
		}

		// Get a selected tab index or -1 if nothing selected
		private int SelectedTabIndex()
		{
			// Tab 0 exists only when the model has library objects; -1 selects nothing.
			if (model.LibraryObjects().Count > 0)
				return 0;
			return -1;
		}

		// Project title
		private string ProjectTitle()
		{
			// For example title "Queue" with filePath "q.qualeto" gives "Queue [q.qualeto] -
			// RenreNex"; with an empty filePath the bracketed part is left out.
			string form = model.Info().Title();
			if (filePath != "")
				form = form + " [" + filePath + "]";
			return form + " - " + ApplicationTitle();
		}

		// Make the model of a new project
		private void CreateInitialModel()
		{
			form.CreateInitialModel();
		}

		// Whether the project names external modules
		private bool HasExternalModules()
		{
			return model.RequestedObjects().Count > 0;
		}

		/// <summary>
		/// The path of the saved project file, which the run and the export resolve the
		/// project's references against; the user is asked to save the project first when needed.
		/// </summary>
		public Task<string> SelectFolderAsync()
		{
			return GetSavePathAsync();
		}

		// Application title
		private string ApplicationTitle()
		{
			return "RenreNex";
		}

		// Get the file name
		private string FileName()
		{
			// A file name suggested from the model name: every character that is not a word
			// character, whitespace, '-' or '_' becomes '_', runs of '_' collapse into one, and
			// the result is limited to 128 characters. For example "A/B:C" becomes "A_B_C".
			if (String.IsNullOrEmpty (filePath)) {
				string fileName = model.Info().Name();
				fileName = Regex.Replace (fileName, "[^\\w\\s-_]", "_");
				fileName = Regex.Replace (fileName, "[_]+", "_");
				if (fileName.Length > 128) {
					fileName = fileName.Substring (0, 128);
				}
				return fileName;
			} else {
				return filePath;
			}
		}

		// Save project to the specified file
		private void SaveToFile(string fileName)
		{
			// External files are included unless the export options name a model that is built in,
			// so with no model selected the external files are always included.
			bool containsExternalFiles = exportOptions.Model() == null || !exportOptions.Model().IsBuiltin();
			bool hasExternalModules = false;
			using (MemoryStream stream = new MemoryStream ()) {
				int fileSize = (int) model.SaveToStream (stream, containsExternalFiles, out hasExternalModules);
				// GetBuffer may hold unused bytes past the written data; the count from
				// SaveToStream limits compression to the serialized project.
				byte[] fileContent = stream.GetBuffer ();
				GzipFile.CompressToFile (fileName, fileContent, 0, fileSize);
			}
			if (hasExternalModules) {
				form.ShowPopup ((p) => {
					MessageControl control = new MessageControl(unsavedEquations);
					control.ApplyTopLevelBackground(form.MainDiagram.GetControl());
					control.Confirmed += (sender, e) => {
						p.SetShown(false);
					};
					p.SetContent(control);
				});
			}
		}

		// Open project from the specified file
		private void OpenFileFromPath(string fileName)
		{
			using (Stream dataStream = GzipFile.DecompressFile (fileName)) {
				model.OpenFromStream (dataStream);
			}
		}

		// Open project from the specified stream
		private async Task OpenFileFromStream(Stream dataStream)
		{
			using (Stream dataStream2 = await GzipFile.DecompressAsync (dataStream)) {
				model.OpenFromStream (dataStream2);
			}
		}

		/// <summary>
		/// Get the path of the saved project, asking the user to save it when needed.
		/// Returns null within the Web browser or when there is no editor.
		/// </summary>
		public async Task<string> GetSavePathAsync()
		{
			// Browser builds have no file path to return. When the project has changes, or has
			// never been saved, the user is asked through the picker; a cancelled picker returns
			// whatever lastFileSavedPath held before.
			if (OperatingSystem.IsBrowser())
				return null;
			if (commandEditor == null)
				return null;
			if (commandEditor.HasAnyModification()) {
				await SaveAsAsync();
				return lastFileSavedPath;
			}
			if (lastFileSavedPath != null)
				return lastFileSavedPath;
			await SaveAsAsync();
			return lastFileSavedPath;
		}

		// The command for saving the project.
		private class SaveCommandHandler : ICommand
		{
			private ProjectFile file;
			private ProjectEditor editor;

			public SaveCommandHandler(ProjectFile file, ProjectEditor editor)
			{
				this.file = file;
				this.editor = editor;
				editor.AddModificationChanged(HandleEditorChanged);
			}

			public event EventHandler CanExecuteChanged;

			protected virtual void OnCanExecuteChanged(EventArgs e)
			{
				if (CanExecuteChanged != null)
					CanExecuteChanged(this, e);
			}

			public bool CanExecute(object parameter)
			{
				// Saving is enabled only while the editor reports modifications; modification
				// changes in the editor raise CanExecuteChanged so bound controls update.
				return editor.HasAnyModification();
			}

			public void Execute(object parameter)
			{
				file.Save();
			}

			private void HandleEditorChanged(object sender, EventArgs e)
			{
				OnCanExecuteChanged(e);
			}
		}

		// The command for opening a project.
		private class OpenCommandHandler : ICommand
		{
			private ProjectFile file;

			public OpenCommandHandler(ProjectFile file)
			{
				this.file = file;
			}

			public event EventHandler CanExecuteChanged;

			protected virtual void OnCanExecuteChanged(EventArgs e)
			{
				if (CanExecuteChanged != null)
					CanExecuteChanged(this, e);
			}

			public bool CanExecute(object parameter)
			{
				// Opening is always allowed; unsaved changes are handled by the prompt in Open.
				return true;
			}

			public void Execute(object parameter)
			{
				file.Open();
			}
		}
	}
}
