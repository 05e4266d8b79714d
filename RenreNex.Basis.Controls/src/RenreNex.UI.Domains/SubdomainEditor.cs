using System;
using System.Collections.Generic;
using System.Resources;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

using Contracts;
using RenreNex.UI.Projects;

namespace RenreNex.UI.Domains
{
	/// <summary>
	/// The editor of the subdomains of the project: their list, where subdomains are added and
	/// removed, and the name and title of the selected one. The edits are kept in the registry of
	/// the subdomains until they are applied; an empty or repeated name is shown as an error and
	/// nothing is applied.
	/// </summary>
	public class SubdomainEditor : DiagramEditor
	{
		private static readonly ResourceManager resources = new ResourceManager(typeof(SubdomainEditor));
		private static readonly string subdomainsText = resources.GetString("subdomainsText");
		private static readonly string nameText = resources.GetString("nameText");
		private static readonly string titleText = resources.GetString("titleText");
		private static readonly string addText = resources.GetString("addText");
		private static readonly string removeText = resources.GetString("removeText");
		private static readonly string emptyNameText = resources.GetString("emptyNameText");
		private static readonly string usedNameText = resources.GetString("usedNameText");

		private readonly SubdomainRegistry registry = new SubdomainRegistry();
		private readonly Dictionary<SubdomainItem, string> titles = new Dictionary<SubdomainItem, string>();
		private readonly ListBox nameList = new ListBox();
		private readonly TextBox nameBox = new TextBox();
		private readonly TextBox titleBox = new TextBox();
		private readonly Button removeButton = new Button();
		private readonly TextBlock messageBlock = new TextBlock();
		private readonly Control content;
		private int updateCount;
		private int shownIndex = -1;

		public SubdomainEditor()
		{
			nameList.MinWidth = 200;
			nameList.MinHeight = 200;
			nameList.SelectionChanged += (sender, e) => OnSelectionChanged();
			Button addButton = new Button();
			addButton.Content = addText;
			addButton.Click += (sender, e) => AddItem();
			removeButton.Content = removeText;
			removeButton.Click += (sender, e) => RemoveItem();
			StackPanel buttons = new StackPanel();
			buttons.Orientation = Orientation.Horizontal;
			buttons.Spacing = 4;
			buttons.Children.Add(addButton);
			buttons.Children.Add(removeButton);
			StackPanel listPanel = new StackPanel();
			listPanel.Spacing = 4;
			listPanel.Children.Add(nameList);
			listPanel.Children.Add(buttons);

			nameBox.TextChanged += (sender, e) => OnTextChanged();
			titleBox.TextChanged += (sender, e) => OnTextChanged();
			messageBlock.Foreground = Brushes.Red;
			messageBlock.TextWrapping = TextWrapping.Wrap;
			StackPanel itemPanel = new StackPanel();
			itemPanel.MinWidth = 250;
			itemPanel.Margin = new Thickness(8, 0, 0, 0);
			itemPanel.Children.Add(new Label { Content = nameText });
			itemPanel.Children.Add(nameBox);
			itemPanel.Children.Add(new Label { Content = titleText });
			itemPanel.Children.Add(titleBox);
			itemPanel.Children.Add(messageBlock);

			StackPanel panel = new StackPanel();
			panel.Orientation = Orientation.Horizontal;
			panel.Children.Add(listPanel);
			panel.Children.Add(itemPanel);
			content = panel;
		}

		protected override string GetTitle(object element)
		{
			return subdomainsText;
		}

		/// <summary>
		/// Shows the subdomains of the form's project again, dropping the edits not applied.
		/// </summary>
		protected override Control CreateContent(object element)
		{
			updateCount++;
			shownIndex = -1;
			registry.SetSubdomainCollection(null);
			registry.SetSubdomainCollection(GetForm() == null ? null : GetForm().Model.Model().Subdomains());
			titles.Clear();
			messageBlock.Text = "";
			updateCount--;
			UpdateList(registry.Count > 0 ? 0 : -1);
			return content;
		}

		/// <summary>
		/// The names must be neither empty nor repeated.
		/// </summary>
		protected override bool CanApply()
		{
			CommitName();
			HashSet<string> names = new HashSet<string>();
			for (int i = 0; i < registry.Count; i++)
			{
				string name = registry.GetItemName(i);
				if (name.Length == 0 || !names.Add(name))
				{
					messageBlock.Text = name.Length == 0 ? emptyNameText : usedNameText.Replace("{0}", name);
					UpdateList(i);
					return false;
				}
			}
			messageBlock.Text = "";
			return true;
		}

