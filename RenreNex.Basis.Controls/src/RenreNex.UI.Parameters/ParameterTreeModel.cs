using System;
using System.Resources;
using Avalonia.Controls;

using App.Diagrams.Descriptors;

namespace RenreNex.UI.Parameters
{
	/// <summary>
	/// Binds a tree to a group of variables.
	/// </summary>
	public interface ITreeBinding
	{
		void Bind(ParameterGroup group);
	}

	/// <summary>
	/// The variables of a group as a tree: a root item with an item for each variable, made again
	/// whenever the group's variables change. A new root is told before and after it replaces the
	/// old one.
	/// </summary>
	public class ParameterTreeModel : ITreeBinding
	{
		private static readonly string varGroupText = new ResourceManager(typeof(ParameterEditBox)).GetString("varGroupText");

		private ParameterGroup group;
		private TreeViewItem source;
		private EventHandler sourceChanging;
		private EventHandler sourceChanged;

		/// <summary>
		/// The root item, or null without a group.
		/// </summary>
		public TreeViewItem Source
		{
			get { return source; }
		}

		/// <summary>
		/// The variable of an item, or null for the root.
		/// </summary>
		public EquationModel GetVariable(TreeViewItem item)
		{
			return item == null ? null : item.Tag as EquationModel;
		}

		void ITreeBinding.Bind(ParameterGroup value)
		{
			if (group != null)
			{
				group.RemoveAdded(OnGroupChanged);
				group.RemoveRemoved(OnGroupChanged);
				group.RemoveChanged(OnGroupChanged);
			}
			group = value;
			if (group != null)
			{
				group.AddAdded(OnGroupChanged);
				group.AddRemoved(OnGroupChanged);
				group.AddChanged(OnGroupChanged);
			}
			Refresh();
		}

		private void OnGroupChanged(object sender, EventArgs e)
		{
			Refresh();
		}

		private void Refresh()
		{
			TreeViewItem root = null;
			if (group != null)
			{
				root = new TreeViewItem { Header = varGroupText };
				foreach (EquationModel variable in group.Variables)
				{
					root.Items.Add(new TreeViewItem { Header = variable.Name, Tag = variable });
				}
			}
			sourceChanging?.Invoke(this, EventArgs.Empty);
			source = root;
			sourceChanged?.Invoke(this, EventArgs.Empty);
		}

		public void AddSourceChanging(EventHandler handler)
		{
			sourceChanging += handler;
		}

		public void RemoveSourceChanging(EventHandler handler)
		{
			sourceChanging -= handler;
		}

		public void AddSourceChanged(EventHandler handler)
		{
			sourceChanged += handler;
		}

		public void RemoveSourceChanged(EventHandler handler)
		{
			sourceChanged -= handler;
		}
	}
}
