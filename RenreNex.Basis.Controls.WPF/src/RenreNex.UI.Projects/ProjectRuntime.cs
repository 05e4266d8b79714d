using System;
using System.Collections;
using App;
using App.Selection;
using Logging;
using Model;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// The runtime of the open project: its title and pages, the session that runs it, the
	/// history of its changes, its subdomains, and the items of its pages that the window keeps
	/// in step with it.
	/// </summary>
	public class ProjectRuntime : SimulationState
	{
		private readonly ProjectModel model;
		private readonly SubdomainCollection subdomains;
		private readonly PageItems items;
		private Subdomain currentSubdomain;

		public ProjectRuntime(ProjectLogBase session, ProjectModel model)
			: base(session, model.LibraryObjects())
		{
			this.model = model;
			subdomains = new SubdomainCollection(new SubdomainTemplate());
			items = new PageItems(model.LibraryObjects());
		}

		/// <summary>
		/// Gets the subdomains of the model.
		/// </summary>
		public SubdomainCollection Subdomains
		{
			get { return subdomains; }
		}

		/// <summary>
		/// Gets or sets the subdomain chosen as the part of the model simulated, or null for the
		/// entire model. A subdomain taken out of the model is no longer chosen.
		/// </summary>
		public Subdomain CurrentSubdomain
		{
			get
			{
				if (currentSubdomain != null && subdomains.IndexOf(currentSubdomain) < 0)
				{
					currentSubdomain = null;
				}
				return currentSubdomain;
			}
			set { currentSubdomain = value; }
		}

		/// <summary>
		/// Returns the history of the model's changes.
		/// </summary>
		public ProjectHistory GetHistory()
		{
			return model.History();
		}

		/// <summary>
		/// Returns the pages of the model, as items that tell when pages come and go.
		/// </summary>
		public PageItems GetPages()
		{
			return items;
		}

		/// <summary>
		/// Makes each subdomain that the model reads, named as the subdomain reads its name.
		/// </summary>
		private class SubdomainTemplate : Template
		{
			public override Model.Domain Create()
			{
				return new Subdomain(new SubdomainView());
			}
		}

		/// <summary>
		/// The content of a subdomain: the part of the model it names.
		/// </summary>
		private class SubdomainView : App.Views.ViewHost
		{
			public SubdomainView()
				: base("")
			{
			}
		}
	}
}
