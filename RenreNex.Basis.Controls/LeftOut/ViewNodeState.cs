/// <summary>
/// Concrete state for ViewNode that passes its ItemHandle to AbstractNode and adds nothing.
/// </summary>
public class ViewNodeState : AbstractNode
{
	public ViewNodeState(ItemHandle handle)
		: base(handle)
	{
	}
}
