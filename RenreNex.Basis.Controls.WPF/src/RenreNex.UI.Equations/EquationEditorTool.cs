/*
 * Hosts an EquationEditor as a UserControl. The tool reacts to the editor's Started, Paused and
 * Stopped events and to its own visibility. Started either claims or releases the project panel
 * manager's exclusive element for the editor. Paused and Stopped select the equation tab.
 * Visibility changes recompute the editor's dirty flag and tab selection.
 */
#pragma warning disable 0105
using System;
using System.Data;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using App.Tree;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// Represents a tool that is used for editing the model equations.
	/// </summary>
	public class EquationEditorTool : UserControl
	{
		private EquationEditor editor;
		
		static string equationEditorToolText;
		static string savingEquationText;
		static string savingEquationCaption;
		
		static EquationEditorTool()
		{
			// The static constructor runs once per type, so the resource strings are looked up a
			// single time for all instances.
			var resources = new ResourceManager(typeof(EquationEditorTool));
			equationEditorToolText = resources.GetString("equationEditorToolText");
			savingEquationText = resources.GetString("savingEquationText");
			savingEquationCaption = resources.GetString("savingEquationCaption");
		}
		
		/// <summary>
		/// Initializes a new instance of the EquationEditorTool class.
		/// </summary>
		public EquationEditorTool()
		{
			this.editor = new EquationEditor();
			this.editor.VerticalAlignment = VerticalAlignment.Stretch;
			this.editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.editor.SetModelDirty(false);
			this.editor.AddStopped(new EventHandler(InternalEditor_TextApplied));
			this.editor.AddPaused(new EventHandler(InternalEditor_TextApplied));
			this.editor.AddStarted(new EventHandler(InternalEditor_TextChanged));
			this.editor.AddTextChanged(new EventHandler(Editor_TitleChanged));
			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(EquationEditorTool_IsVisibleChanged);
			this.Content = this.editor;
		}
		
		/// <summary>
		/// Returns the internal editor.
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
			// The model is marked dirty while the tool is visible or the editor is active, and
			// clean only when both are false.
			this.editor.SetModelDirty(this.IsVisible || this.editor.IsActive);
		}
		
		/// <summary>
		/// Update the tab selection.
		/// </summary>
		void UpdateEquation()
		{
			this.editor.UpdateTabSelection();
		}

		void EquationEditorTool_IsVisibleChanged(object sender, EventArgs e)
		{
			this.UpdateState();
			this.UpdateEquation();
		}
		
		void InternalEditor_TextApplied(object sender, EventArgs e)
		{
			this.editor.SelectEquationTab();
		}
		
		void InternalEditor_TextChanged(object sender, EventArgs e)
		{
			// While active, the editor claims exclusivity if no element holds it. If a different
			// element holds it, an InvalidOperationException is thrown. When inactive, exclusivity
			// is released only if this editor holds it, so another element's claim is left alone.
			if (this.editor.GetProject() != null)
			{
				ElementCollection ws = this.editor.GetProject().PanelManager();
				if (this.editor.IsActive)
				{
					if (ws.ExclusiveElement == null)
					{
						ws.ExclusiveElement = this.editor;
					}
					else if (!object.ReferenceEquals(ws.ExclusiveElement, this.editor))
					{
						throw new System.InvalidOperationException();
					}
				}
				else
				{
					if (object.ReferenceEquals(ws.ExclusiveElement, this.editor))
					{
						ws.ExclusiveElement = null;
					}
				}
			}
			this.UpdateState();
		}
		
		void Editor_TitleChanged(object sender, EventArgs e)
		{
			
		}
		
		void EquationEditorTool_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// This adapts the IsVisibleChanged signature to the EventArgs overload, so both paths
			// share one body.
			this.EquationEditorTool_IsVisibleChanged(sender, System.EventArgs.Empty);
		}
	}
}
#pragma warning restore 0105
