/// <summary>
/// Keeps node handles and item handles in step with events from an event bus, turning each added,
/// removed, changed or reset event into an attach, detach, refresh or release of the handles found
/// for it. Events come at three levels: one node (ParentEvent), one node within a source
/// (LinkSource), and a collection of nodes within a source (ItemSource). Add and remove steps call
/// owner.O and owner.o through BeginUpdate and EndUpdate. Change and reset steps also raise and
/// lower depth, and call owner.G().G() when depth comes back to zero. Four nested handler classes
/// forward the same events to these private methods.
/// </summary>
public class ChildNode : NodeBase
{
	public ChildNode(Context context, SourceCollection source)
		: base(context, source)
	{
	}

	/// <summary>
	/// Finds the handle already registered for source through the owner's NodeLookup and asserts
	/// that it exists before wrapping it in a ChildNodeHandle. A found handle of any type other
	/// than LeafNode makes the cast throw InvalidCastException.
	/// </summary>
	protected override NodeHandle CreateNode(NodeSource source)
	{
		NodeHandle parent = ((NodeLookup)owner).I().A(source);
		System.Diagnostics.Trace.Assert(parent != null, "parent != null");
		return new ChildNodeHandle(this, (LeafNode)parent);
	}

	/// <summary>
	/// Calls the base first. It then registers twelve delegates, one each for added, removed,
	/// changed and reset on each of the three event kinds, through I, J, K and L. Last it passes an
	/// ExpandHandler through C and a CollapseHandler through c.
	/// </summary>
	protected override void SubscribeHandlers()
	{
		base.SubscribeHandlers();
		EventBus bus = eventBus.b();
		bus.I(new ParentEventHandler(OnParentAdded));
		bus.J(new ParentEventHandler(OnParentRemoved));
		bus.K(new ParentEventHandler(OnParentChanged));
		bus.L(new ParentEventHandler(OnParentReset));
		bus.I(new LinkSourceHandler(OnLinkAdded));
		bus.J(new LinkSourceHandler(OnLinkRemoved));
		bus.K(new LinkSourceHandler(OnLinkChanged));
		bus.L(new LinkSourceHandler(OnLinkReset));
		bus.I(new ItemSourceHandler(OnItemAdded));
		bus.J(new ItemSourceHandler(OnItemRemoved));
		bus.K(new ItemSourceHandler(OnItemChanged));
		bus.L(new ItemSourceHandler(OnItemReset));
		bus.C(new ExpandHandler(this));
		bus.c(new CollapseHandler(this));
	}

	/// <summary>
	/// Mirrors SubscribeHandlers with the lowercase i, j, k and l for the same twelve delegates.
	/// Each delegate is built anew from the same target and method.
	/// </summary>
	protected override void UnsubscribeHandlers()
	{
		base.UnsubscribeHandlers();
		EventBus bus = eventBus.b();
		bus.i(new ParentEventHandler(OnParentAdded));
		bus.j(new ParentEventHandler(OnParentRemoved));
		bus.k(new ParentEventHandler(OnParentChanged));
		bus.l(new ParentEventHandler(OnParentReset));
		bus.i(new LinkSourceHandler(OnLinkAdded));
		bus.j(new LinkSourceHandler(OnLinkRemoved));
		bus.k(new LinkSourceHandler(OnLinkChanged));
		bus.l(new LinkSourceHandler(OnLinkReset));
		bus.i(new ItemSourceHandler(OnItemAdded));
		bus.j(new ItemSourceHandler(OnItemRemoved));
		bus.k(new ItemSourceHandler(OnItemChanged));
		bus.l(new ItemSourceHandler(OnItemReset));
		bus.C(new RefreshHandler(this));
		bus.c(new ReleaseHandler(this));
	}

	/// <summary>
	/// Each of the twelve handlers only unpacks args and forwards. Parent events pass the node.
	/// Link events pass the node read through the ParentEvent view, plus the source. Item events
	/// pass the collection read through the TailEvent view, plus the source.
	/// </summary>
	private void OnParentAdded(object sender, ParentEvent args)
	{
		AddNode(args.A());
	}

	private void OnParentRemoved(object sender, ParentEvent args)
	{
		RemoveNode(args.A());
	}

	private void OnLinkAdded(object sender, LinkSource args)
	{
		AddNode(((ParentEvent)args).A(), args.A());
	}

	private void OnLinkRemoved(object sender, LinkSource args)
	{
		RemoveNode(((ParentEvent)args).A(), args.A());
	}

	private void OnItemAdded(object sender, ItemSource args)
	{
		AddNodes(((TailEvent)args).A(), args.A());
	}

