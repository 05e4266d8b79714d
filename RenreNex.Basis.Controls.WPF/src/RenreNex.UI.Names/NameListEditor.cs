using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace RenreNex.UI.Names
{
	/// <summary>
	/// A list of names with the buttons that add, remove and move its entries. What each button
	/// does, and which are offered, is up to the subclass; renaming is done by the subclass's
	/// own editor of the selected name.
	/// </summary>
	public abstract class NameListEditor : UserControl
	{
		private static readonly string addText;
		private static readonly string removeText;
		private static readonly string upText;
		private static readonly string downText;

		private readonly DomainTree tree = new DomainTree();
		private readonly Button addButton = new Button();
		private readonly Button removeButton = new Button();
		private readonly Button upButton = new Button();
		private readonly Button downButton = new Button();

		static NameListEditor()
		{
			ResourceManager resources = new ResourceManager(typeof(NameListEditor));
			addText = resources.GetString("addText");
			removeText = resources.GetString("removeText");
			upText = resources.GetString("upText");
			downText = resources.GetString("downText");
		}

		protected NameListEditor()
		{
			addButton.Content = addText;
			removeButton.Content = removeText;
			upButton.Content = upText;
			downButton.Content = downText;
			addButton.Click += OnAddClick;
			removeButton.Click += OnRemoveClick;
			upButton.Click += OnUpClick;
			downButton.Click += OnDownClick;
			tree.SelectionChanged += OnStateChanged;
			tree.ItemsChanged += OnStateChanged;
			StackPanel buttons = new StackPanel();
			buttons.Orientation = Orientation.Horizontal;
			foreach (Button button in new Button[] { addButton, removeButton, upButton, downButton })
			{
				button.Margin = new Thickness(2);
				buttons.Children.Add(button);
			}
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(buttons, Dock.Bottom);
			panel.Children.Add(buttons);
			panel.Children.Add(tree);
			Content = panel;
			Loaded += OnStateChanged;
		}

		/// <summary>
		/// Gets the list of the names.
		/// </summary>
		public IDomainTree Tree
		{
			get { return tree; }
		}

		/// <summary>
		/// Whether the entries can be moved up and down.
		/// </summary>
		protected virtual bool CanReorder
		{
			get { return true; }
		}

		protected virtual bool CanRemove
		{
			get { return true; }
		}

		protected virtual bool CanRename
		{
			get { return true; }
		}

		protected virtual bool CanAdd
		{
			get { return true; }
		}

		/// <summary>
		/// Adds an entry; the subclass makes it.
		/// </summary>
		protected abstract void OnAddItem(EventArgs e);

		/// <summary>
		/// Removes the selected entry and selects the one now at its place.
		/// </summary>
		protected virtual void OnRemoveItem(EventArgs e)
		{
			INameList list = tree.ItemSource;
			int index = tree.SelectedIndex;
			if (list != null && index >= 0 && index < list.Count)
			{
				list.RemoveAt(index);
				tree.SelectedIndex = Math.Min(index, list.Count - 1);
			}
		}

		/// <summary>
		/// Names the selected entry with the name given in the event.
		/// </summary>
		protected virtual void OnRenameItem(EventArgs e)
		{
			INameList list = tree.ItemSource;
			int index = tree.SelectedIndex;
			NameEventArgs args = e as NameEventArgs;
			if (list != null && args != null && index >= 0 && index < list.Count)
			{
				list.SetName(index, args.Name);
			}
		}

		/// <summary>
		/// Moves the selected entry by the offset given in the event; the selection follows it.
		/// </summary>
		protected virtual void OnMoveItem(EventArgs e)
		{
			INameList list = tree.ItemSource;
			int index = tree.SelectedIndex;
			MoveEventArgs args = e as MoveEventArgs;
			if (list != null && args != null && index >= 0)
			{
				int target = index + args.Offset;
				if (target >= 0 && target < list.Count)
				{
					list.Move(index, target);
					tree.SelectedIndex = target;
				}
			}
		}

		/// <summary>
		/// Names the selected entry.
		/// </summary>
		public void RenameSelected(string name)
		{
			if (CanRename)
			{
				OnRenameItem(new NameEventArgs(name));
			}
		}

		private void OnAddClick(object sender, RoutedEventArgs e)
		{
			OnAddItem(EventArgs.Empty);
			UpdateButtons();
		}

		private void OnRemoveClick(object sender, RoutedEventArgs e)
		{
			OnRemoveItem(EventArgs.Empty);
			UpdateButtons();
		}

		private void OnUpClick(object sender, RoutedEventArgs e)
		{
			OnMoveItem(new MoveEventArgs(-1));
			UpdateButtons();
		}

		private void OnDownClick(object sender, RoutedEventArgs e)
		{
			OnMoveItem(new MoveEventArgs(1));
			UpdateButtons();
		}

		private void OnStateChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			int count = tree.ItemSource == null ? 0 : tree.ItemSource.Count;
			int index = tree.SelectedIndex;
			addButton.IsEnabled = CanAdd && tree.ItemSource != null;
			removeButton.IsEnabled = CanRemove && index >= 0;
			upButton.Visibility = CanReorder ? Visibility.Visible : Visibility.Collapsed;
			downButton.Visibility = upButton.Visibility;
			upButton.IsEnabled = CanReorder && index > 0;
			downButton.IsEnabled = CanReorder && index >= 0 && index < count - 1;
		}
	}

	/// <summary>
	/// The new name of an entry.
	/// </summary>
	public class NameEventArgs : EventArgs
	{
		private readonly string name;

		public NameEventArgs(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}
	}

	/// <summary>
	/// The offset an entry is moved by.
	/// </summary>
	public class MoveEventArgs : EventArgs
	{
		private readonly int offset;

		public MoveEventArgs(int offset)
		{
			this.offset = offset;
		}

		public int Offset
		{
			get { return offset; }
		}
	}
}
