using System;
using System.Threading.Tasks;
using App;
using App.Selection;
using Collections;

namespace RenreNex.UI.Projects
{
	public partial class ProjectFile
	{
		/// <summary>
		/// The model of the form's project.
		/// </summary>
		private ProjectModel model;

		/// <summary>
		/// Leaves the parts of the form that is replaced.
		/// </summary>
		protected virtual void OnFormChanging(EventArgs e)
		{
			if (this.projectForm != null)
			{
				this.model.RemoveModelChanged(this.OnModelChanged);
				this.FreeCommands();
				this.undoCmd = null;
				this.htmlEditorControl = null;
				this.projectSimulation = null;
				this.appSettings = null;
				this.model = null;
			}
		}

		/// <summary>
		/// Takes the session, the page table, the simulation and the model of the new form.
		/// </summary>
		protected virtual void OnFormChanged(EventArgs e)
		{
			if (this.projectForm != null)
			{
				this.undoCmd = this.projectForm.Content;
				this.htmlEditorControl = this.projectForm.Diagram();
				this.projectSimulation = this.projectForm.Simulation();
				this.appSettings = this.projectForm.Model;
				this.model = this.appSettings.GetCurrent();
				this.model.AddModelChanged(this.OnModelChanged);
				this.InitCommands();
			}
			if (this.projectFormChanged != null)
			{
				this.projectFormChanged(this, e);
			}
		}

		/// <summary>
		/// Empties the model: the run is stopped and dropped, and the equations, the pages and the
		/// modules go, without any of it being recorded in the history.
		/// </summary>
		private void ReleaseModel()
		{
			if (this.htmlEditorControl.Items.Count > 0)
			{
				this.htmlEditorControl.SelectedIndex = 0;
			}
			((UndoBatch)this.model.History().Batch()).Suspend();
			this.model.History().Listeners().Handlers().Disable();
			try
			{
				this.projectSimulation.ConfirmReset();
				this.projectSimulation.RequestStop();
				for (int i = this.model.RespondingEquations().Count - 1; i >= 0; i--)
				{
					DiagramItem obj = this.model.RespondingEquations().Get(i);
					obj.RemoveFromModel();
					this.model.RespondingEquations().RemoveAt(i);
					obj.Dispose();
				}
				for (int i = this.model.LibraryObjects().Count - 1; i >= 0; i--)
				{
					DiagramList obj = this.model.LibraryObjects().GetItem(i);
					this.model.LibraryObjects().RemoveAt(i);
					obj.Dispose();
				}
				this.model.RequestedObjects().Clear();
				this.model.BuiltinObjects().Clear();
			}
			finally
			{
				this.model.History().Listeners().Handlers().Enable();
				((UndoBatch)this.model.History().Batch()).Resume();
			}
		}

		/// <summary>
		/// Gives the emptied model the name of a new project and the specs of a new simulation.
		/// </summary>
		private void CreateModel()
		{
			this.projectForm.CreateInitialModel();
		}

		/// <summary>
		/// Whether the project names external modules.
		/// </summary>
		private bool HasExternalModules()
		{
			return this.model.RequestedObjects().Count > 0;
		}
	}
}
