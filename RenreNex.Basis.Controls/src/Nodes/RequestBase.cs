using App.TreeNodes;
using App.Events;
using ModelElement = App.Events.ModelElement;
using Core;


namespace Nodes
{
	/// <summary>Represents a base tree node of a model element.</summary>
	public abstract class RequestBase : TreeNode
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="RequestBase" /> class.</summary>
		protected RequestBase(ModelElement owner, IStorageProvider provider)
			: base(owner, provider)
		{
		}

		#endregion

		#region Nested types

		/// <summary>Represents the entry a request node keeps for one of its states.</summary>
		protected abstract class ChangeHost : TreeItem
		{
			private PageNode layout;

			protected ChangeHost()
				: base(null)
			{
			}

			public override TreeItem CreateCopy()
			{
				return this;
			}

			public override IItemCollection CreateRenderState()
			{
				return null;
			}

			public override PageNode CreateLayout()
			{
				if (layout == null)
				{
					layout = new PageNode(this);
				}
				return layout;
			}

			/// <summary>The label shown for the entry.</summary>
			public virtual string Label()
			{
				return ToString();
			}

			/// <summary>The node the entry belongs to.</summary>
			public TreeNode Target()
			{
				return GetOwner();
			}

			protected virtual void OnLabelChanging()
			{
			}

			/// <summary>A new label counts as a change of the entry.</summary>
			protected virtual void OnLabelChanged()
			{
				RaiseChanged();
			}

			/// <summary>
			/// Represents the page that shows a change host. Its content is the pending state: the
			/// host while the page is active, none otherwise.
			/// </summary>
			protected abstract class ChangeHostItem : PageNode
			{
				protected ChangeHostItem(ChangeHost host)
					: base(host)
				{
				}

				public TreeNode GetNode()
				{
					return State().GetOwner();
				}

				public TreeItem GetContent()
				{
					return PendingState();
				}

				public virtual string GetLabel()
				{
					return State().ToString();
				}

				public virtual string GetText()
				{
					return GetLabel();
				}

				public virtual void Activate()
				{
					SetPendingState(State());
					RaiseLoaded();
				}

				public virtual void Deactivate()
				{
					SetPendingState(null);
					RaiseLoaded();
				}

				/// <summary>Brings the page up to date with its content once it is loaded.</summary>
				protected virtual void Refresh()
				{
				}

				/// <summary>Runs once the page has been saved.</summary>
				protected virtual void OnCompleted()
				{
				}

				protected override void OnLoaded()
				{
					base.OnLoaded();
					Refresh();
				}

				protected override void OnSaved()
				{
					base.OnSaved();
					OnCompleted();
				}
			}
		}

		#endregion
	}
}
