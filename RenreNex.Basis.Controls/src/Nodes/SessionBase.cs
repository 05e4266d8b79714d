using App.TreeNodes;
using App.Events;
using ModelElement = App.Events.ModelElement;
using System.Collections;
using Core;


namespace Nodes
{
	/// <summary>Represents a base model element bound to a node source.</summary>
	public abstract class SessionBase : ModelElement
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="SessionBase" /> class.</summary>
		protected SessionBase(CacheBase cache, INodeSource source)
			: base(cache, source)
		{
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Represents a node that a session element keeps for one of its sources. Hosts are known
		/// by the name of their source while they are attached.
		/// </summary>
		protected abstract class ObservableHost : TreeNode
		{
			private static readonly Hashtable attached = new Hashtable();

			private ItemNode style;

			protected ObservableHost()
				: base(null, null)
			{
			}

			public override TreeNode CreateDuplicate()
			{
				return this;
			}

			public override IItemList CreateRenderer()
			{
				return null;
			}

			public override ItemNode CreateStyle()
			{
				if (style == null)
				{
					style = new ItemNode(this);
				}
				return style;
			}

			public override IMapper CreateTransition()
			{
				return NullNode.EmptyList.Instance;
			}

			public override IMapper CreateExitTransition()
			{
				return NullNode.EmptyList.Instance;
			}

			public override bool IsReady()
			{
				return IsLoaded();
			}

			public override bool IsQuiescent()
			{
				return true;
			}

			public override bool HasContent()
			{
				return GetCurrentEntry() != null;
			}

			public override bool CanAccept(Direction direction)
			{
				return false;
			}

			public override bool Accepts(Direction direction)
			{
				return false;
			}

			/// <summary>The path of a host is the type descriptor of its element.</summary>
			public override NamePath CreateFormatter()
			{
				return Host != null ? Host.GetTypeDescriptor() : null;
			}

			protected override TreeItem CreateEntry()
			{
				return null;
			}

			/// <summary>Gives the section name under which the host is known, if any.</summary>
			public virtual string GetSectionName()
			{
				return null;
			}

			/// <summary>An attached host can be found by the name of its source.</summary>
			protected override void OnAttaching()
			{
				base.OnAttaching();
				if (Context != null)
				{
					attached[Context.Name()] = this;
				}
			}

			protected override void OnDetaching()
			{
				base.OnDetaching();
				if (Context != null && attached[Context.Name()] == this)
				{
					attached.Remove(Context.Name());
				}
			}

			/// <summary>
			/// Represents an entry that an observable host keeps under a key. Its TreeItem events
			/// are handed on as the container, selection and item steps of the entry.
			/// </summary>
			protected abstract class ObservableHostItem : TreeItem
			{
				private readonly VersionedName key;
				private TreeNode node;
				private PageNode layout;
				private RecordSourceKind sourceKind;

				protected ObservableHostItem(ObservableHost host, VersionedName key)
					: base(host)
				{
					this.key = key;
				}

				/// <summary>Finds the attached host whose source has the given name.</summary>
				public static TreeNode FindNode(VersionedName key)
				{
					return key != null ? (TreeNode)attached[key] : null;
				}

				public VersionedName GetKey()
				{
					return key;
				}

				public VersionedName GetSelectedKey()
				{
					return key;
				}

				public TreeNode GetNode()
				{
					return node;
				}

				public void SetNode(TreeNode value)
				{
					node = value;
				}

				public ObservableHost GetOwnerState()
				{
					return (ObservableHost)GetOwner();
				}

				public ModelElement GetElement()
				{
					return GetOwner().GetHost();
				}

				protected ModelElement ResolveOwner()
				{
					return GetElement();
				}

				/// <summary>The node the entry's key names, looked up again on each call.</summary>
				protected TreeNode ResolveTarget()
				{
					node = FindNode(key);
					return node;
				}

				public RecordSourceKind GetSourceKind()
				{
					return sourceKind;
				}

				public void SetSourceKind(RecordSourceKind value)
				{
					sourceKind = value;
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

				protected override void OnInitializing()
				{
					base.OnInitializing();
					EnterItem();
				}

				protected override void OnInitialized()
				{
					base.OnInitialized();
					ApplySelection();
				}

				protected override void OnEnabling()
				{
					base.OnEnabling();
					OnEnterContainer();
				}

				protected override void OnEnabled()
				{
					base.OnEnabled();
					OnLeaveContainer();
				}

				protected override void OnActivated()
				{
					base.OnActivated();
					OnSelected();
				}

				protected override void OnActivatedAgain()
				{
					base.OnActivatedAgain();
					OnDeselected();
				}

				protected override void OnChanged()
				{
					base.OnChanged();
					ValidateContainer();
				}

				protected virtual void EnterItem()
				{
				}

				protected virtual void ApplySelection()
				{
				}

				protected virtual void OnEnterContainer()
				{
				}

				protected virtual void OnLeaveContainer()
				{
				}

				protected virtual void ValidateContainer()
				{
				}

				protected virtual void OnSelected()
				{
				}

				protected virtual void OnDeselected()
				{
				}
			}
		}

		#endregion
	}
}
