using System;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Interactivity;

using RenreNex.UI.Projects;

namespace RenreNex.UI.Domains
{
	/// <summary>
	/// The menu of the part of the model to simulate: the entire model, and the item that opens
	/// the subdomain editor. It is made again each time it opens.
	/// </summary>
	public class SubdomainMenuItem
	{
		private static readonly string entireModelText;
		private static readonly string editSubdomainText;

		private readonly MenuItem item;
		private ProjectForm projectForm;

		static SubdomainMenuItem()
		{
			ResourceManager resources = new ResourceManager(typeof(SubdomainMenuItem));
			entireModelText = resources.GetString("entireModelText");
			editSubdomainText = resources.GetString("editSubdomainText");
		}

		public SubdomainMenuItem()
		{
			item = new MenuItem();
			item.SubmenuOpened += OnSubmenuOpened;
			UpdateMenuItem();
		}

		/// <summary>
		/// The menu item that holds the choices.
		/// </summary>
		public MenuItem GetMenuItem()
		{
			return item;
		}

		public ProjectForm GetForm()
		{
			return projectForm;
		}

		public void SetForm(ProjectForm value)
		{
			if (projectForm != value)
			{
				projectForm = value;
				UpdateMenuItem();
			}
		}

		/// <summary>
		/// The entire model, a separator and the edit item; without a form the items are
		/// disabled.
		/// </summary>
		private void UpdateMenuItem()
		{
			item.Items.Clear();
			MenuItem entireModelItem = new MenuItem();
			entireModelItem.Header = entireModelText;
			entireModelItem.ToggleType = MenuItemToggleType.Radio;
			entireModelItem.IsChecked = true;
			entireModelItem.IsEnabled = projectForm != null;
			item.Items.Add(entireModelItem);
			item.Items.Add(new Separator());
			MenuItem editItem = new MenuItem();
			editItem.Header = editSubdomainText;
			editItem.IsEnabled = projectForm != null;
			editItem.Click += OnEditClick;
			item.Items.Add(editItem);
		}

		private void OnEditClick(object sender, RoutedEventArgs e)
		{
			if (projectForm != null)
			{
				projectForm.PageState.SetSubdomainEditorShown(true);
			}
		}

		private void OnSubmenuOpened(object sender, RoutedEventArgs e)
		{
			UpdateMenuItem();
		}
	}
}
