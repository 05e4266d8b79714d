using Channels;

namespace Switching
{
	/// <summary>
	/// Handles a member of a channel that is about to change or has changed.
	/// </summary>
	public delegate void ChannelChangeHandler(IChannelSource source, ChannelMode mode);

	/// <summary>
	/// The label layer of a drawn element: the library's label layer, whose changes it also
	/// tells by channel: its text, its title (the settings), its style (the default look).
	/// </summary>
	public class IChannelSource : Flows.LabelElement
	{
		private ChannelChangeHandler changing;
		private ChannelChangeHandler changed;

		public void AddChanging(ChannelChangeHandler handler)
		{
			changing += handler;
		}

		public void RemoveChanging(ChannelChangeHandler handler)
		{
			changing -= handler;
		}

		public void AddChanged(ChannelChangeHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(ChannelChangeHandler handler)
		{
			changed -= handler;
		}

		protected override void RaiseRenderedLayers(Model.Sizing member)
		{
			base.RaiseRenderedLayers(member);
			if (changing != null)
			{
				changing(this, ToMode(member));
			}
		}

		protected override void RaiseMeasuredLayers(Model.Sizing member)
		{
			base.RaiseMeasuredLayers(member);
			if (changed != null)
			{
				changed(this, ToMode(member));
			}
		}

		/// <summary>
		/// The channel member a label member is: its text, its title, its style, or another of
		/// its values.
		/// </summary>
		private static ChannelMode ToMode(Model.Sizing member)
		{
			switch (member)
			{
			case Model.Sizing.A:
				return ChannelMode.Text;
			case Model.Sizing.B:
				return ChannelMode.Settings;
			case Model.Sizing.C:
				return ChannelMode.Default;
			default:
				return ChannelMode.Primary;
			}
		}
	}
}
