using System;
using System.Windows;
using System.Windows.Controls;
using App.Tree;
using Commands;
using Model;
using RenreNex.UI.Documents;

namespace RenreNex.UI.Projects
{
	public partial class ProjectForm
	{
		private ProjectRuntime runtime;

		/// <summary>
		/// Makes the project window's parts around a new model: the model host, the session with
		/// the history of its changes, the page tables, the menu, the toolbar and the navigation
		/// tree, and lays them out.
		/// </summary>
		public ProjectForm()
		{
			modelHost = new ModelHost();
			content = new ProjectTextBinding(this);
			prevCommand = new PrimaryCommand(content);
			nextCommand = new SecondaryCommand(content);
			// The initial model is made before its history reports to the session, so a new window
			// has nothing to save.
			CreateInitialModel();
			content.SetModel(modelHost.GetCurrent());
			runtime = new ProjectRuntime(content, modelHost.GetCurrent());
			panelManager = new ElementCollection();
			editorPanel = new EditorStateBinding(this);

			projectPopup = new ProjectPopup();
			projectPopup.SubscribeClosed(new EventHandler(OnPopup));
			projectPopup.SubscribeClosed(new EventHandler(OnCloseSelectedDocument));

			modelDocuments = CreateDiagramTable();
			modelDocuments.Store = new EventSignalSource(modelHost.GetCurrent().LibraryObjects());
			modelDocuments.Activated += new EventHandler(OnSelectedDocument);
			modelDocuments.Deactivated += new EventHandler(OnSelectedDocumentChanged);
			modelDocuments.ContentChanged += new EventHandler(OnDocumentChanging);
			modelDocuments.ProjectChanged += new ItemChangedHandler(OnPopupRequested);
			modelDocuments.CommandSent += OnCommandSent;
			new DiagramTableMenu().Table = modelDocuments;
			selectedModelDocuments = CreateDiagramTable();
			selectedModelDocuments.Store = modelDocuments.Store;
			selectedModelDocuments.ProjectChanged += new ItemChangedHandler(OnPopupRequested);
			selectedModelDocuments.CommandSent += OnCommandSent;

			projectSimulation = new ProjectSimulation();
			content.SetRunner(projectSimulation);
			projectFile = new ProjectFile();
			projectHelp = new ProjectHelp();
			projectMenu = new ProjectMenu();
			projectToolBar = new ProjectToolBar();
			projectNavigation = new ProjectNavigation();
			container = new Container();

			projectSimulation.SetForm(this);
			projectFile.Form = this;
			projectHelp.SetForm(this);
			projectMenu.SetForm(this);
			projectToolBar.ActiveForm = this;
			projectNavigation.CurrentProject = this;
			container.Project = this;

			InitializeLayout();
		}

		/// <summary>
		/// The menu and the toolbar above; below them the navigation tree, a splitter, and the
		/// grid of the page tabs with the column of the docked editors at its right.
		/// </summary>
		private void InitializeLayout()
		{
			editorGrid = new Grid();
			editorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			editorGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			editorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			editorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });
			Grid.SetRow(modelDocuments, 1);
			Grid.SetColumn(modelDocuments, 0);
			editorGrid.Children.Add(modelDocuments);
			editorSplitter = new GridSplitter();
			editorSplitter.Width = 5;
			editorSplitter.HorizontalAlignment = HorizontalAlignment.Left;
			editorSplitter.VerticalAlignment = VerticalAlignment.Stretch;
			editorSplitter.ResizeBehavior = GridResizeBehavior.PreviousAndCurrent;
			Grid.SetRow(editorSplitter, 1);
			Grid.SetColumn(editorSplitter, 1);

			TextBlock modelPane = new TextBlock();
			modelPane.Text = modelPaneText;
			modelPane.Margin = new Thickness(4);
			DockPanel navigationPanel = new DockPanel();
			DockPanel.SetDock(modelPane, Dock.Top);
			navigationPanel.Children.Add(modelPane);
			navigationPanel.Children.Add(projectNavigation.NavigationTree);

			documentsGrid = new Grid();
			documentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(220) });
			documentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
			documentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			Grid.SetColumn(navigationPanel, 0);
			documentsGrid.Children.Add(navigationPanel);
			documentsSplitter = new GridSplitter();
			documentsSplitter.HorizontalAlignment = HorizontalAlignment.Stretch;
			Grid.SetColumn(documentsSplitter, 1);
			documentsGrid.Children.Add(documentsSplitter);
			Grid.SetColumn(editorGrid, 2);
			documentsGrid.Children.Add(editorGrid);

			workspaceGrid = new Grid();
			workspaceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			workspaceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			workspaceGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			Menu menu = projectMenu.GetMenuBar();
			Grid.SetRow(menu, 0);
			workspaceGrid.Children.Add(menu);
			Grid.SetRow(projectToolBar, 1);
			workspaceGrid.Children.Add(projectToolBar);
			Grid.SetRow(documentsGrid, 2);
			workspaceGrid.Children.Add(documentsGrid);
		}

		/// <summary>
		/// Records a change sent by a page in the project's history.
		/// </summary>
		private void OnCommandSent(object sender, CommandSentArgs e)
		{
			content.AddChange(e.Command);
		}

		/// <summary>
		/// Gives the model the name of a new project and the specs of a new simulation; its pages
		/// are added by the caller.
		/// </summary>
		internal void CreateInitialModel()
		{
			modelHost.GetCurrent().LibraryObjects().GetName().SetText(projectNameText);
			modelHost.GetCurrent().ResetSimulation();
		}
	}
}
