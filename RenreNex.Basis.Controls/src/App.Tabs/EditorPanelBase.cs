using System;
using Avalonia.Controls;

using App.Diagrams.Descriptors;

namespace App.Tabs
{
	/// <summary>
	/// A panel of the equation editor: it shows the equation model it is attached to and keeps
	/// the edits until they are committed into the model or reset from it.
	/// </summary>
	public abstract class EditorPanelBase : UserControl
	{
		private EquationModel model;
		private bool modified;
		private bool active;

		public event EventHandler ModifiedChanged;

		/// <summary>
		/// The model the panel edits, or null.
		/// </summary>
		public EquationModel GetModel()
		{
			return model;
		}

		/// <summary>
		/// The name of the variable the panel edits, or an empty name.
		/// </summary>
		public string GetModelName()
		{
			return model == null ? "" : model.Name;
		}

		/// <summary>
		/// The variable's own model that the panel edits (the stock of a stock), or null.
		/// </summary>
		public object GetEditedObject()
		{
			return model == null ? null : model.GetVariable();
		}

		/// <summary>
		/// Shows another model: the panel leaves the old one and is attached to the new one.
		/// </summary>
		public void SetModel(EquationModel value)
		{
			if (model != value)
			{
				OnDetached(EventArgs.Empty);
				model = value;
				OnAttached(EventArgs.Empty);
			}
			else
			{
				OnRefreshed(EventArgs.Empty);
			}
		}

		public bool IsModified()
		{
			return modified;
		}

		public bool IsActive()
		{
			return active;
		}

		/// <summary>
		/// Writes the edits into the model.
		/// </summary>
		public void Commit()
		{
			OnCommit();
		}

		/// <summary>
		/// Drops the edits: the panel shows the model again.
		/// </summary>
		public void Reset()
		{
			OnReset();
		}

		protected void SetModified(bool value)
		{
			if (modified != value)
			{
				modified = value;
				ModifiedChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Whether the panel has a model to edit.
		/// </summary>
		protected void SetActive(bool value)
		{
			active = value;
			IsEnabled = value;
		}

		/// <summary>
		/// The panel is attached to its model.
		/// </summary>
		protected virtual void OnAttached(EventArgs e)
		{
		}

		/// <summary>
		/// The panel leaves its model.
		/// </summary>
		protected virtual void OnDetached(EventArgs e)
		{
		}

		/// <summary>
		/// The panel is shown again with the same model.
		/// </summary>
		protected virtual void OnRefreshed(EventArgs e)
		{
		}

		public virtual void OnCommit()
		{
			SetModified(false);
		}

		public virtual void OnReset()
		{
			SetModified(false);
		}
	}
}
