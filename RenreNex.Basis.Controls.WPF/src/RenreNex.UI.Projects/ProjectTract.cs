using Model;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// A tract of a project: the entire model of its runtime, or one of the runtime's subdomains.
	/// </summary>
	public class ProjectTract
	{
		private readonly ProjectRuntime runtime;
		private readonly Subdomain subdomain;

		/// <summary>
		/// The tract of the entire model.
		/// </summary>
		public ProjectTract(ProjectRuntime runtime)
			: this(runtime, null)
		{
		}

		/// <summary>
		/// The tract of a subdomain of the model.
		/// </summary>
		public ProjectTract(ProjectRuntime runtime, Subdomain subdomain)
		{
			this.runtime = runtime;
			this.subdomain = subdomain;
		}

		/// <summary>
		/// Returns the runtime the tract belongs to.
		/// </summary>
		public ProjectRuntime a()
		{
			return runtime;
		}

		/// <summary>
		/// Returns the name of the tract: the title of the model or the name of the subdomain.
		/// </summary>
		public string A()
		{
			return subdomain == null ? runtime.GetText() : subdomain.GetName();
		}

		/// <summary>
		/// Whether the tract is still active: the entire model always is.
		/// </summary>
		public bool d()
		{
			return subdomain == null || subdomain.IsActive();
		}

		/// <summary>
		/// Whether the tract is shown in the navigation: the entire model, or a subdomain that the
		/// runtime still holds.
		/// </summary>
		public bool f()
		{
			return subdomain == null || runtime.Subdomains.IndexOf(subdomain) >= 0;
		}
	}
}
