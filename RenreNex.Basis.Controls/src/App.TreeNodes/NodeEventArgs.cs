using System;

using App.TreeNodes;
using App.Adapters;
using App.Contexts;
using Adapters;
using App.Rules;
using Core;
using App.Events;

namespace App.TreeNodes {
	public class NodeEventArgs: EventArgs {

		private ItemNode node;

		public ItemNode Node() {
			return this.node;
		}

		public NodeEventArgs(ItemNode node) {
			this.node = node;
		}

		public static NodeEventArgs Create(ItemNode node) {
			return new NodeEventArgs(node);
		}

		/// <summary>
		/// Takes the item node from the value's CreateStyle() rather than from the caller.
		/// </summary>
		public static NodeEventArgs CreateFromValue(TreeNode value) {
			return new NodeEventArgs(value.CreateStyle());
		}
	}
}
