using System;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Interactivity;

using RenreNex.UI.Projects;

namespace RenreNex.UI.Domains
{
	/// <summary>
	/// The menu of the part of the model to simulate: the entire model, each subdomain of the
	/// project, and the item that opens the subdomain editor. It is made again each time it opens.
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
		/// The entire model, a separator and one item per subdomain only if any exist, then a
		/// separator and the edit item; the part simulated is checked. Without a form the items
		/// are disabled.
		/// </summary>
		private void UpdateMenuItem()
		{
			item.Items.Clear();
			global::App.ProjectModel model = projectForm == null ? null : projectForm.Model.Model();
			item.Items.Add(CreatePartItem(entireModelText, null, model));
			if (model != null && model.Subdomains().Count > 0)
			{
				item.Items.Add(new Separator());
				foreach (global::Model.Subdomain subdomain in model.Subdomains())
				{
					item.Items.Add(CreatePartItem(subdomain.GetName(), subdomain, model));
				}
			}
			item.Items.Add(new Separator());
			MenuItem editItem = new MenuItem();
			editItem.Header = editSubdomainText;
			editItem.IsEnabled = projectForm != null;
			editItem.Click += OnEditClick;
			item.Items.Add(editItem);
		}

		/// <summary>
		/// The item that chooses a subdomain, or the entire model with null, to be simulated.
		/// </summary>
		private static MenuItem CreatePartItem(string header, global::Model.Subdomain subdomain, global::App.ProjectModel model)
		{
			MenuItem partItem = new MenuItem();
			partItem.Header = header;
			partItem.ToggleType = MenuItemToggleType.Radio;
			partItem.IsChecked = model == null ? subdomain == null : model.SimulatedSubdomain() == subdomain;
			partItem.IsEnabled = model != null;
			partItem.Click += (sender, e) => model.SetSimulatedSubdomain(subdomain);
			return partItem;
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
