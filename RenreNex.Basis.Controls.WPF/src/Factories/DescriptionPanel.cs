using System;
using System.Windows;
using System.Windows.Controls;

using App.Tree;

namespace Factories
{
	/// <summary>
	/// Describes the equation edited: its header, and its caption, expression and value as the
	/// editor titles them. It is enabled while there is an equation; it edits nothing itself.
	/// </summary>
	public class DescriptionPanel : ItemEditor
	{
		private const int spacing = 8;

		private TextBlock headerText;
		private TextBox descriptionText;

		public DescriptionPanel()
		{
			headerText = new TextBlock();
			headerText.Margin = new Thickness(4);
			descriptionText = new TextBox();
			descriptionText.IsReadOnly = true;
			descriptionText.TextWrapping = TextWrapping.Wrap;
			descriptionText.MinWidth = 300;
			descriptionText.MaxWidth = 600;
			descriptionText.MinHeight = 100;
			StackPanel panel = new StackPanel();
			panel.Children.Add(headerText);
			panel.Children.Add(descriptionText);
			panel.Margin = new Thickness(spacing);
			this.Content = panel;
		}

		protected override void OnModelChanged(EventArgs e)
		{
			base.OnModelChanged(e);
			SetIsEnabled(base.Model != null);
			UpdateText();
		}

		protected override void OnTitleChanged(EventArgs e)
		{
			base.OnTitleChanged(e);
			UpdateText();
		}

		protected override void OnHeaderChanged(EventArgs e)
		{
			base.OnHeaderChanged(e);
			headerText.Text = base.Header;
		}

		private void UpdateText()
		{
			if (base.Model == null || base.Title == null)
			{
				descriptionText.Text = string.Empty;
			}
			else
			{
				descriptionText.Text = base.Title + Environment.NewLine + base.Subtitle + Environment.NewLine + base.Caption;
			}
		}
	}
}