		/// <summary>
		/// The registry's edits go to the subdomains of the project, with the titles, as one change
		/// of the project.
		/// </summary>
		protected override void Apply()
		{
			int index = nameList.SelectedIndex;
			registry.Synchronize();
			foreach (KeyValuePair<SubdomainItem, string> title in titles)
			{
				if (title.Key.GetSubdomain() != null)
				{
					title.Key.GetSubdomain().GetCaption().SetText(title.Value);
				}
			}
			titles.Clear();
			GetForm().Model.Model().History().RecordSubdomains();
			UpdateList(index);
		}

		private void AddItem()
		{
			CommitName();
			int index = nameList.SelectedIndex + 1;
			if (index == 0)
			{
				index = registry.Count;
			}
			int number = registry.Count + 1;
			while (registry.IndexOfName("Subdomain" + number) >= 0)
			{
				number++;
			}
			registry.Insert(index, "Subdomain" + number, new SubdomainItem(null));
			registry.Start();
			UpdateList(index);
			SetModified(true);
		}

		private void RemoveItem()
		{
			int index = nameList.SelectedIndex;
			if (index >= 0)
			{
				shownIndex = -1;
				titles.Remove(registry.GetItem(index));
				registry.RemoveAt(index);
				registry.Start();
				UpdateList(Math.Min(index, registry.Count - 1));
				SetModified(true);
			}
		}

		/// <summary>
		/// A box is edited when it differs from the subdomain shown; the change that showing it
		/// tells afterwards is no edit.
		/// </summary>
		private void OnTextChanged()
		{
			SubdomainItem item = shownIndex < 0 ? null : registry.GetItem(shownIndex);
			if (updateCount == 0 && ((nameBox.Text ?? "") != (item == null ? "" : registry.GetItemName(shownIndex)) || (titleBox.Text ?? "") != TitleOf(item)))
			{
				SetModified(true);
			}
		}

		private void OnSelectionChanged()
		{
			if (updateCount == 0)
			{
				CommitName();
				UpdateEditor();
			}
		}

		/// <summary>
		/// The name and title in the boxes go to the subdomain they were shown for.
		/// </summary>
		private void CommitName()
		{
			if (shownIndex >= 0 && shownIndex < registry.Count)
			{
				string name = (nameBox.Text ?? "").Trim();
				if (registry.GetItemName(shownIndex) != name)
				{
					registry.SetItemName(shownIndex, name);
					updateCount++;
					int index = nameList.SelectedIndex;
					nameList.Items[shownIndex] = name;
					nameList.SelectedIndex = index;
					updateCount--;
				}
				SubdomainItem item = registry.GetItem(shownIndex);
				string title = titleBox.Text ?? "";
				if (title != (item.GetSubdomain() == null ? "" : item.GetSubdomain().GetCaption().GetText()) || titles.ContainsKey(item))
				{
					titles[item] = title;
				}
			}
		}

		private void UpdateList(int selectedIndex)
		{
			updateCount++;
			nameList.Items.Clear();
			for (int i = 0; i < registry.Count; i++)
			{
				nameList.Items.Add(registry.GetItemName(i));
			}
			nameList.SelectedIndex = selectedIndex;
			updateCount--;
			UpdateEditor();
		}

		/// <summary>
		/// The name and title of the selected subdomain; without a selection they are disabled.
		/// </summary>
		private void UpdateEditor()
		{
			if (updateCount > 0)
			{
				return;
			}
			updateCount++;
			int index = nameList.SelectedIndex;
			shownIndex = index;
			nameBox.Text = index < 0 ? "" : registry.GetItemName(index);
			titleBox.Text = TitleOf(index < 0 ? null : registry.GetItem(index));
			nameBox.IsEnabled = index >= 0;
			titleBox.IsEnabled = index >= 0;
			removeButton.IsEnabled = index >= 0;
			updateCount--;
		}

		/// <summary>
		/// The title of a subdomain as edited, or as the project holds it.
		/// </summary>
		private string TitleOf(SubdomainItem item)
		{
			string title;
			if (item == null || !titles.TryGetValue(item, out title))
			{
				title = item == null || item.GetSubdomain() == null ? "" : item.GetSubdomain().GetCaption().GetText();
			}
			return title;
		}
	}
}
