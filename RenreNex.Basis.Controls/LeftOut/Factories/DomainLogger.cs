/*
 * A sub-domain that mirrors its entering, leaving, message and deactivation hooks into a log. It
 * writes an entry only when the logger reports itself enabled, and otherwise leaves the base
 * behaviour as it is.
 */
using System;
using App.Layout;
using Arcs;
using SfmElements;
using Model;

namespace Factories
{
	/// <summary>
	/// It represents a sub-domain that writes its activity to the log.
	/// </summary>
	public class DomainLogger : Subdomain
	{
		protected override void LogEntering(Scope scope)
		{
			// On entry the base runs before the log entry is written. In LogLeaving the entry is
			// written before the base runs, so each pair of entries sits inside the base's own
			// enter and leave work.
			base.LogEntering(scope);
			if (logger.IsEnabled())
			{
				logger.Write(LogEntries.Entering(this, logger, scope));
			}
		}

		protected override void LogLeaving(Scope scope)
		{
			if (logger.IsEnabled())
			{
				logger.Write(LogEntries.Leaving(this, logger, scope));
			}
			base.LogLeaving(scope);
		}

		public override void LogMessage(string message)
		{
			if (logger.IsEnabled())
			{
				logger.Write(new Arcs.LogMessage(message));
			}
		}

		public override void LogMessageWithFlag(string message, bool flag)
		{
			if (logger.IsEnabled())
			{
				logger.Write(new Arcs.LogMessage(message, flag));
			}
		}

		/// <summary>
		/// Separators and flags are written as reset notices, not as messages.
		/// </summary>
		public override void LogSeparator()
		{
			if (logger.IsEnabled())
			{
				logger.Write(new ResetNotice());
			}
		}

		public override void LogFlag(bool flag)
		{
			if (logger.IsEnabled())
			{
				logger.Write(new ResetNotice(flag));
			}
		}

		protected override void OnDeactivating(EventArgs e)
		{
			base.OnDeactivating(e);
			if (logger.IsEnabled())
			{
				logger.Write(new Arcs.LogMessage("Deactivating the sub-domain"));
			}
		}

		protected override void OnDeactivated(EventArgs e)
		{
			if (logger.IsEnabled())
			{
				logger.Write(new ResetNotice());
			}
			base.OnDeactivated(e);
		}
	}
}
