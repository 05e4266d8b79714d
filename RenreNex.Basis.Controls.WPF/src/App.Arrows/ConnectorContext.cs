namespace App.Arrows
{
	/// <summary>
	/// The context a connector is edited in: the connector and which of its ends is being moved.
	/// </summary>
	public class ConnectorContext : c.IElementContext
	{
		private readonly ArrowElementBase connector;
		private bool atEnd;

		public ConnectorContext(ArrowElementBase connector)
		{
			this.connector = connector;
		}

		public ArrowElementBase GetConnector()
		{
			return connector;
		}

		/// <summary>
		/// Returns whether the end of the connector is being moved rather than its start.
		/// </summary>
		public bool IsAtEnd()
		{
			return atEnd;
		}

		public void SetAtEnd(bool value)
		{
			atEnd = value;
		}
	}
}
