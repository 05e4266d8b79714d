using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenreNex.UI.Names
{
	/// <summary>
	/// The entries of a name list in a list box.
	/// </summary>
	public class DomainTree : ListBox, IDomainTree
	{
		private INameList itemSource;
		private int updating;

		public event EventHandler SelectionChanging;

		public new event EventHandler SelectionChanged;

		public event EventHandler ItemsChanged;

		public INameList ItemSource
		{
			get { return itemSource; }
			set
			{
				if (itemSource != value)
				{
					if (itemSource != null)
					{
						itemSource.RemoveChanged(OnSourceChanged);
					}
					itemSource = value;
					if (itemSource != null)
					{
						itemSource.AddChanged(OnSourceChanged);
					}
					Refresh();
				}
			}
		}

		/// <summary>
		/// Fills the box with the names of the entries, keeping the selected index where it can.
		/// </summary>
		public void Refresh()
		{
			int selected = SelectedIndex;
			updating++;
			Items.Clear();
			if (itemSource != null)
			{
				for (int i = 0; i < itemSource.Count; i++)
				{
					Items.Add(itemSource.GetName(i));
				}
			}
			SelectedIndex = selected < Items.Count ? selected : Items.Count - 1;
			updating--;
		}

		private void OnSourceChanged(object sender, EventArgs e)
		{
			Refresh();
			if (ItemsChanged != null)
			{
				ItemsChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A click or a key may move the selection: the old entry is told of first.
		/// </summary>
		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			RaiseSelectionChanging();
			base.OnPreviewMouseLeftButtonDown(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.PageUp || e.Key == Key.PageDown)
			{
				RaiseSelectionChanging();
			}
			base.OnPreviewKeyDown(e);
		}

		private void RaiseSelectionChanging()
		{
			if (updating == 0 && SelectionChanging != null)
			{
				SelectionChanging(this, EventArgs.Empty);
			}
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			if (updating == 0 && SelectionChanged != null)
			{
				SelectionChanged(this, EventArgs.Empty);
			}
		}
	}
}
