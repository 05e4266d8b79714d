using System;
using App.Layout;

namespace SfmNodes
{
	public abstract partial class AuxiliaryNode
	{
		private NamedNode namedNode;
		private EventHandler descriptionChanging;
		private EventHandler descriptionChanged;
		private bool describing;

		/// <summary>
		/// Gets the node that shows the name of the auxiliary; null while it has none.
		/// </summary>
		public NamedNode NamedNode()
		{
			return namedNode;
		}

		/// <summary>
		/// Gets the description of the auxiliary: the text of its descriptive layer.
		/// </summary>
		public string Description()
		{
			return GetDescriptiveLayer().GetDescription();
		}

		/// <summary>
		/// Sets the description of the auxiliary.
		/// </summary>
		public void SetDescription(string value)
		{
			GetDescriptiveLayer().SetDescription(value);
		}

		/// <summary>
		/// Adds a handler raised before the description changes.
		/// </summary>
		public void AddDescriptionChanging(EventHandler handler)
		{
			Describe();
			descriptionChanging += handler;
		}

		public void RemoveDescriptionChanging(EventHandler handler)
		{
			descriptionChanging -= handler;
		}

		/// <summary>
		/// Adds a handler raised after the description has changed.
		/// </summary>
		public void AddDescriptionChanged(EventHandler handler)
		{
			Describe();
			descriptionChanged += handler;
		}

		public void RemoveDescriptionChanged(EventHandler handler)
		{
			descriptionChanged -= handler;
		}

		/// <summary>
		/// Follows the descriptive layer once, so its changes are raised as description changes.
		/// </summary>
		private void Describe()
		{
			if (!describing)
			{
				GetDescriptiveLayer().AddChanging(new ResizeHandler(DescriptiveLayerChanging));
				GetDescriptiveLayer().AddChanged(new ResizeHandler(DescriptiveLayerChanged));
				describing = true;
			}
		}

		private void DescriptiveLayerChanging(DescribedItem item, Item member)
		{
			if (descriptionChanging != null)
			{
				descriptionChanging(this, EventArgs.Empty);
			}
		}

		private void DescriptiveLayerChanged(DescribedItem item, Item member)
		{
			if (descriptionChanged != null)
			{
				descriptionChanged(this, EventArgs.Empty);
			}
		}
	}
}
