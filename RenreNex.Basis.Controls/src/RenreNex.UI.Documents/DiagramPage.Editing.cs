using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Platform.Storage;

using App;
using Collections;
using Documents;
using RenreNex.Sheets;
using RenreNex.UI.Projects;

namespace RenreNex.UI.Documents
{
	public partial class DiagramPage
	{
		private static readonly string exportNameText;
		private static readonly string defaultExt;

		private MyElementsControl elementsView;
		private DiagramList importedItem;
		private IPropertySheetProvider propertySheetProvider;
		private EventHandler elementImported;
		private EventHandler propertySheetProviderChanged;

		static DiagramPage()
		{
			ResourceManager resources = new ResourceManager(typeof(DiagramPage));
			exportNameText = resources.GetString("exportNameText");
			defaultExt = resources.GetString("defaultExt");
		}

		/// <summary>
		/// The control of the page's elements.
		/// </summary>
		protected MyElementsControl ElementsView
		{
			get
			{
				if (elementsView == null)
				{
					elementsView = new MyElementsControl(this);
				}
				return elementsView;
			}
		}

		public void SetPropertySheetProvider(IPropertySheetProvider value)
		{
			if (propertySheetProvider != value)
			{
				propertySheetProvider = value;
				OnDiagramPropertySheetProviderChanged(value);
			}
		}

		protected virtual void OnElementImported(EventArgs e)
		{
			elementImported?.Invoke(this, e);
		}

		protected virtual void OnDiagramPropertySheetProviderChanged(IPropertySheetProvider provider)
		{
			propertySheetProviderChanged?.Invoke(this, EventArgs.Empty);
		}

		protected partial class MyElementsControl
		{
			private readonly DiagramPage owner;
		}

		public override bool CanExport
		{
			get
			{
				return GetModel() != null;
			}
		}

		/// <summary>
		/// The page is exported in the Qualeto format, as a project of its own.
		/// </summary>
		public override string ExportTitle
		{
			get
			{
				return exportNameText;
			}
		}

		/// <summary>
		/// Asks for a file and writes into it a project that holds this page alone, with the
		/// specs of the form's project.
		/// </summary>
		public override async void Export(ProjectForm form)
		{
			DiagramList page = GetModel();
			IStorageFile file = await form.TopLevelWindow.StorageProvider.SaveFilePickerAsync(
				new FilePickerSaveOptions {
					Title = exportNameText,
					SuggestedFileName = page.GetName().GetText(),
					DefaultExtension = defaultExt
				});
			if (file != null)
			{
				using (Stream stream = await file.OpenWriteAsync())
				{
					await ExportTo(page, form.Model.Model(), stream);
				}
			}
		}

		/// <summary>
		/// Writes the project of the page alone, with copies of its elements and links, compressed,
		/// into the stream.
		/// </summary>
		public static async Task ExportTo(DiagramList page, ProjectModel project, Stream stream)
		{
			ProjectModel model = new ProjectModel();
			model.LibraryObjects().GetName().SetText(page.GetName().GetText());
			DiagramList copy = new DiagramList(page.GetName().GetText());
			copy.SetShown(page.IsShown());
			Dictionary<EntryBase, DesignElement> copies = new Dictionary<EntryBase, DesignElement>();
			foreach (EntryBase entry in page.GetDocument().Entries())
			{
				DesignElement element = entry as DesignElement;
				if (element != null && !element.IsPending())
				{
					copies[element] = element.Copy(0, 0);
					copy.GetDocument().Entries().Add(copies[element]);
					copies[element].Complete();
				}
			}
			foreach (EntryBase entry in page.GetDocument().Entries())
			{
				DesignLink link = entry as DesignLink;
				if (link != null && copies.ContainsKey(link.From) && copies.ContainsKey(link.To))
				{
					DesignLink linkCopy = new DesignLink(link.Tool, copies[link.From], copies[link.To]);
					copy.GetDocument().Entries().Add(linkCopy);
					linkCopy.Complete();
				}
			}
			model.LibraryObjects().Add(copy);
			model.Specs().StartTime = project.Specs().StartTime;
			model.Specs().StopTime = project.Specs().StopTime;
			model.Specs().DTime = project.Specs().DTime;
			model.Specs().Method = project.Specs().Method;
			model.Specs().Randomness = project.Specs().Randomness;
			model.Specs().RandomSeed = project.Specs().RandomSeed;
			model.Specs().RunCount = project.Specs().RunCount;
			model.Queue().RunCount = project.Queue().RunCount;
			bool hasExternalModules;
			using (MemoryStream memory = new MemoryStream())
			{
				int size = (int)model.SaveToStream(memory, false, out hasExternalModules);
				await GzipFile.CompressAsync(stream, memory.GetBuffer(), 0, size);
			}
		}
	}

	/// <summary>
	/// The page shows the canvas of its model's elements. Its edit commands act on the elements
	/// selected on the canvas: the copies, with the selected links between them, are kept on a
	/// clipboard shared by the pages, and pasted copies are placed beside the originals.
	/// </summary>
	public partial class DiagramPage
	{
		private const double PasteOffset = 10.0;

		private static readonly List<EntryBase> clipboard = new List<EntryBase>();

		private Document document;

		public override Control View
		{
			get
			{
				return ElementsView;
			}
		}

