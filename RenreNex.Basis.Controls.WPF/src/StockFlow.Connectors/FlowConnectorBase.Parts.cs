namespace StockFlow.Connectors
{
	public abstract partial class FlowConnectorBase
	{
		private ViewElement source;
		private ViewElement target;
		private ViewElement lastSource;
		private ViewElement lastTarget;
		private bool hasChanges;

		/// <summary>
		/// Returns the element the connector starts at.
		/// </summary>
		public ViewElement GetSource()
		{
			return source;
		}

		/// <summary>
		/// Returns the element the connector ends at.
		/// </summary>
		public ViewElement GetTarget()
		{
			return target;
		}

		/// <summary>
		/// Connects the start of the connector; it counts as changed until it is back at the
		/// element it was last saved with.
		/// </summary>
		public void SetSource(ViewElement value)
		{
			source = value;
			SyncSource();
		}

		public void SetTarget(ViewElement value)
		{
			target = value;
			SyncTarget();
		}

		/// <summary>
		/// Takes the ends the connector has now as those it is saved with.
		/// </summary>
		public void AcceptChanges()
		{
			lastSource = source;
			lastTarget = target;
			ClearModified();
		}

		private void SetModified()
		{
			hasChanges = true;
		}

		private void ClearModified()
		{
			hasChanges = false;
		}
	}
}
