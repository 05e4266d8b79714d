/*
 * Shows an EquationEditor in a window that is owned by the main application window, centred on its
 * owner and hidden from the taskbar. The title combines a resource string with the editor's text.
 * When the editor pauses or stops, the form activates its owner, closes itself and selects the
 * equation tab. When the editor starts, the window itself claims or releases the project's
 * exclusive element. While the editor is active, closing is cancelled.
 */
#pragma warning disable 0105
using System;
using System.Data;
using System.Resources;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using App.Tree;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// Represents a form that is used for editing the model equation.
	/// </summary>
	public class EquationForm : Window
	{
		static string equationFormText;
		static string savingEquationText;
		static string savingEquationCaption;
		
		const int defaultWidth = 472;
		const int defaultHeight = 283;
		
		private EquationEditor editor;
		
		static EquationForm()
		{
			var resources = new ResourceManager(typeof(EquationForm));
			equationFormText = resources.GetString("equationFormText");
			savingEquationText = resources.GetString("savingEquationText");
			savingEquationCaption = resources.GetString("savingEquationCaption");
		}
		
		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public EquationForm()
		{
			this.editor = new EquationEditor();
			this.editor.VerticalAlignment = VerticalAlignment.Stretch;
			this.editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.editor.SetModelDirty(false);
			this.editor.AddStopped(new EventHandler(InternalEditor_TextApplied));
			this.editor.AddPaused(new EventHandler(InternalEditor_TextApplied));
			this.editor.AddStarted(new EventHandler(InternalEditor_TextChanged));
			this.editor.AddTextChanged(new EventHandler(Editor_TitleChanged));
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			this.ShowInTaskbar = false;
			// If there is no main window, Owner stays null, and InternalEditor_TextApplied checks
			// for that before activating it.
			this.Owner = Application.Current.MainWindow;
			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(EquationForm_IsVisibleChanged);
			this.Closing += new CancelEventHandler(Window_Closing);
			this.Title = equationFormText;
			this.Content = this.editor;
		}
		
		/// <summary>
		/// Return the internal editor.
		/// </summary>
		public new EquationEditor Editor
		{
			get
			{
				return this.editor;
			}
		}
		
		/// <summary>
		/// Update the state.
		/// </summary>
		void UpdateState()
		{
			this.editor.SetModelDirty(this.IsVisible || this.editor.IsActive);
		}
		
		/// <summary>
		/// Update the tab selection.
		/// </summary>
		void UpdateEquation()
		{
			this.editor.UpdateTabSelection();
		}

		void EquationForm_IsVisibleChanged(object sender, EventArgs e)
		{
			this.UpdateState();
			this.UpdateEquation();
		}
		
		void EquationForm_Closing(object sender, CancelEventArgs e)
		{
			// An active editor keeps the window open, including against the Close call in
			// InternalEditor_TextApplied.
			if (this.editor.IsActive)
			{
				e.Cancel = true;
			}
		}
		
		void InternalEditor_TextApplied(object sender, EventArgs e)
		{
			// The owner is activated before Close so the owner window is brought forward.
			// SelectEquationTab runs even when Closing cancels the close.
			if (this.Owner != null)
			{
				this.Owner.Activate();
			}
			Close();
			this.editor.SelectEquationTab();
		}
		
		void InternalEditor_TextChanged(object sender, EventArgs e)
		{
			if (this.editor.GetProject() != null)
			{
				ElementCollection ws = this.editor.GetProject().PanelManager();
				if (this.editor.IsActive)
				{
					if (ws.ExclusiveElement == null)
					{
						// The window itself, not the inner editor, is recorded as the exclusive
						// element, so the ReferenceEquals checks below compare against this.
						ws.ExclusiveElement = this;
					}
					else if (!object.ReferenceEquals(ws.ExclusiveElement, this))
					{
						throw new System.InvalidOperationException();
					}
				}
				else
				{
					if (object.ReferenceEquals(ws.ExclusiveElement, this))
					{
						ws.ExclusiveElement = null;
					}
				}
			}
			this.UpdateState();
		}
		
		void Editor_TitleChanged(object sender, EventArgs e)
		{
			// Empty editor text leaves just the resource title. For editor text "x+1", the title
			// becomes the resource title followed by ": x+1".
			this.Title =
				equationFormText
				+ (this.editor.GetText() == "" ? "" : ": " + this.editor.GetText());
		}
		
		void EquationForm_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			this.EquationForm_IsVisibleChanged(sender, System.EventArgs.Empty);
		}

		void Window_Closing(object sender, CancelEventArgs e)
		{
			this.EquationForm_Closing(sender, e);
		}
	}
}
#pragma warning restore 0105
