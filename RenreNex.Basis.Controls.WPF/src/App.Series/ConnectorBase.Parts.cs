using System;

namespace App.Series
{
	public abstract partial class ConnectorBase
	{
		private WPFCommand source;
		private WPFCommand target;
		private WPFCommand attachedSource;
		private WPFCommand attachedTarget;

		/// <summary>
		/// Whether the connector is enabled.
		/// </summary>
		private bool enabledFlag
		{
			get { return IsEnabled(); }
		}

		/// <summary>
		/// Returns the element the connector starts at; null while it is loose.
		/// </summary>
		public WPFCommand GetSource()
		{
			return source;
		}

		/// <summary>
		/// Returns the element the connector ends at; null while it is loose.
		/// </summary>
		public WPFCommand GetTarget()
		{
			return target;
		}

		/// <summary>
		/// Connects the start of the connector to the element; its view follows the changes of
		/// that element from then on.
		/// </summary>
		public void SetSource(WPFCommand value)
		{
			if (source != value)
			{
				if (source != null)
				{
					source.RemoveChanged(OnSourceNotified);
				}
				source = value;
				if (source != null)
				{
					source.AddChanged(OnSourceNotified);
				}
				OnSourceChanged();
				attachedSource = source;
			}
		}

		/// <summary>
		/// Connects the end of the connector to the element.
		/// </summary>
		public void SetTarget(WPFCommand value)
		{
			if (target != value)
			{
				if (target != null)
				{
					target.RemoveChanged(OnTargetNotified);
				}
				target = value;
				if (target != null)
				{
					target.AddChanged(OnTargetNotified);
				}
				OnTargetChanged();
				attachedTarget = target;
			}
		}

		private void OnSourceNotified(object sender, ChangeNotice e)
		{
			OnSourceChanged();
		}

		private void OnTargetNotified(object sender, ChangeNotice e)
		{
			OnTargetChanged();
		}
	}
}
