namespace App.Selection
{
	/// <summary>
	/// The state of a project node's equation: defined, connected to the variables it names,
	/// resolved against them, and ready (the state has been found).
	/// </summary>
	public sealed class NodeStatus
	{
		private readonly bool isDefined;
		private readonly bool isConnected;
		private readonly bool isResolved;
		private readonly bool isReady;

		public NodeStatus(bool isDefined, bool isConnected, bool isResolved)
			: this(isDefined, isConnected, isResolved, true)
		{
		}

		public NodeStatus(bool isDefined, bool isConnected, bool isResolved, bool isReady)
		{
			this.isDefined = isDefined;
			this.isConnected = isConnected;
			this.isResolved = isResolved;
			this.isReady = isReady;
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
		/// Whether the state has been found; a state not found tells nothing of the equation.
		/// </summary>
		public bool IsReady
		{
			get
			{
				return isReady;
			}
		}
	}
}
