using a;

namespace Switching
{
	/// <summary>
	/// Handles a member of a channel that is about to change or has changed.
	/// </summary>
	public delegate void ChannelChangeHandler(IChannelSource source, ChannelMode mode);

	/// <summary>
	/// The label layer of a drawn element: the text it shows, the name it is known by, and
	/// whether it is connected; it tells its handlers before and after each change.
	/// </summary>
	public class IChannelSource
	{
		private string text = string.Empty;
		private string name = string.Empty;
		private bool connected;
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

		public string GetText()
		{
			return text;
		}

		public void SetText(string value)
		{
			if (text != value)
			{
				Raise(changing, ChannelMode.Text);
				text = value;
				Raise(changed, ChannelMode.Text);
			}
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string value)
		{
			if (name != value)
			{
				Raise(changing, ChannelMode.Settings);
				name = value;
				Raise(changed, ChannelMode.Settings);
			}
		}

		public bool IsConnected()
		{
			return connected;
		}

		/// <summary>
		/// Connects or disconnects the channel.
		/// </summary>
		public void SetConnected(bool value)
		{
			if (connected != value)
			{
				ChannelMode mode = value ? ChannelMode.Connected : ChannelMode.Disconnected;
				Raise(changing, mode);
				connected = value;
				Raise(changed, mode);
			}
		}

		private void Raise(ChannelChangeHandler handler, ChannelMode mode)
		{
			if (handler != null)
			{
				handler(this, mode);
			}
		}
	}
}
