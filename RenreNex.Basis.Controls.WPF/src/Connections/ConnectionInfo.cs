using System.Windows;

namespace Connections
{
	/// <summary>
	/// What is known of an element for connecting: its name and the box a connection ends at.
	/// </summary>
	public class ConnectionInfo
	{
		private readonly string name;
		private readonly Rect bounds;

		public ConnectionInfo(string name, Rect bounds)
		{
			this.name = name;
			this.bounds = bounds;
		}

		public string GetName()
		{
			return name;
		}

		public Rect GetBounds()
		{
			return bounds;
		}

		/// <summary>
		/// Returns the middle of the box, where a connection ends.
		/// </summary>
		public Point GetAnchor()
		{
			return new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
		}
	}
}
