using System;

using Avalonia.Controls;

using Diagrams.Parameters;

namespace App
{
	public partial class TreePanel
	{
		/// <summary>
		/// Keeps the tree's selection on the entry at the selected index.
		/// </summary>
		private void UpdateSelectedItem()
		{
			if (selectedIndex >= 0 && selectedIndex < treeView.Items.Count)
			{
				treeView.SelectedItem = treeView.Items[selectedIndex];
			}
		}

		/// <summary>
		/// The header of an entry is its text.
		/// </summary>
		private object GetItemHeader(int index)
		{
			object entry = source[index];
			return entry == null ? string.Empty : entry.ToString();
		}

		/// <summary>
		/// The old source is let go before the event, so handlers see it unhooked.
		/// </summary>
		protected virtual void OnSourceChanging(EventArgs e)
		{
			if (source != null)
			{
				source.NodeInserted -= this.OnNodeInserted;
				source.NodeRemoved -= this.OnNodeRemoved;
				source.NodesMoved -= this.OnNodesMoved;
				source.NodesUpdated -= this.OnNodesUpdated;
			}

			if (sourceChanging != null)
			{
				sourceChanging(this, e);
			}
		}

		/// <summary>
		/// The tree is rebuilt from the new source before the event.
		/// </summary>
		protected virtual void OnSourceChanged(EventArgs e)
		{
			if (source != null)
			{
				source.NodeInserted += this.OnNodeInserted;
				source.NodeRemoved += this.OnNodeRemoved;
				source.NodesMoved += this.OnNodesMoved;
				source.NodesUpdated += this.OnNodesUpdated;
			}

			this.RebuildItems();
			this.UpdateSelectedIndex();
			this.UpdateActiveIndex();
			if (sourceChanged != null)
			{
				sourceChanged(this, e);
			}
		}
	}
}
