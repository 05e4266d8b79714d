using Presentation;

namespace App.Axes
{
	/// <summary>
	/// A node shown as a port: a point where links end.
	/// </summary>
	public abstract class PortShape : ObservableShape
	{
		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected PortShape(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Returns whether the port ends the links drawn to it; false unless a kind of port says
		/// so.
		/// </summary>
		public virtual bool IsTerminal()
		{
			return false;
		}
	}
}
