using System;
using System.Resources;
using Avalonia.Controls;

using RenreNex.UI.Projects;

namespace RenreNex.UI.Domains
{
	/// <summary>
	/// The editor of the subdomains of the project.
	/// </summary>
	public class SubdomainEditor : DiagramEditor
	{
		private static readonly string subdomainsText =
			new ResourceManager(typeof(SubdomainEditor)).GetString("subdomainsText");

		protected override string GetTitle(object element)
		{
			return subdomainsText;
		}

		protected override Control CreateContent(object element)
		{
			return new TextBlock();
		}
	}
}
