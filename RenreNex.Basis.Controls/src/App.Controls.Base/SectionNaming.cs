using Core;
using App.Events;
using App.TreeNodes;
using Nodes;
using ModelElement = App.Events.ModelElement;

namespace App.Controls.Base
{
	/// <summary>Represents a basic element contained within a block diagram.
	/// </summary>
	public abstract partial class SectionNaming: TrackedCounter
	{
		#region Fields
		private NamePath? formatter;
		#endregion // Fields

		
		
		#region Constructors
		/// <summary>Initializes a new instance of the SectionNaming class within the specified container.
		/// </summary>
		protected SectionNaming(CacheBase cache, INodeSource source)
			: base(cache, source)
		{
			formatter = ResolveFormatter();
		}
		#endregion // Constructors

		#region Fields
		/// <summary>Gets the display formatter of the element.
		/// </summary>
		/// <returns>A display formatter or null.</returns>
		public override NamePath GetTypeDescriptor()
		{
			return formatter;
		}
		#endregion // Fields

		#region Methods

		/// <summary>Gets the display formatter associated with the element.
		/// </summary>
		/// <returns>A display formatter or null for the root element.
		/// </returns>
		private NamePath? ResolveFormatter()
		{
				// The root element gets no formatter. Every other element builds one from its
				// owner's descriptor and its own name.
				if (!object.ReferenceEquals(key, context.GetContext))
				{
					return NamePath.Create(context.GetEntryIndex.GetItem(key.Owner()).GetTypeDescriptor(), key.Name());
				}
				return null;
		}

		private void SetFormatter(NamePath? value)
		{
			// OnRefreshing is raised only when the formatter changes, so a rebuild that resolves
			// an equal value stays quiet.
			if (formatter != value)
			{
				formatter = value;
				OnRefreshing();
			}
		}

		private static void SetFormatter(SectionNaming element, NamePath? value)
		{
			element.SetFormatter(value);
		}

		private static void RefreshName(SectionNameBase? section)
		{
			if (section != null)
			{
				section.RefreshSectionName();
			}
		}

		/// <summary>
		/// The section node is the element's entry for its own source, when that entry is there.
		/// </summary>
		public TreeNode? GetSection()
		{
			return GetChildren().GetItemByKey(key);
		}

		internal static void RebuildTree(SectionNaming? tree)
		{
			if (tree != null)
			{
				// Resolved once and shared with the nested elements in storage, which carry their
				// container's formatter.
				NamePath? value = tree.ResolveFormatter();
				SetFormatter(tree, value);
				RefreshName(tree.GetSection() as SectionNameBase);
				foreach (ModelElement? element in tree.GetStorage())
				{
					if (element is SectionNaming)
					{
						SetFormatter((SectionNaming)element, value);
						RefreshName(((SectionNaming)element).GetSection() as SectionNameBase);
						element.GetContext().NotifyElementUpdated(element);
					}
				}
				// Node sources recurse as subtrees, and other children are rebuilt as relations. A
				// lookup of another type becomes null and is skipped.
				foreach (IStorageProvider? provider in tree.GetKey().GetOwner())
				{
					if (provider is INodeSource)
					{
						RebuildTree(tree.GetContext().GetEntryIndex.GetItem((INodeSource)provider) as SectionNaming);
						continue;
					}
					RelationOwner.RefreshOwnedPaths(tree.GetChildren().GetItemByKey(provider) as RelationOwner);
				}
			}
		}
		#endregion // Methods
	}
}
