/// <summary>
/// Tracks the children of one child source. On link subscription it hooks the add, remove and
/// change events of that source when it is a ListSource or a TreeSource, and it attaches any
/// children already present. Each event is looked up into a LookupResult: its node part goes to
/// target and its item part stays on this handle. Items created for children are ViewNode
/// instances.
/// </summary>
public class LeafNode : LeafBase
{
	public LeafNode(Context context, NodeSource source)
		: base(context, source)
	{
		b(true);
	}

	protected override ItemHandle CreateChild(NodeEvent nodeEvent)
	{
		return new ViewNode(this, nodeEvent);
	}

	/// <summary>
	/// Hooks handlers only for ListSource or TreeSource, so any other source gets none. Children
	/// already present are still attached when Count is above zero, so they are not left out.
	/// </summary>
	protected override void SubscribeLinks()
	{
		base.SubscribeLinks();
		if (childSource.k() is ListSource)
		{
			ListSource listSource = (ListSource)(object)childSource.k();
			listSource.A(new RootSourceHandler(OnSourceAdded));
			listSource.B(new RootSourceHandler(OnSourceRemoved));
			listSource.B(new ChangeEntryHandler(OnEntryChanged));
		}
		else if (childSource.k() is TreeSource)
		{
			TreeSource treeSource = (TreeSource)(object)childSource.k();
			treeSource.A(new ParentEventHandler(OnParentAdded));
			treeSource.B(new ParentEventHandler(OnParentRemoved));
			treeSource.B(new HeaderSourceHandler(OnHeaderChanged));
			treeSource.A(new TailEventHandler(OnTailAdded));
			treeSource.B(new TailEventHandler(OnTailRemoved));
		}
		if (childSource.k().Count > 0)
		{
			AttachChildren(childSource.k());
		}
	}

	/// <summary>
	/// Undoes SubscribeLinks in reverse: handlers come off and children are detached before the
	/// base call, where subscription ran the base first.
	/// </summary>
	protected override void UnsubscribeLinks()
	{
		if (childSource.k() is ListSource)
		{
			ListSource listSource = (ListSource)(object)childSource.k();
			listSource.a(new RootSourceHandler(OnSourceAdded));
			listSource.b(new RootSourceHandler(OnSourceRemoved));
			listSource.b(new ChangeEntryHandler(OnEntryChanged));
		}
		else if (childSource.k() is TreeSource)
		{
			TreeSource treeSource = (TreeSource)(object)childSource.k();
			treeSource.a(new ParentEventHandler(OnParentAdded));
			treeSource.b(new ParentEventHandler(OnParentRemoved));
			treeSource.b(new HeaderSourceHandler(OnHeaderChanged));
			treeSource.a(new TailEventHandler(OnTailAdded));
			treeSource.b(new TailEventHandler(OnTailRemoved));
		}
		if (childSource.k().Count > 0)
		{
			DetachChildren(childSource.k());
		}
		base.UnsubscribeLinks();
	}

	private void OnSourceAdded(object sender, RootSource args)
	{
		AttachChild(((ParentEvent)args).A());
	}

	private void OnSourceRemoved(object sender, RootSource args)
	{
		DetachChild(((ParentEvent)args).A());
	}

	private void OnEntryChanged(object sender, ChangeEntry args)
	{
		RefreshChild(((ParentEvent)args).A());
	}

	private void OnParentAdded(object sender, ParentEvent args)
	{
		AttachChild(args.A());
	}

	private void OnParentRemoved(object sender, ParentEvent args)
	{
		DetachChild(args.A());
	}

	private void OnHeaderChanged(object sender, HeaderSource args)
	{
		RefreshChild(((ParentEvent)args).A());
	}

	private void OnTailAdded(object sender, TailEvent args)
	{
		AttachChildren(args.A());
	}

	private void OnTailRemoved(object sender, TailEvent args)
	{
		DetachChildren(args.A());
	}

	/// <summary>
	/// The node part of the result goes to target.L and the item part to l on this node. A null
	/// part is skipped.
	/// </summary>
	private void RefreshChild(NodeEvent nodeEvent)
	{
		LookupResult result = C(nodeEvent);
		if (result.A() != null)
		{
			target.L(result.A());
		}
		if (result.a() != null)
		{
			l(result.a());
		}
	}

	/// <summary>
	/// Lookup here goes through b, while DetachChild and RefreshChild use C.
	/// </summary>
	private void AttachChild(NodeEvent nodeEvent)
	{
		LookupResult result = ((NodeHandle)this).b(nodeEvent);
		if (result.A() != null)
		{
			((NodeLookup)target).p(result.A());
		}
		if (result.a() != null)
		{
			((NodeHandle)this).h(result.a());
		}
	}

	/// <summary>
	/// Brackets the whole batch between target.O and target.o. Nodes in the result reach target.aD
	/// and items reach L inside that one bracket. SubscribeLinks skips this call for an empty
	/// source.
	/// </summary>
	private void AttachChildren(System.Collections.ICollection children)
	{
		target.O();
		CollectionLookupResult result = ((NodeHandle)this).j(children);
		if (result.A() != null)
		{
			target.aD(result.A());
		}
		if (result.a() != null)
		{
			L(result.a());
		}
		target.o();
	}

	private void DetachChild(NodeEvent nodeEvent)
	{
		LookupResult result = C(nodeEvent);
		if (result.A() != null)
		{
			((NodeLookup)target).Q(result.A());
		}
		if (result.a() != null)
		{
			((NodeHandle)this).I(result.a());
		}
	}

	/// <summary>
	/// Mirror of AttachChildren: K does the lookup, target.ad takes nodes and l takes items, inside
	/// the same target.O/target.o bracket.
	/// </summary>
	private void DetachChildren(System.Collections.ICollection children)
	{
		target.O();
		CollectionLookupResult result = ((NodeHandle)this).K(children);
		if (result.A() != null)
		{
			target.ad(result.A());
		}
		if (result.a() != null)
		{
			l(result.a());
		}
		target.o();
	}
}
