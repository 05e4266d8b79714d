/*
 * Builds a component descriptor by passing the given name straight to the base constructor.
 */
using App.Diagrams.Links;

namespace App.Diagrams.Elements
{
	public partial class ComponentDescriptor
	{
		public ComponentDescriptor(string name) : base(name)
		{
		}
	}
}
