/// <summary>
/// Item created for each leaf child; it calls b(true) when built and uses ViewNodeState.
/// </summary>
public class ViewNode : ViewBase
{
	public ViewNode(NodeHandle handle, NodeEvent nodeEvent)
		: base(handle, nodeEvent)
	{
		((ItemHandle)this).b(true);
	}

	protected override ItemState CreateState()
	{
		return new ViewNodeState(this);
	}
}
