/*
 * Keeps an element node registered with its contexts object under the element that was cached from
 * its view link at construction. Each lifecycle hook first runs the base hook and then adds,
 * removes, attaches or detaches this node in the contexts under that same element. CreateCopy
 * hands back the shared contexts object rather than a new item, and CreateRenderState yields no
 * item collection.
 */
using App.TreeNodes;
using Nodes;

namespace App.Controls
{
	/// <summary>
	/// Represents an element node that registers itself with its contexts.
	/// </summary>
	public abstract class ElementNodeBase : Events2
	{
		private CacheBase node;

		private Contexts2 contexts;

		protected ElementNodeBase(ViewLink link, Contexts2 contexts) : base(link, contexts)
		{
			node = link.GetViewDataItem();
			this.contexts = contexts;
		}

		public CacheBase GetElement()
		{
			return node;
		}

		public override TreeItem CreateCopy()
		{
			return contexts;
		}

		public override IItemCollection CreateRenderState()
		{
			return null;
		}

		protected override void OnInitializing()
		{
			base.OnInitializing();
			contexts.AddChild(node, this);
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			contexts.RemoveChild(node, this);
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			contexts.AttachChild(node, this);
		}

		protected override void OnActivatedAgain()
		{
			base.OnActivatedAgain();
			contexts.DetachChild(node, this);
		}
	}
}