	private void OnItemRemoved(object sender, ItemSource args)
	{
		RemoveNodes(((TailEvent)args).A(), args.A());
	}

	private void OnParentChanged(object sender, ParentEvent args)
	{
		ChangeNode(args.A());
	}

	private void OnParentReset(object sender, ParentEvent args)
	{
		ResetNode(args.A());
	}

	private void OnLinkChanged(object sender, LinkSource args)
	{
		ChangeNode(((ParentEvent)args).A(), args.A());
	}

	private void OnLinkReset(object sender, LinkSource args)
	{
		ResetNode(((ParentEvent)args).A(), args.A());
	}

	private void OnItemChanged(object sender, ItemSource args)
	{
		ChangeNodes(((TailEvent)args).A(), args.A());
	}

	private void OnItemReset(object sender, ItemSource args)
	{
		ResetNodes(((TailEvent)args).A(), args.A());
	}

	/// <summary>
	/// BeginUpdate and EndUpdate are never paired inside one method: add paths call only
	/// BeginUpdate and remove paths call only EndUpdate. The owner.O and owner.o calls therefore
	/// balance only when adds and removes balance.
	/// </summary>
	private void BeginUpdate()
	{
		owner.O();
	}

	private void EndUpdate()
	{
		owner.o();
	}

	/// <summary>
	/// Raises depth before owner.O, and EndNestedUpdate undoes the two in reverse order. Change
	/// paths call only this method and reset paths call only EndNestedUpdate.
	/// </summary>
	private void BeginNestedUpdate()
	{
		IncrementDepth();
		owner.O();
	}

	private void EndNestedUpdate()
	{
		owner.o();
		DecrementDepth();
	}

	private void IncrementDepth()
	{
		depth++;
	}

	/// <summary>
	/// Calls owner.G().G() only when depth falls to exactly zero. Example: two change events take
	/// depth from 0 to 2. The first reset leaves 1 and calls nothing; the second leaves 0 and makes
	/// the call once. A reset with no prior change takes depth negative, and later decrements skip
	/// zero.
	/// </summary>
	private void DecrementDepth()
	{
		int remaining = --depth;
		if (remaining == 0)
		{
			owner.G().G();
		}
	}

	/// <summary>
	/// Turns the event's node into its handle with B and attaches it. The event is cast to
	/// NodeSource through object, so an event that is not also a NodeSource throws
	/// InvalidCastException.
	/// </summary>
	private void AddNode(NodeEvent nodeEvent)
	{
		BeginUpdate();
		AttachHandle(B((NodeSource)(object)nodeEvent));
	}

	private void RemoveNode(NodeEvent nodeEvent)
	{
		// Lookup here uses a, where AddNode uses B. The handle is detached before EndUpdate runs.
		DetachHandle(a((NodeSource)(object)nodeEvent));
		EndUpdate();
	}

	private void ChangeNode(NodeEvent nodeEvent)
	{
		BeginNestedUpdate();
		RefreshHandle(a((NodeSource)(object)nodeEvent));
	}

	private void ResetNode(NodeEvent nodeEvent)
	{
		ReleaseHandle(a((NodeSource)(object)nodeEvent));
		EndNestedUpdate();
	}

	/// <summary>
	/// Resolves the source's handle with a, then asks that handle, through f, for a LookupResult.
	/// Its A part is a node handle and its a part is an item handle, and each part is acted on only
	/// when non-null. A result may therefore attach a handle, an item under handle, both, or
	/// nothing.
	/// </summary>
	private void AddNode(NodeEvent nodeEvent, NodeSource source)
	{
		BeginUpdate();
		NodeHandle handle = a(source);
		LookupResult result = handle.f(nodeEvent);
		if (result.A() != null)
		{
			AttachHandle(result.A());
		}
		if (result.a() != null)
		{
			AttachItem(result.a(), handle);
		}
	}

	/// <summary>
	/// Same shape as the add, but the lookup goes through F and the detach steps run before
	/// EndUpdate.
	/// </summary>
	private void RemoveNode(NodeEvent nodeEvent, NodeSource source)
	{
		NodeHandle handle = a(source);
		LookupResult result = handle.F(nodeEvent);
		if (result.A() != null)
		{
			DetachHandle(result.A());
		}
		if (result.a() != null)
		{
			DetachItem(result.a(), handle);
		}
		EndUpdate();
	}

