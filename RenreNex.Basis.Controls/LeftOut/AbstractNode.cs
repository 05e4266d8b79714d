/// <summary>
/// Abstract layer over NodeStateBase that only forwards an ItemHandle to the base constructor and
/// adds nothing else.
/// </summary>
public abstract class AbstractNode : NodeStateBase
{
	protected AbstractNode(ItemHandle handle)
		: base(handle)
	{
	}
}
