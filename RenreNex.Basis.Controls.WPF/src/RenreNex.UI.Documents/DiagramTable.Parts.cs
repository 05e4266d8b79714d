using System;
using System.Windows.Controls;
using Collections;
using Model;
using RenreNex.UI.Projects;
using RenreNex.UI.Utils;

namespace RenreNex.UI.Documents
{
	public partial class DiagramTable
	{
		/// <summary>
		/// Gets the page selected, or null.
		/// </summary>
		private ProjectTabBase PageValue
		{
			get { return SelectedPage; }
		}

		/// <summary>
		/// Makes a page for the model page and shows it at the index.
		/// </summary>
		private void InsertEventAtHandler(DiagramList value, int index)
		{
			DiagramPage page = new DiagramPage();
			page.SetElement(value, this);
			AttachPage(page);
			TabItem tab = page.HostTab();
			if (Items.IndexOf(tab) != index && index >= 0 && index < Items.Count)
			{
				Items.Remove(tab);
				Items.Insert(index, tab);
			}
		}

		/// <summary>
		/// Takes the page of the model page away.
		/// </summary>
		private void RemoveEventAtHandler(DiagramList value, int index)
		{
			DiagramPage page = FindPage(value);
			if (page != null)
			{
				DetachPage(page);
				page.Dispose();
			}
		}

		void EventReplaceHandler(object sender, EventSignalSourceArgs e)
		{
			if (e.Index >= 0 && e.Index < Items.Count)
			{
				DiagramPage old = ((TabItem)Items[e.Index]).Tag as DiagramPage;
				if (old != null)
				{
					DetachPage(old);
					old.Dispose();
				}
			}
			InsertEventAtHandler(e.Value, e.Index);
		}

		/// <summary>
		/// A page moved comes back at its new index and stays selected.
		/// </summary>
		void EventInsertHandler(object sender, EventSignalSourceArgs e)
		{
			InsertEventAtHandler(e.Value, e.Index);
			SelectedIndex = e.Index;
		}

		/// <summary>
		/// Returns the page that shows the model page, or null.
		/// </summary>
		public DiagramPage FindPage(DiagramList value)
		{
			foreach (object item in Items)
			{
				DiagramPage page = ((TabItem)item).Tag as DiagramPage;
				if (page != null && page.Element == value)
				{
					return page;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a page named after the first free number, and selects it.
		/// </summary>
		public void NewPage()
		{
			if (store != null)
			{
				int number = store.Count + 1;
				while (HasPageNamed("Diagram_" + number))
				{
					number++;
				}
				store.Add(new DiagramList("Diagram_" + number));
				SelectedIndex = Items.Count - 1;
			}
		}

		private bool HasPageNamed(string name)
		{
			for (int i = 0; i < store.Count; i++)
			{
				if (store[i].GetName().GetText() == name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Hides the selected page from the navigation.
		/// </summary>
		public void HideSelectedPage()
		{
			DiagramPage page = PageValue as DiagramPage;
			if (page != null && page.Element != null)
			{
				page.Element.SetShown(false);
			}
		}

		/// <summary>
		/// Gives the page the name typed in the prompt, which is then hidden.
		/// </summary>
		private void AcceptRename(ProjectPopup popup, TextPromptControl prompt, DiagramList target)
		{
			popup.IsShown = false;
			target.GetName().SetText(prompt.GetAnswer());
			DiagramPage page = FindPage(target);
			if (page != null)
			{
				page.Header = target.GetName().GetText();
			}
		}

		/// <summary>
		/// Hides the question and takes the page's model page from the project.
		/// </summary>
		private void AcceptDelete(ProjectPopup popup, DiagramPage page, DiagramList target)
		{
			popup.IsShown = false;
			if (store != null && target != null)
			{
				store.RemovePage(target);
			}
		}
	}

	public partial class DiagramTableMenu
	{
		private void HideMenuHandler(object sender, System.Windows.RoutedEventArgs args)
		{
			if (eventPageTab != null)
			{
				eventPageTab.HideSelectedPage();
			}
		}
	}
}
