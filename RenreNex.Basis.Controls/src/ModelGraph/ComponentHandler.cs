/*
 * Declares the callback shape for notifications that carry a component.
 */
namespace ModelGraph
{
	public delegate void ComponentHandler(object sender, global::Core.ComponentBase component);
}
