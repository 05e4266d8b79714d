using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using App;
using App.Tree;
using Collections;
using Microsoft.Win32;
using RenreNex.UI.Projects;

namespace RenreNex.UI.Documents
{
	public partial class DesignPage
	{
		/// <summary>
		/// The page shown, as its own kind.
		/// </summary>
		protected DiagramPage diagramPage;

		/// <summary>
		/// The toolbar of the page with its design surface.
		/// </summary>
		private readonly DesignPanel toolBar;

		/// <summary>
		/// The design surface.
		/// </summary>
		private readonly DesignGrid designControl;

		/// <summary>
		/// The root of the page's view.
		/// </summary>
		private readonly DesignPanel viewRoot;

		/// <summary>
		/// The count of the edits made on the page.
		/// </summary>
		internal readonly DesignHistory msm;

		/// <summary>
		/// Makes the design view of the page: the design toolbar above the design surface.
		/// </summary>
		public DesignPage(DiagramPage page)
		{
			curPage = page;
			diagramPage = page;
			designToolbar = new DesignToolBar();
			designControl = new DesignGrid(designToolbar);
			toolBar = new DesignPanel(designToolbar, designControl);
			viewRoot = toolBar;
			msm = designControl.History;
			((ContentControl)this).Content = viewRoot;
			designControl.ZoomChanged += diagramOriginUpdated;
			designControl.SelectionChanged += diagram_BuildChanged;
			designControl.SelectionChanged += diagram_ElementsChanged;
			designControl.SelectionChanged += diagram_ConnectionsChanged;
			designControl.SelectionChanged += OnSelectionChanged;
			designControl.ClipboardChanged += diagram_CurrentPageChanged;
			designControl.ElementsChanged += diagram_SizeChanged;
			designControl.EditMade += OnEditMade;
		}

		/// <summary>
		/// Shows the model page on the design surface.
		/// </summary>
		public void Bind(DiagramList value)
		{
			designControl.Bind(value);
		}

		public override UIElement Presenter
		{
			get { return viewRoot; }
		}

		/// <summary>
		/// The element selected alone on the page, or null.
		/// </summary>
		public override object Content
		{
			get { return designControl.GetSelectedItem(); }
		}

		/// <summary>
		/// Whether the page has a selection that can be deleted.
		/// </summary>
		public bool CanDelete()
		{
			return designControl.MyDeleteCommand().CanExecute(null);
		}

		/// <summary>
		/// Asks for a file and writes into it a project that holds this page alone, with its
		/// elements and the specs of the form's project.
		/// </summary>
		public override void Export(ProjectForm form)
		{
			DiagramList page = curPage.Element;
			if (page == null)
			{
				return;
			}
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = exportNameText;
			dialog.FileName = page.GetName().GetText();
			dialog.DefaultExt = ".qualeto";
			if (dialog.ShowDialog(form.Window()).GetValueOrDefault())
			{
				ProjectModel project = form.Model.GetCurrent();
				ProjectModel model = new ProjectModel();
				model.LibraryObjects().GetName().SetText(page.GetName().GetText());
				DiagramList copy = new DiagramList(page.GetName().GetText());
				copy.SetShown(page.IsShown());
				foreach (global::Documents.EntryBase entry in page.GetDocument().Entries())
				{
					DesignElement element = entry as DesignElement;
					if (element != null)
					{
						copy.GetDocument().Entries().Add(element.Copy(0, 0));
					}
				}
				model.LibraryObjects().Add(copy);
				model.SetSimulation(project.Specs().Clone(), project.Queue().Clone());
				bool hasExternalModules;
				using (MemoryStream memory = new MemoryStream())
				{
					int size = (int)model.SaveToStream(memory, false, out hasExternalModules);
					GZipHelper.Compress(dialog.FileName, memory.GetBuffer(), 0, size);
				}
			}
		}

		private void OnSelectionChanged(object source, EventArgs args)
		{
			OnSelected(args);
		}

		/// <summary>
		/// Sends an edit of the surface to the table, which records it in the project's history.
		/// </summary>
		private void OnEditMade(object source, global::Model.CommandSentArgs args)
		{
			if (curPage.Table != null)
			{
				curPage.Table.SendCommand(args.Command);
			}
		}
	}

	/// <summary>
	/// The design toolbar of a page above its design surface.
	/// </summary>
	public class DesignPanel : DockPanel
	{
		private readonly DesignGrid grid;

		public DesignPanel(DesignToolBar toolBar, DesignGrid grid)
		{
			this.grid = grid;
			DockPanel.SetDock(toolBar, Dock.Top);
			Children.Add(toolBar);
			Children.Add(grid);
		}

		/// <summary>
		/// Returns the design surface.
		/// </summary>
		public DesignGrid MyBackgroundGrid()
		{
			return grid;
		}
	}
}
