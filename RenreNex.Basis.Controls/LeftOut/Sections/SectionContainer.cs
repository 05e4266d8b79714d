/*
 * Derives a section item's key from its parent's formatted key plus a fixed suffix, and raises
 * change notifications only when it differs.
 */
namespace Sections;

public abstract partial class SectionContainer : ContainerBase
{

	protected abstract partial class SectionItem : NodeBase
	{

		public override string Key => nameVal;

		private string computeName()
		{
			return KeyFormatter.Format(base.Parent.Key) + ".(section)";
		}

		internal void Refresh()
		{
			setKey(computeName());
		}

		private void setKey(string value)
		{
			// An unchanged key raises neither notification.
			if (nameVal != value)
			{
				OnKeyChanging();
				nameVal = value;
				OnKeyChanged();
			}
		}

	}

}
