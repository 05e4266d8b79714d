using System;
using System.IO;
using System.Resources;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;

using App;
using Collections;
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

		/// <summary>
		/// The element that last entered the page.
		/// </summary>
		public DiagramList GetImportedItem()
		{
			return importedItem;
		}

		/// <summary>
		/// The provider of the property sheet of the page's element, or null.
		/// </summary>
		public IPropertySheetProvider GetPropertySheetProvider()
		{
			return propertySheetProvider;
		}

		public void SetPropertySheetProvider(IPropertySheetProvider value)
		{
			if (propertySheetProvider != value)
			{
				propertySheetProvider = value;
				OnDiagramPropertySheetProviderChanged(value);
			}
		}

		public void AddElementImported(EventHandler handler)
		{
			elementImported += handler;
		}

		public void RemoveElementImported(EventHandler handler)
		{
			elementImported -= handler;
		}

		public void AddPropertySheetProviderChanged(EventHandler handler)
		{
			propertySheetProviderChanged += handler;
		}

		public void RemovePropertySheetProviderChanged(EventHandler handler)
		{
			propertySheetProviderChanged -= handler;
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
		/// Writes the project of the page alone, compressed, into the stream.
		/// </summary>
		public static async Task ExportTo(DiagramList page, ProjectModel project, Stream stream)
		{
			ProjectModel model = new ProjectModel();
			model.LibraryObjects().GetName().SetText(page.GetName().GetText());
			DiagramList copy = new DiagramList(page.GetName().GetText());
			copy.SetShown(page.IsShown());
			model.LibraryObjects().Add(copy);
			model.Specs().StartTime = project.Specs().StartTime;
			model.Specs().StopTime = project.Specs().StopTime;
			model.Specs().DTime = project.Specs().DTime;
			model.Specs().Method = project.Specs().Method;
			model.Specs().Randomness = project.Specs().Randomness;
			model.Specs().RandomSeed = project.Specs().RandomSeed;
			model.Specs().RunCount = project.Specs().RunCount;
			bool hasExternalModules;
			using (MemoryStream memory = new MemoryStream())
			{
				int size = (int)model.SaveToStream(memory, false, out hasExternalModules);
				await GzipFile.CompressAsync(stream, memory.GetBuffer(), 0, size);
			}
		}
	}
}