		/// <summary>
		/// The page follows its model: the canvas shows the model's document, and the selection of
		/// the document tells which commands are offered.
		/// </summary>
		protected override void OnContentChanged(EventArgs e)
		{
			if (document != null)
			{
				document.SelectionAdded().RemoveHandler(OnSelectionChanged);
				document.SelectionRemoved().RemoveHandler(OnSelectionChanged);
			}
			document = GetModel() == null ? null : GetModel().GetDocument();
			if (document != null)
			{
				document.SelectionAdded().AddHandler(OnSelectionChanged);
				document.SelectionRemoved().AddHandler(OnSelectionChanged);
			}
			ElementsView.ShowModel(GetModel());
			base.OnContentChanged(e);
			RaiseEditStateChanged();
		}

		public override bool CanZoom
		{
			get
			{
				return document != null;
			}
		}

		/// <summary>
		/// The scale of the canvas.
		/// </summary>
		public override double Zoom
		{
			get
			{
				return base.Zoom;
			}
			set
			{
				ElementsView.Zoom = value;
				base.Zoom = value;
			}
		}

		public override bool CanCut
		{
			get
			{
				return HasSelection();
			}
		}

		public override bool CanCopy
		{
			get
			{
				return HasSelection();
			}
		}

		public override bool CanDelete
		{
			get
			{
				return HasSelection();
			}
		}

		public override bool CanPaste
		{
			get
			{
				return document != null && clipboard.Count > 0;
			}
		}

		public override bool CanSelectAll
		{
			get
			{
				return document != null && document.Entries().Count > 0;
			}
		}

		/// <summary>
		/// What the editors work on: the equation of the variable selected alone on the canvas,
		/// or the element itself when it has no equation; null without a single selection.
		/// </summary>
		public override object ActiveDiagram
		{
			get
			{
				if (document == null || document.Selection().Count() != 1)
				{
					return null;
				}
				foreach (EntryBase entry in document.Selection())
				{
					DesignElement element = entry as DesignElement;
					if (element != null && element.GetEquation() != null)
					{
						return element.GetEquation();
					}
					return entry;
				}
				return null;
			}
		}

		public override void Copy()
		{
			if (!HasSelection())
			{
				return;
			}
			Keep(document.Selection());
			RaiseEditStateChanged();
		}

		/// <summary>
		/// Keeps on the clipboard copies of the entries' elements, and of the entries' links whose
		/// two ends are among them.
		/// </summary>
		private static void Keep(IEnumerable<EntryBase> entries)
		{
			clipboard.Clear();
			Dictionary<EntryBase, DesignElement> copies = new Dictionary<EntryBase, DesignElement>();
			foreach (EntryBase entry in entries)
			{
				DesignElement element = entry as DesignElement;
				if (element != null)
				{
					copies[element] = element.Copy(0, 0);
					clipboard.Add(copies[element]);
				}
			}
			foreach (EntryBase entry in entries)
			{
				DesignLink link = entry as DesignLink;
				if (link != null && copies.ContainsKey(link.From) && copies.ContainsKey(link.To))
				{
					clipboard.Add(new DesignLink(link.Tool, copies[link.From], copies[link.To]));
				}
			}
		}

		public override void Cut()
		{
			Copy();
			Delete();
		}

		/// <summary>
		/// Places copies of the clipboard's elements beside where they were copied from, linked as
		/// they were; a copy's equation names the copies of the elements pasted with it. The copies
		/// alone are selected.
		/// </summary>
		public override void Paste()
		{
			if (!CanPaste)
			{
				return;
			}
			document.Selection().Clear();
			document.BeginUpdate("Paste");
			List<EntryBase> pasted = new List<EntryBase>();
			Dictionary<string, DesignElement> copies = new Dictionary<string, DesignElement>();
			foreach (EntryBase entry in clipboard)
			{
				DesignElement element = entry as DesignElement;
				if (element != null)
				{
					DesignElement copy = element.Copy(PasteOffset, PasteOffset);
					copies[copy.GetName()] = copy;
					copy.SetName(DesignElement.NewName(document, copy.Tool));
					document.Entries().Add(copy);
					copy.Complete();
					pasted.Add(copy);
				}
			}
			foreach (DesignElement copy in pasted)
			{
				copy.ResolvePlotted(copies);
				if (copy.GetEquation() != null)
				{
					copy.GetEquation().SetEquation(Regex.Replace(copy.GetEquation().GetEquation(), @"(?<![\w.])\w+",
						match => copies.ContainsKey(match.Value) ? copies[match.Value].GetName() : match.Value));
				}
			}
			foreach (EntryBase entry in clipboard)
			{
				DesignLink link = entry as DesignLink;
				if (link != null)
				{
					DesignLink copy = new DesignLink(link.Tool, copies[link.From.GetName()], copies[link.To.GetName()]);
					document.Entries().Add(copy);
					copy.Complete();
					pasted.Add(copy);
				}
			}
			document.EndUpdate();
			foreach (EntryBase copy in pasted)
			{
				copy.SetSelected(true);
			}
			Keep(pasted);
			RaiseEditStateChanged();
		}

		/// <summary>
		/// Takes the selected elements off the page.
		/// </summary>
		public override void Delete()
		{
			if (HasSelection())
			{
				document.Selection().RemoveFromDocument();
				RaiseEditStateChanged();
			}
		}

		public override void SelectAll()
		{
			if (document != null)
			{
				foreach (EntryBase entry in document.Entries())
				{
					entry.SetSelected(true);
				}
			}
		}

		private bool HasSelection()
		{
			return document != null && document.Selection().Count() > 0;
		}

		private void OnSelectionChanged(object sender, global::Models.StateChange e)
		{
			RaiseEditStateChanged();
		}

		private void RaiseEditStateChanged()
		{
			OnCanCutChanged(EventArgs.Empty);
			OnCanCopyChanged(EventArgs.Empty);
			OnCanZoomChanged(EventArgs.Empty);
			OnStateChanged(EventArgs.Empty);
		}
	}
}