	private void ChangeNode(NodeEvent nodeEvent, NodeSource source)
	{
		BeginNestedUpdate();
		NodeHandle handle = a(source);
		LookupResult result = handle.F(nodeEvent);
		if (result.A() != null)
		{
			RefreshHandle(result.A());
		}
		if (result.a() != null)
		{
			RefreshItem(result.a(), handle);
		}
	}

	/// <summary>
	/// Releases the node part before the item part, then calls EndNestedUpdate, which may call
	/// owner.G().G() if depth reaches zero.
	/// </summary>
	private void ResetNode(NodeEvent nodeEvent, NodeSource source)
	{
		NodeHandle handle = a(source);
		LookupResult result = handle.F(nodeEvent);
		if (result.A() != null)
		{
			ReleaseHandle(result.A());
		}
		if (result.a() != null)
		{
			ReleaseItem(result.a(), handle);
		}
		EndNestedUpdate();
	}

	/// <summary>
	/// Collection form: V looks up the whole collection at once. It gives node handles in A and
	/// item handles in a, and each is acted on only when non-null.
	/// </summary>
	private void AddNodes(System.Collections.ICollection nodes, NodeSource source)
	{
		BeginUpdate();
		NodeHandle handle = a(source);
		CollectionLookupResult result = handle.V(nodes);
		if (result.A() != null)
		{
			AttachHandles(result.A());
		}
		if (result.a() != null)
		{
			AttachItems(result.a(), handle);
		}
	}

	/// <summary>
	/// Remove, change and reset of collections look up through u, where AddNodes uses V.
	/// </summary>
	private void RemoveNodes(System.Collections.ICollection nodes, NodeSource source)
	{
		NodeHandle handle = a(source);
		CollectionLookupResult result = handle.u(nodes);
		if (result.A() != null)
		{
			DetachHandles(result.A());
		}
		if (result.a() != null)
		{
			DetachItems(result.a(), handle);
		}
		EndUpdate();
	}

	private void ChangeNodes(System.Collections.ICollection nodes, NodeSource source)
	{
		BeginNestedUpdate();
		NodeHandle handle = a(source);
		CollectionLookupResult result = handle.u(nodes);
		if (result.A() != null)
		{
			RefreshHandles(result.A());
		}
		if (result.a() != null)
		{
			RefreshItems(result.a(), handle);
		}
	}

	private void ResetNodes(System.Collections.ICollection nodes, NodeSource source)
	{
		NodeHandle handle = a(source);
		CollectionLookupResult result = handle.u(nodes);
		if (result.A() != null)
		{
			ReleaseHandles(result.A());
		}
		if (result.a() != null)
		{
			ReleaseItems(result.a(), handle);
		}
		EndNestedUpdate();
	}

	/// <summary>
	/// Runs F, then v, then b(true), so b is set true last. DetachHandle reverses F and v as x then
	/// f, and ReleaseHandle clears b first.
	/// </summary>
	private void AttachHandle(NodeHandle handle)
	{
		F(handle);
		handle.v();
		handle.b(true);
	}

	private void DetachHandle(NodeHandle handle)
	{
		handle.x();
		f(handle);
	}

	private void RefreshHandle(NodeHandle handle)
	{
		G(handle);
		handle.W();
	}

	private void ReleaseHandle(NodeHandle handle)
	{
		handle.b(false);
		handle.Y();
		g(handle);
		base.I(handle);
	}

	/// <summary>
	/// K registers the whole collection first. Two passes follow, so every handle has had v before
	/// any handle gets b(true).
	/// </summary>
	private void AttachHandles(System.Collections.ICollection handles)
	{
		K(handles);
		foreach (object obj in handles)
		{
			((NodeHandle)obj).v();
		}
		foreach (object obj in handles)
		{
			((NodeHandle)obj).b(true);
		}
	}

	/// <summary>
	/// x runs on every handle before k takes the collection, the reverse of AttachHandles.
	/// </summary>
	private void DetachHandles(System.Collections.ICollection handles)
	{
		foreach (object obj in handles)
		{
			((NodeHandle)obj).x();
		}
		k(handles);
	}

	private void RefreshHandles(System.Collections.ICollection handles)
	{
		L(handles);
		foreach (object obj in handles)
		{
			((NodeHandle)obj).W();
		}
	}

	/// <summary>
	/// In two passes, every handle gets b(false) before any gets Y. Then l and P take the whole
	/// collection, matching g and base.I in ReleaseHandle.
	/// </summary>
	private void ReleaseHandles(System.Collections.ICollection handles)
	{
		foreach (object obj in handles)
		{
			((NodeHandle)obj).b(false);
		}
		foreach (object obj in handles)
		{
			((NodeHandle)obj).Y();
		}
		l(handles);
		P(handles);
	}

