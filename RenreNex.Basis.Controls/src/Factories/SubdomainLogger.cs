using System;
using Arcs;
using SfmElements;
using Model;

namespace Factories
{
	/// <summary>
	/// It represents a collection of sub-domains that writes its activity to the log.
	/// </summary>
	public class SubdomainLogger : SubdomainCollection
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="parent">The parent template.</param>
		private readonly ChangeHistory logger;

		public SubdomainLogger(Template parent) : this(parent, new ChangeHistory())
		{
		}

		public SubdomainLogger(Template parent, ChangeHistory logger) : base(parent)
		{
			this.logger = logger;
		}

		protected override void OnClearing(EventArgs e)
		{
			if (logger.IsEnabled())
			{
				// Logged before the base handler, so the message comes before anything the clear
				// itself triggers; the closing notice follows the base handler.
				logger.Write(new Arcs.LogMessage("Clearing the subdomains"));
			}
			base.OnClearing(e);
		}

		protected override void OnCleared(EventArgs e)
		{
			base.OnCleared(e);
			if (logger.IsEnabled())
			{
				logger.Write(new ResetNotice());
			}
		}

		protected override void OnDeactivating(EventArgs e)
		{
			if (logger.IsEnabled())
			{
				logger.Write(new Arcs.LogMessage("Deactivating the subdomains"));
			}
			base.OnDeactivating(e);
		}

		protected override void OnDeactivated(EventArgs e)
		{
			base.OnDeactivated(e);
			if (logger.IsEnabled())
			{
				logger.Write(new ResetNotice());
			}
		}

		protected override void OnChildChanged(ChildChange change)
		{
			if (logger.IsEnabled())
			{
				// The change is logged before the base handler runs, so it appears ahead of any
				// records the handlers produce.
				logger.Write(ChangeEntries.ChildChanged(this, logger, change));
			}
			base.OnChildChanged(change);
		}
	}
}
