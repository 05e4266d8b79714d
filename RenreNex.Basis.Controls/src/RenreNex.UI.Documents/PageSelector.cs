using System;
using Avalonia.Controls;
using App.Simulation;
using Collections;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// A page that shows a diagram list: the tabs of the list's own pages, kept by the page's
	/// diagrammer.
	/// </summary>
	public abstract class PageSelector : DocumentPage
	{
		private DiagramList model;
		private DiagramTable diagrammer;

		/// <summary>
		/// The diagram list the page shows.
		/// </summary>
		public DiagramList GetModel()
		{
			return model;
		}

		/// <summary>
		/// Shows another diagram list; the diagrammer follows it.
		/// </summary>
		public void SetModel(DiagramList value)
		{
			if (model != value)
			{
				model = value;
				GetDiagrammer().SetModel(value);
				OnContentChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// A view onto the page's diagram list.
		/// </summary>
		public App.Support.ViewPort GetDocument()
		{
			return new App.Support.ViewPort(model);
		}

		/// <summary>
		/// The table of the tabs inside the page.
		/// </summary>
		public DiagramTable GetDiagrammer()
		{
			if (diagrammer == null)
			{
				diagrammer = new DiagramTable();
			}
			return diagrammer;
		}

		public override Control View
		{
			get
			{
				return GetDiagrammer().GetControl();
			}
		}

		public override string Title
		{
			get
			{
				return model == null ? "" : model.GetInfo().GetTitle();
			}
		}

		protected override void Release()
		{
			if (diagrammer != null)
			{
				diagrammer.SetModel(null);
				diagrammer.Dispose();
			}
		}
	}
}
