/// <summary>
/// Drives the top of the tree from rootNode. It registers a handle for rootNode and watches
/// rootNode.c() as a ListSource or TreeSource. It creates a ChildNode for each source that appears
/// there, and LeafNode is its leaf type. Subscription runs the base, the root attach, the source
/// hooks and then the header handler; unsubscription runs the same steps in reverse order.
/// </summary>
public class RootNode : RootBase
{
	public RootNode(ParentContext context)
		: base(context)
	{
	}

	protected override NodeHandle CreateLeaf(NodeSource source)
	{
		return new LeafNode(this, source);
	}

	protected override TreeNodeSource CreateTreeNode(SourceCollection source)
	{
		return new ChildNode(this, source);
	}

	protected override void SubscribeRoot()
	{
		base.SubscribeRoot();
		AttachRoot();
		SubscribeSource();
		((NodeEvent)rootNode).B(new HeaderSourceHandler(OnRootHeaderChanged));
	}

	protected override void UnsubscribeRoot()
	{
		((NodeEvent)rootNode).b(new HeaderSourceHandler(OnRootHeaderChanged));
		UnsubscribeSource();
		DetachRoot();
		base.UnsubscribeRoot();
	}

	private void OnRootHeaderChanged(object sender, HeaderSource args)
	{
		// Looks up the existing handle for rootNode through I().A and passes it to c.
		c(((NodeLookup)this).I().A(rootNode));
	}

	/// <summary>
	/// Creates the root's handle with A and registers it with H. DetachRoot finds the handle again
	/// through I().A and passes it to h.
	/// </summary>
	private void AttachRoot()
	{
		((NodeLookup)this).H(((NodeLookup)this).A((NodeSource)rootNode));
	}

	private void DetachRoot()
	{
		((NodeLookup)this).h(((NodeLookup)this).I().A(rootNode));
	}

	/// <summary>
	/// Any source type other than ListSource or TreeSource gets no handlers. A non-empty source
	/// still has its current entries passed through O and then P, so entries present before
	/// subscription are handled too.
	/// </summary>
	private void SubscribeSource()
	{
		if (rootNode.c() is ListSource)
		{
			ListSource listSource = (ListSource)(object)rootNode.c();
			listSource.A(new RootSourceHandler(OnSourceAdded));
			listSource.B(new RootSourceHandler(OnSourceRemoved));
			listSource.B(new ChangeEntryHandler(OnEntryChanged));
		}
		else if (rootNode.c() is TreeSource)
		{
			TreeSource treeSource = (TreeSource)(object)rootNode.c();
			treeSource.A(new ParentEventHandler(OnParentAdded));
			treeSource.B(new ParentEventHandler(OnParentRemoved));
			treeSource.B(new HeaderSourceHandler(OnHeaderChanged));
			treeSource.A(new TailEventHandler(OnTailAdded));
			treeSource.B(new TailEventHandler(OnTailRemoved));
		}
		if (rootNode.c().Count > 0)
		{
			P(O(rootNode.c()));
		}
	}

	private void UnsubscribeSource()
	{
		if (rootNode.c() is ListSource)
		{
			ListSource listSource = (ListSource)(object)rootNode.c();
			listSource.a(new RootSourceHandler(OnSourceAdded));
			listSource.b(new RootSourceHandler(OnSourceRemoved));
			listSource.b(new ChangeEntryHandler(OnEntryChanged));
		}
		else if (rootNode.c() is TreeSource)
		{
			TreeSource treeSource = (TreeSource)(object)rootNode.c();
			treeSource.a(new ParentEventHandler(OnParentAdded));
			treeSource.b(new ParentEventHandler(OnParentRemoved));
			treeSource.b(new HeaderSourceHandler(OnHeaderChanged));
			treeSource.a(new TailEventHandler(OnTailAdded));
			treeSource.b(new TailEventHandler(OnTailRemoved));
		}
		if (rootNode.c().Count > 0)
		{
			p(o(rootNode.c()));
		}
	}

	/// <summary>
	/// Each added entry gets a new ChildNode from CreateTreeNode. Removed and changed entries are
	/// found through Context.a and passed to f or e. An entry that cannot be cast to
	/// SourceCollection throws InvalidCastException.
	/// </summary>
	private void OnSourceAdded(object sender, RootSource args)
	{
		F(CreateTreeNode((SourceCollection)(object)((ParentEvent)args).A()));
	}

	private void OnSourceRemoved(object sender, RootSource args)
	{
		f(((Context)this).a((SourceCollection)(object)((ParentEvent)args).A()));
	}

	private void OnEntryChanged(object sender, ChangeEntry args)
	{
		e(((Context)this).a((SourceCollection)(object)((ParentEvent)args).A()));
	}

	private void OnParentAdded(object sender, ParentEvent args)
	{
		F(CreateTreeNode((SourceCollection)(object)args.A()));
	}

	private void OnParentRemoved(object sender, ParentEvent args)
	{
		f(((Context)this).a((SourceCollection)(object)args.A()));
	}

	private void OnHeaderChanged(object sender, HeaderSource args)
	{
		e(((Context)this).a((SourceCollection)(object)((ParentEvent)args).A()));
	}

	/// <summary>
	/// Batch tail events take the same O-then-P path as the first entries, and removals take o then
	/// p, as UnsubscribeSource does.
	/// </summary>
	private void OnTailAdded(object sender, TailEvent args)
	{
		P(O(args.A()));
	}

	private void OnTailRemoved(object sender, TailEvent args)
	{
		p(o(args.A()));
	}
}
