using System.Collections.Generic;

namespace Connections
{
	/// <summary>
	/// A connection being made: the elements that take it while it is made.
	/// </summary>
	public class ConnectionContext
	{
		private readonly List<IConnectable> enabled = new List<IConnectable>();

		/// <summary>
		/// Offers the connection to the elements; those that take it are kept.
		/// </summary>
		public void Begin(IEnumerable<IConnectable> elements)
		{
			foreach (IConnectable element in elements)
			{
				if (element.Enable(this))
				{
					enabled.Add(element);
				}
			}
		}

		/// <summary>
		/// Returns the elements that take the connection.
		/// </summary>
		public IList<IConnectable> GetEnabled()
		{
			return enabled.AsReadOnly();
		}

		/// <summary>
		/// Ends the connection: the elements that took it take no more.
		/// </summary>
		public void End()
		{
			foreach (IConnectable element in enabled)
			{
				element.Disable(this);
			}
			enabled.Clear();
		}
	}
}
