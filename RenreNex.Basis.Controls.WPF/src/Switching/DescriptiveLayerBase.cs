using App.Layout;

namespace Switching
{
	/// <summary>
	/// A member of a descriptive layer that changed: its description, which is its text.
	/// </summary>
	public enum DescriptiveMember
	{
		Description
	}

	/// <summary>
	/// Handles a member of a descriptive layer that is about to change or has changed.
	/// </summary>
	public delegate void DescriptiveLayerHandler(DescriptiveLayerBase layer, DescriptiveMember member);

	/// <summary>
	/// The descriptive layer of a drawn element: the library's described item, whose description
	/// is the text it shows; it tells its own handlers of each change of it.
	/// </summary>
	public class DescriptiveLayerBase : DescribedItem
	{
		private DescriptiveLayerHandler changing;
		private DescriptiveLayerHandler changed;

		public DescriptiveLayerBase()
		{
			AddChanging(new ResizeHandler(OnDescriptionChanging));
			AddChanged(new ResizeHandler(OnDescriptionChanged));
		}

		public void AddChanging(DescriptiveLayerHandler handler)
		{
			changing += handler;
		}

		public void RemoveChanging(DescriptiveLayerHandler handler)
		{
			changing -= handler;
		}

		public void AddChanged(DescriptiveLayerHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(DescriptiveLayerHandler handler)
		{
			changed -= handler;
		}

		/// <summary>
		/// Returns the text of the layer: its description.
		/// </summary>
		public string GetText()
		{
			return GetDescription();
		}

		public void SetText(string value)
		{
			SetDescription(value);
		}

		private void OnDescriptionChanging(DescribedItem item, Item member)
		{
			if (changing != null)
			{
				changing(this, DescriptiveMember.Description);
			}
		}

		private void OnDescriptionChanged(DescribedItem item, Item member)
		{
			if (changed != null)
			{
				changed(this, DescriptiveMember.Description);
			}
		}
	}
}
