namespace App.Arrows
{
	/// <summary>
	/// The context a connector is edited in: the connector and which of its ends is being moved.
	/// </summary>
	public class ConnectorContext : ElementContexts.IElementContext
	{
		private readonly ArrowElementBase connector;
		private bool atEnd;

		public ConnectorContext(ArrowElementBase connector)
		{
			this.connector = connector;
		}
	}
}
