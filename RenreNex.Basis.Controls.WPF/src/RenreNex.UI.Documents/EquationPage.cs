using System;
using System.Windows.Controls;
using App.Diagrams.Descriptors;
using App.Layout;
using Collections;
using Model;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// The equations of a diagram page: a tab for each variable placed on the page, showing its
	/// name and its equation.
	/// </summary>
	public class EquationPage : DiagramCommandSet
	{
		private readonly DiagramPage page;
		private readonly TabItem hostTab;
		private DiagramList element;

		public EquationPage(DiagramPage page)
		{
			this.page = page;
			hostTab = new TabItem();
			hostTab.Tag = this;
			hostTab.Content = this;
			TabStripPlacement = System.Windows.Controls.Dock.Left;
		}

		/// <summary>
		/// Returns the tab that holds the page.
		/// </summary>
		public TabItem HostTab()
		{
			return hostTab;
		}

		/// <summary>
		/// Shows the equations of the model page.
		/// </summary>
		public void Bind(DiagramList value)
		{
			element = value;
			UpdateItems();
		}

		/// <summary>
		/// Returns the state of the page, from which it can be restored.
		/// </summary>
		public Subject CreateView()
		{
			return new EquationTabState(page);
		}

		public bool IsSelectionEnabled()
		{
			return IsEnabled;
		}

		public void SetSelectionEnabled(bool value)
		{
			IsEnabled = value;
		}

		/// <summary>
		/// Makes a tab for each variable of the page, in the order they were placed.
		/// </summary>
		public void UpdateItems()
		{
			int selected = SelectedIndex;
			Items.Clear();
			if (element != null)
			{
				foreach (global::Documents.EntryBase entry in element.GetDocument().Entries())
				{
					DesignElement designElement = entry as DesignElement;
					if (designElement != null && designElement.GetEquation() != null)
					{
						EquationModel equation = designElement.GetEquation();
						TextBlock text = new TextBlock();
						text.Text = equation.Name + " = " + equation.GetEquation();
						text.Margin = new System.Windows.Thickness(8);
						TabItem tab = new TabItem();
						tab.Header = designElement.GetName();
						tab.Content = text;
						Items.Add(tab);
					}
				}
			}
			if (selected < Items.Count)
			{
				SelectedIndex = selected;
			}
		}

		/// <summary>
		/// The equations are read again each time the page is shown.
		/// </summary>
		protected override void OnEventRaised(EventArgs e)
		{
			base.OnEventRaised(e);
			if (IsVisible)
			{
				UpdateItems();
			}
		}
	}
}
