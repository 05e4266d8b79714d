namespace App.Selection
{
	/// <summary>
	/// The state of a project node's equation: defined, connected to the variables it names,
	/// resolved against them, and ready to be simulated.
	/// </summary>
	public sealed class NodeStatus
	{
		private readonly bool isDefined;
		private readonly bool isConnected;
		private readonly bool isResolved;

		public NodeStatus(bool isDefined, bool isConnected, bool isResolved)
		{
			this.isDefined = isDefined;
			this.isConnected = isConnected;
			this.isResolved = isResolved;
		}

		public bool IsDefined
		{
			get
			{
				return isDefined;
			}
		}

		public bool IsConnected
		{
			get
			{
				return isConnected;
			}
		}

		public bool IsResolved
		{
			get
			{
				return isResolved;
			}
		}

		/// <summary>
		/// A node is ready when its equation is defined, connected and resolved.
		/// </summary>
		public bool IsReady
		{
			get
			{
				return isDefined && isConnected && isResolved;
			}
		}
	}
}
