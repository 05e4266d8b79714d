using System;

namespace Model
{
	/// <summary>
	/// The model of the equation editor: it follows the item selected on a page table and reads
	/// the variable of that item again whenever the selection changes. A dirty model follows the
	/// selection as the master of what is edited.
	/// </summary>
	public abstract class IEquationModel
	{
		private DiagramCommandSet diagram;
		private SelectedObject selected;
		private bool dirty;
		private EventHandler modelChanged;
		private EventHandler modelRefreshed;

		/// <summary>
		/// Gets the item selected on the table, or null.
		/// </summary>
		protected SelectedObject Object
		{
			get { return selected; }
		}

		/// <summary>
		/// Whether the model is the master of what is edited: it is while it is dirty.
		/// </summary>
		protected bool IsMaster
		{
			get { return dirty; }
		}

		/// <summary>
		/// Follows the selection of another table, or of none.
		/// </summary>
		public void SetDiagram(DiagramCommandSet value)
		{
			if (diagram != value)
			{
				if (diagram != null)
				{
					diagram.SelectedPageChanged -= OnSelectionChanged;
					diagram.DataChanged -= OnSelectionChanged;
				}
				diagram = value;
				if (diagram != null)
				{
					diagram.SelectedPageChanged += OnSelectionChanged;
					diagram.DataChanged += OnSelectionChanged;
				}
				Reload();
			}
		}

		/// <summary>
		/// Reads the variable of the selected item.
		/// </summary>
		protected abstract void ReloadVariable();

		public bool GetDirty()
		{
			return dirty;
		}

		public void SetDirty(bool value)
		{
			if (dirty != value)
			{
				dirty = value;
				OnModelChanged(EventArgs.Empty);
				Reload();
			}
		}

		public void AddModelChanged(EventHandler handler)
		{
			modelChanged += handler;
		}

		public void RemoveModelChanged(EventHandler handler)
		{
			modelChanged -= handler;
		}

		public void AddModelRefreshed(EventHandler handler)
		{
			modelRefreshed += handler;
		}

		public void RemoveModelRefreshed(EventHandler handler)
		{
			modelRefreshed -= handler;
		}

		protected virtual void OnModelChanged(EventArgs e)
		{
			if (modelChanged != null)
			{
				modelChanged(this, e);
			}
		}

		protected virtual void OnModelRefreshed(EventArgs e)
		{
			if (modelRefreshed != null)
			{
				modelRefreshed(this, e);
			}
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			Reload();
		}

		private void Reload()
		{
			object item = diagram == null ? null : diagram.GetSelectedItem();
			selected = item == null ? null : new SelectedObject(item);
			ReloadVariable();
			OnModelRefreshed(EventArgs.Empty);
		}

		/// <summary>
		/// An item selected on a table.
		/// </summary>
		protected class SelectedObject
		{
			public readonly object Obj;

			public SelectedObject(object obj)
			{
				Obj = obj;
			}
		}
	}
}