	/// <summary>
	/// Items follow the handle pattern on their owning NodeHandle: m takes the item before u and
	/// b(true), and DetachItem calls w before N.
	/// </summary>
	private void AttachItem(ItemHandle item, NodeHandle handle)
	{
		handle.m(item);
		item.u();
		item.b(true);
	}

	private void DetachItem(ItemHandle item, NodeHandle handle)
	{
		item.w();
		handle.N(item);
	}

	private void RefreshItem(ItemHandle item, NodeHandle handle)
	{
		handle.n(item);
		item.V();
	}

	/// <summary>
	/// Clears b first, then calls X, then passes the item to O and then p on the owning handle.
	/// </summary>
	private void ReleaseItem(ItemHandle item, NodeHandle handle)
	{
		item.b(false);
		item.X();
		handle.O(item);
		handle.p(item);
	}

	/// <summary>
	/// Same two-pass order as AttachHandles: q takes all items, then every item gets u before any
	/// item gets b(true).
	/// </summary>
	private void AttachItems(System.Collections.ICollection items, NodeHandle handle)
	{
		handle.q(items);
		foreach (object obj in items)
		{
			((ItemHandle)obj).u();
		}
		foreach (object obj in items)
		{
			((ItemHandle)obj).b(true);
		}
	}

	private void DetachItems(System.Collections.ICollection items, NodeHandle handle)
	{
		foreach (object obj in items)
		{
			((ItemHandle)obj).w();
		}
		handle.R(items);
	}

	private void RefreshItems(System.Collections.ICollection items, NodeHandle handle)
	{
		handle.r(items);
		foreach (object obj in items)
		{
			((ItemHandle)obj).V();
		}
	}

	private void ReleaseItems(System.Collections.ICollection items, NodeHandle handle)
	{
		foreach (object obj in items)
		{
			((ItemHandle)obj).b(false);
		}
		foreach (object obj in items)
		{
			((ItemHandle)obj).X();
		}
		handle.S(items);
		handle.w(items);
	}

	/// <summary>
	/// Forwards only add events of all three kinds to the node's private add methods, which it can
	/// reach because it is nested. CollapseHandler, RefreshHandler and ReleaseHandler do the same
	/// for remove, change and reset.
	/// </summary>
	private class ExpandHandler : IHandler
	{
		private readonly ChildNode node;

		public ExpandHandler(ChildNode node)
		{
			this.node = node;
		}

		public void HandleParentAdded(object sender, ParentEvent args)
		{
			node.AddNode(args.A());
		}

		public void HandleLinkAdded(object sender, LinkSource args)
		{
			node.AddNode(((ParentEvent)args).A(), args.A());
		}

		public void HandleItemAdded(object sender, ItemSource args)
		{
			node.AddNodes(((TailEvent)args).A(), args.A());
		}
	}

	private class CollapseHandler : IHandler
	{
		private readonly ChildNode node;

		public CollapseHandler(ChildNode node)
		{
			this.node = node;
		}

		public void HandleParentRemoved(object sender, ParentEvent args)
		{
			node.RemoveNode(args.A());
		}

		public void HandleLinkRemoved(object sender, LinkSource args)
		{
			node.RemoveNode(((ParentEvent)args).A(), args.A());
		}

		public void HandleItemRemoved(object sender, ItemSource args)
		{
			node.RemoveNodes(((TailEvent)args).A(), args.A());
		}
	}

	private class RefreshHandler : IHandler
	{
		private readonly ChildNode node;

		public RefreshHandler(ChildNode node)
		{
			this.node = node;
		}

		public void HandleParentChanged(object sender, ParentEvent args)
		{
			node.ChangeNode(args.A());
		}

		public void HandleLinkChanged(object sender, LinkSource args)
		{
			node.ChangeNode(((ParentEvent)args).A(), args.A());
		}

		public void HandleItemChanged(object sender, ItemSource args)
		{
			node.ChangeNodes(((TailEvent)args).A(), args.A());
		}
	}

	private class ReleaseHandler : IHandler
	{
		private readonly ChildNode node;

		public ReleaseHandler(ChildNode node)
		{
			this.node = node;
		}

		public void HandleParentReset(object sender, ParentEvent args)
		{
			node.ResetNode(args.A());
		}

		public void HandleLinkReset(object sender, LinkSource args)
		{
			node.ResetNode(((ParentEvent)args).A(), args.A());
		}

		public void HandleItemReset(object sender, ItemSource args)
		{
			node.ResetNodes(((TailEvent)args).A(), args.A());
		}
	}
}
