/*
 * Adds a parameterless constructor that calls the string-taking constructor with an empty string.
 */
namespace App.Diagrams.Bases
{
	public abstract partial class HostedControlBase
	{
		protected HostedControlBase() : this(string.Empty)
		{
		}
	}
}
