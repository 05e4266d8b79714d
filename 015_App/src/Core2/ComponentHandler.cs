namespace Core2
{
	public delegate void ComponentHandler(object sender, global::Core.ComponentBase component);
}
