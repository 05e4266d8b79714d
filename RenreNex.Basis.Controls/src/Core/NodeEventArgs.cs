using System;

namespace Core
{
	/// <summary>
	/// This class represents the default event arguments which can contain only the source component.
	/// </summary>
	public class NodeEventArgs : EventArgs
	{
		public NodeEventArgs(IStorageProvider node)
		{
			this.node = node;
		}

		private IStorageProvider node;

		/// <summary>
		/// The source component may be null; the constructor stores it without a check.
		/// </summary>
		public IStorageProvider Node()
		{
			return node;
		}
	}
}
