/*
 * Manages one project document in a WPF window: starting a new one, opening it from a path or
 * stream, and saving it to a gzip-compressed file or stream. Every path that replaces the model
 * follows the same order: reset the session, release the model, clear the editor panels, then read
 * or create the model, force the session to execute and refresh it, select the editor and update
 * the window title. Two fields track the file. fileNameValue decides whether Save writes in place,
 * and savedPath records where the project last came from or went to. Save prompts, error messages
 * and the external-module trust question appear as popups on the project form, and the save and
 * open commands wrap Save and Open for UI binding.
 */
using System;
using System.IO;
using System.Resources;
using System.ComponentModel;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using Microsoft.Win32;
using RenreNex.Basis;
using RenreNex.Diagrams;
using RenreNex.UI.Utils;
using App.Layout;
using App.Tree;
using Collections;
using SfmElements;
using Model;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// Represents a project.
	/// </summary>
	public partial class ProjectFile: IDisposable
	{
		/// <summary>
		/// Localized texts shared by all instances and filled once by the static constructor;
		/// GetString returns null for a key absent from the resources.
		/// </summary>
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
		private static string defaultExtWpf;
		private static string filePattern;
		private static string tooManyInputFilesText;
		private static string doYouTrustExternalModulesText;
		
		static ProjectFile()
		{   
    		// The resource manager looks up resources named after this type; the dialogs later use
    		// the "defaultExt.WPF" value rather than "defaultExt".
    		System.Resources.ResourceManager rm = new System.Resources.ResourceManager(
    			typeof(ProjectFile));
				
			saveText = rm.GetString("saveText");
			openText = rm.GetString("openText");
			saveFilter = rm.GetString("saveFilter");
			openFilter = rm.GetString("openFilter");
			saveBeforeOpen = rm.GetString("saveBeforeOpen");
			saveBeforeClose = rm.GetString("saveBeforeClose");
			saveBeforeNew = rm.GetString("saveBeforeNew");
			unsavedEquations = rm.GetString("unsavedEquations");
			fileName = rm.GetString("fileName");
			defaultExt = rm.GetString("defaultExt");		
			defaultExtWpf = rm.GetString("defaultExt.WPF");
			filePattern = rm.GetString("filePattern");		
			tooManyInputFilesText = rm.GetString("tooManyInputFilesText");
			doYouTrustExternalModulesText = rm.GetString("doYouTrustExternalModulesText");
		}

		/// <summary>
		/// Name used for in-place saves and shown in the title; it is empty after New and after any
		/// load, and only a save sets it.
		/// </summary>
		private string fileNameValue = String.Empty;
		private bool disposed;
		private SaveFileDialog saveDlg;
		private OpenFileDialog openDlg;
		private ICommand saveCommand;
		private ICommand openCommand;
		private ProjectForm projectForm;
		private EventHandler projectFormChanged;
		private EventHandler stateChanged;

		/// <summary>
		/// Session whose CanExecute is treated here as the test for pending changes; it gates the
		/// save prompts, the save command and GetSavedPathAsync.
		/// </summary>
		private IProjectSession undoCmd;
		private DiagramCommandSet htmlEditorControl;
		private ProjectSimulation projectSimulation;
		private IModelHost appSettings;
		/// <summary>
		/// Path of the last successful save or load; null after New, and returned by
		/// GetSavedPathAsync.
		/// </summary>
		private string savedPath;

		/// <summary>
		/// Creates a project.
		/// </summary>
		public ProjectFile()
		{
			// Both dialogs start with the localized default name, extension and filter; SaveAs
			// replaces the proposed file name each time it opens the dialog.
			this.saveDlg = new SaveFileDialog();
			this.saveDlg.FileName = fileName;
			this.saveDlg.DefaultExt = defaultExtWpf; // Required file extension 
			this.saveDlg.Filter = saveFilter;

			this.openDlg = new OpenFileDialog();
			this.openDlg.FileName = fileName;
			this.openDlg.DefaultExt = defaultExtWpf; // Required file extension 
			this.openDlg.Filter = openFilter; 
		}
		
		/// <summary>
		/// Releases the current project.
		/// </summary>
		public void Dispose()
		{
			// The flag makes repeated calls harmless: Dispose(bool) runs at most once.
			if (!this.disposed) 
			{
				this.Dispose(true);
				this.disposed = true;
			}
		}
		
		/// <summary>
		/// Releases the current project.
		/// </summary>
		/// <param name="disposing">Flag: whether the project must be disposed.</param>
		protected virtual void Dispose(bool disposing) 
		{
		}

		/// <summary>
		/// Gets the command saving the project.
		/// </summary>
		public ICommand SaveCommand
		{
			get 
			{
				return this.saveCommand;
			}
		}
		
		/// <summary>
		/// Gets the command opening the project.
		/// </summary>
		public ICommand OpenCommand 
		{
			get 
			{
				return this.openCommand;
			}
		}

		private void InitCommands()
		{
			// The save command subscribes to the session in its constructor, so undoCmd must be
			// set before this runs.
			this.saveCommand = new ProjectSaveCommand(this, this.undoCmd);
			this.openCommand = new ProjectOpenCommand(this);
		}

		private void FreeCommands()
		{
			this.saveCommand = null;
			this.openCommand = null;
		}

		/// <summary>
		/// Gets or sets the project form.
		/// </summary>
		public ProjectForm Form
		{
			get
			{
				return this.projectForm;
			}
			set
			{
				// Only a different reference triggers the changing and changed notifications, so
				// reassigning the current form raises neither.
				if (this.projectForm != value)
				{
					this.OnFormChanging(EventArgs.Empty);
					this.projectForm = value;
					this.OnFormChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Occurs when the project form is changed.
		/// </summary>
		public event EventHandler FormChanged
		{
			add
			{
				// Locking on the instance serializes concurrent subscribe and unsubscribe calls
				// that rewrite the same delegate field.
				lock (this)
				{
					this.projectFormChanged =
						(EventHandler)EventHandler.Combine(this.projectFormChanged, value);
				}
			}
			remove
			{
				lock (this)
				{
					this.projectFormChanged =
						(EventHandler)EventHandler.Remove(this.projectFormChanged, value);
				}
			}
		}
		
		/// <summary>
		/// Occurs when the state is changed.
		/// </summary>
		public event EventHandler StateChanged
		{
			add
			{
				lock (this)
				{
					this.stateChanged =
						(EventHandler)EventHandler.Combine(this.stateChanged, value);
				}
			}
			remove
			{
				lock (this)
				{
					this.stateChanged =
						(EventHandler)EventHandler.Remove(this.stateChanged, value);
				}
			}
		}

		/// <summary>
		/// Creates a new project.
		/// </summary>
		public void RequestNew()
		{
			if (this.projectForm != null)
			{
				// True means the session still has changes, so the user is asked first; otherwise
				// the project is replaced at once.
				bool isChecked = this.undoCmd.CanExecute();
				if (isChecked)
				{
					this.projectForm.ShowPopup(popup =>
						{
							YesNoControl control = new YesNoControl(saveBeforeNew);
							control.InheritBackground(this.projectForm.Diagram().Host());
							control.AddNoHandler(delegate(object obj, EventArgs e) 
							{
								popup.IsShown = false;
								this.NewWithoutSaving();
							});
							// Yes saves first and starts the new project only if the session
							// reports nothing pending afterwards, so cancelling the Save As dialog
							// keeps the current project.
							control.AddYesHandler(delegate(object obj, EventArgs e)
							{
								popup.IsShown = false;
								this.Save();
								isChecked = this.undoCmd.CanExecute();
								if (!isChecked)
								{
									this.NewWithoutSaving();
								}
							});
							popup.Content = control;
						});
				}
				else
				{
					this.NewWithoutSaving();
				}
			}
		}

		/// <summary>
		/// Creates a new project without saving the previous.
		/// </summary>
		private void NewWithoutSaving()
		{
			// The session is reset before the old model is released and the panels are cleared,
			// and ForceExecute and Refresh run only after CreateModel has built the new model.
			this.undoCmd.Reset();
			this.ReleaseModel();
			this.undoCmd.Refresh();
			this.ClearEditor();
			this.CreateModel();
			this.undoCmd.ForceExecute();
			this.undoCmd.Refresh();
			this.htmlEditorControl.UpdateView();
            // Selects the first editor when the model has library objects, else passes -1.
            htmlEditorControl.SelectedIndex = this.ContentFileIndex();
			this.htmlEditorControl.SelectCurrentEditor();
			// Clearing both names makes the next Save go through Save As and removes the bracketed
			// file name from the title.
			this.savedPath = null;
			this.fileNameValue = "";
			Window window1 = this.projectForm.Window();
			if (window1 != null)
			{
				window1.Title = this.ProjectTitle();
			}
		}
		
		/// <summary>
		/// Saves the current project in the existing file or calls the method SaveAs() if such a file does not exist.
		/// </summary>
		/// <seealso cref="SaveAs"/>
		public void Save()
		{
			if (this.projectForm != null)
			{
				string fileNameLocal = this.fileNameValue;
				// Only a remembered name ending in ".qualeto" (any case) is saved in place; an
				// empty name after New or Open, or any other extension, goes through the Save As
				// dialog.
				if (fileNameLocal.ToLower().EndsWith(".qualeto"))
				{
					this.SaveFile(fileNameLocal);
				}
				else
				{
					this.SaveAs();
				}
			}
		}

		/// <summary>
		/// Saves the current project in the existing file or calls the method SaveAsAsync() if such a file does not exist.
		/// </summary>
		/// <seealso cref="SaveAsAsync"/>
		public async Task SaveAsync()
		{
			if (this.projectForm != null)
			{
				string fileNameLocal = this.fileNameValue;
				// Same in-place rule as Save; only the dialog branch is awaited.
				if (fileNameLocal.ToLower().EndsWith(".qualeto"))
				{
					this.SaveFile(fileNameLocal);
				}
				else
				{
					await this.SaveAsAsync();
				}
			}
		}

		/// <summary>
		/// Saves the current project in a file.
		/// </summary>
		public void SaveAs()
		{
			if (this.projectForm != null)
			{
				// Proposes the current file name or, when there is none, one derived from the
				// model name.
				string f = this.ProjectFileName();
				this.saveDlg.FileName = f;
				bool? b = this.saveDlg.ShowDialog();
				// A cancelled or closed dialog yields false or null, and both leave the project
				// unsaved.
				if (b ?? false)
				{
					f = this.saveDlg.FileName;
					this.SaveFile(f);
				}
			}
		}

		/// <summary>
		/// Saves the current project in a file.
		/// </summary>
		public async Task SaveAsAsync()
		{
			// Runs SaveAs, dialog included, before the returned task completes.
			this.SaveAs();
		}

		/// <summary>
		/// Saves the current project in the specified file.
		/// </summary>
		/// <param name="fileName">The project file name.</param>
		private void SaveFile(string fileName)
		{
			if (this.projectForm != null)
			{
				// The previous cursor is restored in finally whether the write succeeds or fails.
				Cursor previousCursor = this.projectForm.Window().Cursor;
				this.projectForm.Window().Cursor = Cursors.Wait;

				try
				{
					// Assigned before writing, so a failed write still leaves the new name for the
					// next Save, while savedPath and the title keep their old values.
					this.fileNameValue = fileName;
					this.htmlEditorControl.PrepareBeforeWrite();
					this.SaveAsIvmFile(fileName);
					// The session is marked unchecked and the simulation unlocked only after a
					// successful write; an exception skips these steps and shows its message in a
					// popup.
					this.undoCmd.MakeUnchecked();
					this.projectSimulation.UnlockSimulation();
					this.savedPath = fileName;
					Window window1 = this.projectForm.Window();
					if (window1 != null)
					{
						window1.Title = this.ProjectTitle();
					}
				}
				catch (Exception ex)
				{
					this.projectForm.ShowPopup(popup =>
						{
							MessageControl control = new MessageControl(ex.Message);
							control.CopyBackground(this.projectForm.Diagram().Host());
							control.Confirmed += delegate(object obj, EventArgs e) 
							{
								popup.IsShown = false;
							};
							popup.Content = control;
						});
				}
				finally
				{
					this.projectForm.Window().Cursor = previousCursor;
				}
			}
		}

		/// <summary>
		/// Saves the current project in the specified stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="name">The project file name.</param>
		private async Task SaveToStreamAsync(Stream stream, string name)
		{
			if (this.projectForm != null)
			{
				Cursor previousCursor = this.projectForm.Window().Cursor;
				this.projectForm.Window().Cursor = Cursors.Wait;

				try
				{
					// Mirrors SaveFile, but the name only labels the project; the data goes to the
					// stream the caller supplies.
					this.fileNameValue = name;
					this.htmlEditorControl.PrepareBeforeWrite();
					await this.WriteToStreamAsync(stream);
					this.undoCmd.MakeUnchecked();
					this.projectSimulation.UnlockSimulation();
					this.savedPath = name;
					Window window1 = this.projectForm.Window();
					if (window1 != null)
					{
						window1.Title = this.ProjectTitle();
					}
				}
				catch (Exception ex)
				{
					this.projectForm.ShowPopup(popup =>
						{
							MessageControl control = new MessageControl(ex.Message);
							control.CopyBackground(this.projectForm.Diagram().Host());
							control.Confirmed += delegate(object obj, EventArgs e) 
							{
								popup.IsShown = false;
							};
							popup.Content = control;
						});
				}
				finally
				{
					this.projectForm.Window().Cursor = previousCursor;
				}
			}
		}

		private void SaveAsIvmFile(string f)
		{
			// Libraries are written unless current settings exist and report themselves built-in.
			bool writeLibs = this.appSettings.GetCurrent() == null || !this.appSettings.GetCurrent().IsBuiltin();
			bool librariesWritable = false;
			// The model is serialized into memory first; GetBuffer can return more bytes than were
			// written, so only the first count bytes are compressed into the file.
			using (MemoryStream stream = new MemoryStream())
			{
				var count = this.model.SaveToStream(stream, writeLibs, out librariesWritable);
				byte[] buffer = stream.GetBuffer();
				GZipHelper.Compress(f, buffer, 0, (int)count);	
			}
			// The flag reported by the model raises the unsaved-equations notice after the file
			// has already been written.
			if (librariesWritable)
			{
				this.projectForm.ShowPopup(popup =>
					{
						MessageControl control = new MessageControl(unsavedEquations);
						control.CopyBackground(this.projectForm.Diagram().Host());
						control.Confirmed += delegate(object obj, EventArgs e) 
						{
							popup.IsShown = false;
						};
						popup.Content = control;
					});
			}
		}

		private async Task WriteToStreamAsync(Stream stream)
		{
			// External modules are written as in SaveAsIvmFile, unless current settings exist and
			// ask to ignore them.
			bool writeLibs = this.appSettings.GetCurrent() == null || !this.appSettings.GetCurrent().IsBuiltin();
			bool librariesWritable = false;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// Same buffering as SaveAsIvmFile, with the compressed bytes going to the given
				// stream instead of a file.
				var count = this.model.SaveToStream(memoryStream, writeLibs, out librariesWritable);
				byte[] buffer = memoryStream.GetBuffer();
				await GZipHelper.CompressAsync(stream, buffer, 0, (int)count);
			}
			if (librariesWritable)
			{
				this.projectForm.ShowPopup(popup =>
					{
						MessageControl control = new MessageControl(unsavedEquations);
						control.CopyBackground(this.projectForm.Diagram().Host());
						control.Confirmed += delegate(object obj, EventArgs e) 
						{
							popup.IsShown = false;
						};
						popup.Content = control;
					});
			}
		}

		private void LoadIvmFile(string f)
		{
			// The file is decompressed into a stream that the model reads; the using block
			// disposes it once reading ends.
			using (Stream stream = GZipHelper.DecompressFile(f))
			{
				this.model.OpenFromStream(stream);
			}
		}

		private async Task ReadFromStreamAsync(Stream stream)
		{
			using (Stream stream1 = await GZipHelper.DecompressAsync(stream))
			{
				this.model.OpenFromStream(stream1);
			}
		}

		private async Task OpenFromStreamAsync(Stream stream, string name)
		{
			if (this.projectForm == null)
			{
				return;
			}
			// The window may be null here, so the cursor is changed and restored only when a
			// window exists.
			Cursor previousCursor = null;
			if (this.projectForm.Window() != null) 
			{
				previousCursor = this.projectForm.Window().Cursor;
				this.projectForm.Window().Cursor = Cursors.Wait;
			}
			try
			{
				this.undoCmd.Reset();
				this.ReleaseModel();
				this.undoCmd.Refresh();
				this.ClearEditor();
				await this.ReadFromStreamAsync(stream);
				this.undoCmd.ForceExecute();
				this.undoCmd.Refresh();
				this.htmlEditorControl.UpdateView();
                htmlEditorControl.SelectedIndex = this.ContentFileIndex();
				this.htmlEditorControl.SelectCurrentEditor();
				// The name becomes savedPath but fileNameValue is cleared, so a later Save still
				// asks for a file.
				this.savedPath = name;
				this.fileNameValue = "";
				Window window1 = this.projectForm.Window();
				if (window1 != null)
				{
					window1.Title = this.ProjectTitle();
				}
				// If the loaded model uses external modules, No discards it by starting a new
				// project, while Yes keeps it.
				if (this.HasExternalModules())
				{
					this.projectForm.ShowPopup(popup => {
							YesNoControl control = new YesNoControl(doYouTrustExternalModulesText);
							control.InheritBackground(this.projectForm.Diagram().Host());
							control.AddNoHandler(delegate(object obj, EventArgs e) 
							{
								popup.IsShown = false;
								this.NewWithoutSaving();
							});
							control.AddYesHandler(delegate(object obj, EventArgs e) 
							{
								popup.IsShown = false;
							});
							popup.Content = control;						
						});
				}
			}
			catch (Exception ex)
			{
				this.projectForm.ShowPopup(popup =>
					{
						MessageControl control = new MessageControl(ex.Message);
						control.CopyBackground(this.projectForm.Diagram().Host());
						control.Confirmed += delegate(object obj, EventArgs e) 
						{
							popup.IsShown = false;
						};
						popup.Content = control;
					});
			}
			finally
			{
				if (this.projectForm.Window() != null)
				{
					this.projectForm.Window().Cursor = previousCursor;
				}
			}
		}
		
		/// <summary>
		/// Returns the path where the project is saved, saving it before if needed.
		/// </summary>
		public async Task<string> GetSavedPathAsync()
		{
			// Without a session there is nothing to check, so null is returned.
			if (this.undoCmd == null) return null;
			// With changes pending, the project is saved first; if the user cancels the dialog,
			// the previous savedPath, possibly null, is returned.
			if (this.undoCmd.CanExecute())
			{
				await this.SaveAsAsync();
				return this.savedPath;
			}
			// Nothing pending and the path already known from a save or load: it is returned
			// without a dialog.
			if (this.savedPath != null)
			{
				return this.savedPath;
			}
			await this.SaveAsAsync();
			return this.savedPath;
		}

		/// <summary>
		/// Opens the project.
		/// </summary>
		public void Open()
		{
			if (this.projectForm != null)
			{
				// The open dialog appears only when the handler receives true: nothing was
				// pending, the user declined to save, or the save cleared the pending state.
				this.OpenAndSaveProjectFile(result => this.OpenWithoutSaving(result));
			}
		}
		
		/// <summary>
		/// Opens the project from the specified files.
		/// </summary>
		/// <param name="files">The project files.</param>
		public void OpenFiles(string[] files)
		{
			// No files starts an empty project with three new pages on the secondary diagram and
			// selects the first page; one file is loaded; more than one shows an error box
			// captioned with the open text.
			if (files.Length == 0)
			{
				this.projectForm.SecondaryDiagram.NewPage();
				this.projectForm.SecondaryDiagram.NewPage();
				this.projectForm.SecondaryDiagram.NewPage();
                projectForm.SecondaryDiagram.SelectedIndex = 0;
				this.projectForm.SecondaryDiagram.SelectCurrentEditor();
				((IProjectSession)this.projectForm.Content).Refresh();
			}
			else if (files.Length == 1)
			{
				this.LoadFromPath(files[0]);
			}
			else
			{
				MessageBoxButton bus1 = MessageBoxButton.OK;
				MessageBoxImage bis1 = MessageBoxImage.Error;
				MessageBox.Show(tooManyInputFilesText, openText, bus1, bis1);
			}
		}

		/// <summary>
		/// Opens the project from the specified file.
		/// </summary>
		public void LoadFromPath(string fileName)
		{
			if (this.projectForm != null)
			{			
				Cursor previousCursor = this.projectForm.Window().Cursor;
				this.projectForm.Window().Cursor = Cursors.Wait;	

				try
				{
					// Same order as NewWithoutSaving, but the model is read from the compressed
					// file instead of created; any exception ends in an error popup, and the
					// cursor is restored.
					this.undoCmd.Reset();
					this.ReleaseModel();
					this.undoCmd.Refresh();
					this.ClearEditor();
					this.LoadIvmFile(fileName);
					this.undoCmd.ForceExecute();
					this.undoCmd.Refresh();
					this.htmlEditorControl.UpdateView();
                    htmlEditorControl.SelectedIndex = this.ContentFileIndex();
					this.htmlEditorControl.SelectCurrentEditor();
					this.savedPath = fileName;
					this.fileNameValue = "";
					Window window1 = this.projectForm.Window();
					if (window1 != null)
					{
						window1.Title = this.ProjectTitle();
					}
					if (this.HasExternalModules())
					{
						this.projectForm.ShowPopup(popup => {
								YesNoControl control = new YesNoControl(doYouTrustExternalModulesText);
								control.InheritBackground(this.projectForm.Diagram().Host());
								control.AddNoHandler(delegate(object obj, EventArgs e) 
								{
									popup.IsShown = false;
									this.NewWithoutSaving();
								});
								control.AddYesHandler(delegate(object obj, EventArgs e) 
								{
									popup.IsShown = false;
								});
								popup.Content = control;						
							});
					}
				}
				catch (Exception ex)
				{
					this.projectForm.ShowPopup(popup =>
						{
							MessageControl control = new MessageControl(ex.Message);
							control.CopyBackground(this.projectForm.Diagram().Host());
							control.Confirmed += delegate(object obj, EventArgs e) 
							{
								popup.IsShown = false;
							};
							popup.Content = control;
						});
				}
				finally
				{
					this.projectForm.Window().Cursor = previousCursor;
				}
			}				
		}

		/// <summary>
		/// Empties the form's panel manager before the model is replaced.
		/// </summary>
		private void ClearEditor()
		{
			this.projectForm.PanelManager().Clear();
		}

		/// <summary>
		/// Rebuilds the window title whenever the model reports a change.
		/// </summary>
		private void OnModelChanged(object sender, ModelChangedArgs e)
		{
			Window window1 = this.projectForm.Window();
			if (window1 != null)
			{
				window1.Title = this.ProjectTitle();
			}
		}

		/// <summary>
		/// Returns 0 when the model has any library objects and -1 otherwise; an empty library list
		/// gives -1.
		/// </summary>
		private int ContentFileIndex()
		{
			if (this.model.LibraryObjects().Count > 0) 
			{
				return 0;				
			}
			else
			{
				return -1;
			}
		}

		private string ProjectTitle()
		{
			string title = this.model.Info().Title();
			// Example: title "Model" with file "x.qualeto" gives "Model [x.qualeto] - RenreNex";
			// with no file name it gives "Model - RenreNex".
			if (this.fileNameValue != "") 
			{
				title += " [" + this.fileNameValue + "]";
			}
			return title + " - " + this.ProgramVendor();
		}

		/// <summary>
		/// Constant vendor name appended to every window title.
		/// </summary>
		private string ProgramVendor()
		{
			return "RenreNex";
		}
				
		/// <summary>
		/// Reuses the current file name if there is one. Otherwise it cleans the model name:
		/// disallowed characters become underscores, runs of underscores shrink to one, and the
		/// result is cut to 128 characters. For example, 'a??b' becomes 'a__b' and then 'a_b'.
		/// </summary>
		private string ProjectFileName()
		{
			if (String.IsNullOrEmpty(this.fileNameValue)) {
				var name = this.model.Info().Name();
				name = Regex.Replace(name, @"[^\w\s-_]", "_");
				name = Regex.Replace(name, @"[_]+", "_");
				if(name.Length > 128)
				{
					name = name.Substring(0, 128);
				}	
				return name;
			} else {
				return this.fileNameValue;
			}
		}

		/// <summary>
		/// Calls the handler with true to go ahead or false to stop; Yes saves and passes true only
		/// if the session no longer reports pending changes.
		/// </summary>
		private void OpenAndSaveProjectFile(Action<bool> completionHandler)
		{
			if (this.undoCmd.CanExecute())
			{
				this.projectForm.ShowPopup(popup =>
					{
						YesNoControl control = new YesNoControl(saveBeforeOpen);
						control.InheritBackground(this.projectForm.Diagram().Host());
						control.AddNoHandler(delegate(object obj, EventArgs e)
						{
							popup.IsShown = false;
							completionHandler(true);
						});
						control.AddYesHandler(delegate(object obj, EventArgs e)
						{
							popup.IsShown = false;
							this.Save();
							completionHandler(!this.undoCmd.CanExecute());
						});
						popup.Content = control;
					});
			}
			else
			{
				completionHandler(true);
			}
		}

		private void OpenWithoutSaving(bool result)
		{
			if (result)
			{
				// Nothing is loaded when the handler received false or the dialog is cancelled.
				Nullable<bool> b = this.openDlg.ShowDialog();
				if (b ?? false)
				{
					string frm = this.openDlg.FileName;
					this.LoadFromPath(frm);	
				}
			}
		}

		/// <summary>
		/// Connects the session to WPF commanding: the command is enabled while the session can
		/// execute, and session changes are relayed as CanExecuteChanged so bound controls re-query
		/// it.
		/// </summary>
		private class ProjectSaveCommand : ICommand
		{
			private ProjectFile project;
			private IProjectSession session;

			public ProjectSaveCommand(ProjectFile project, IProjectSession session)
			{
				this.project = project;
				this.session = session;
				// Every session change is forwarded from here, so the session must not be null
				// when the command is built.
				session.AddChangedHandler(new EventHandler(this.OnSessionChanged));
			}

			public event EventHandler CanExecuteChanged;

			protected virtual void OnCanExecuteChanged(EventArgs e)
			{
				if (this.CanExecuteChanged != null)
				{
					this.CanExecuteChanged(this, e);
				}
			}

			public bool CanExecute(object parameter)
			{
				return this.session.CanExecute();
			}

			public void Execute(object parameter)
			{
				this.project.Save();
			}

			private void OnSessionChanged(object sender, EventArgs e)
			{
				this.OnCanExecuteChanged(e);
			}
		}

		/// <summary>
		/// Always executable; Execute goes through Open, which handles the save prompt before
		/// showing the file dialog.
		/// </summary>
		private class ProjectOpenCommand : ICommand
		{
			private ProjectFile project;

			public ProjectOpenCommand(ProjectFile project)
			{
				this.project = project;
			}

			public event EventHandler CanExecuteChanged;

			protected virtual void OnCanExecuteChanged(EventArgs e)
			{
				if (this.CanExecuteChanged != null)
				{
					this.CanExecuteChanged(this, e);
				}
			}

			public bool CanExecute(object parameter)
			{
				return true;
			}

			public void Execute(object parameter)
			{
				this.project.Open();
			}
		}
	}
}
