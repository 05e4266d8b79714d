using System;
using System.Text;
using Core;
using ModelGraph;
using CodeDomAdapters;

namespace Blocks {


/// <summary>
/// Defines the unlink block.
/// </summary>
public class UnlinkBlock2: Node
{
	/// <summary>
	/// Defines a whole block.
	/// </summary>
	public UnlinkBlock2(SourceSpan x, Node body1, Node transfer, Node body2)
		: base(x)
	{
		this.body1 = body1;
		this.transferBody = transfer;
		this.body2 = body2;
	}

	/// <summary>
	/// Get the first body code.
	/// </summary>
	public Node GetInput()
	{
		return this.body1;
	}

	/// <summary>
	/// Get the transfer code.
	/// </summary>
	public Node GetTransfer()
	{
		return this.transferBody;
	}

	/// <summary>
	/// Get the second body code.
	/// </summary>
	public Node GetOutput()
	{
		return this.body2;
	}

	/// <summary>
	/// Return a string representation of the block.
	/// </summary>
	public override string ToString()
	{
		// This renders the two bodies around a transfer(...) wrapper. All three parts must be
		// non-null, or ToString throws.
		return "Block.unlinkN(" + this.body1.ToString () + ", transfer(" + transferBody.ToString () + "), " + body2.ToString() + ")";
	}

	private Node body1;
	private Node transferBody;
	private Node body2;
}

/// <summary>
/// Defines a list of expressions.
/// </summary>
public class ArrayNode : Node
{
	/// <summary>
	/// Defines the list.
	/// </summary>
	public ArrayNode (SourceSpan x, Node[] xs)
		: base(x)
	{
		this.exprs = xs;
	}

	/// <summary>
	/// Get the expressions.
	/// </summary>
	public Node[] GetItems()
	{
		return this.exprs;
	}

	/// <summary>
	/// Return a string representation of the list.
	/// </summary>
	public override string ToString()
	{
		// The parts are separated by a comma and a space with no trailing separator. For example,
		// items a and b give "(a, b)", and an empty array gives "()".
		var buffer = new StringBuilder ();
		buffer.Append ("(");
		for (var i = 0; i < this.exprs.Length; i++) 
		{
			if (i > 0) 
			{ buffer.Append (", ").Append (this.exprs [i].ToString ()); }
			else
			{ buffer.Append (this.exprs [i].ToString ()); }
		}
		buffer.Append (")");
		return buffer.ToString ();
	}

	/// <summary>
	/// Return code by the specified expression after the syntax analysis phase.
	/// </summary>
	public override string ToText() 
	{
		var buffer = new StringBuilder ();
		for (var i = 0; i < this.exprs.Length; i++) 
		{
			if (i > 0) 
			{ buffer.Append (", ").Append (this.exprs [i].ToString ()); }
			else
			{ buffer.Append (this.exprs [i].ToString ()); }
		}
		return buffer.ToString ();
	}

	private Node[] exprs;
}

/// <summary>
/// Defines xyChart{...} statement.
/// </summary>
public class XyChart : Node
{
	/// <summary>
	/// Initializes a new instance of the statement.
	/// </summary>
	public XyChart(SourceSpan x, XyChartData y)
		: base(x)
	{
		this.seriesX = y.SeriesX;
		this.seriesY = y.SeriesY;
		this.width = y.Width;
		this.height = y.Height;
	}

	/// <summary>
	/// Gets the X-Series.
	/// </summary>
	public string GetSeriesX()
	{
		return this.seriesX;
	}

	/// <summary>
	/// Gets the Y-Series.
	/// </summary>
	public string[] GetSeriesY()
	{
		return this.seriesY;
	}

	/// <summary>
	/// Gets the width if it is defined.
	/// </summary>
	public int? GetWidth()
	{
		return this.width;
	}

	/// <summary>
	/// Gets the height if it is defined.
	/// </summary>
	public int? GetHeight()
	{
		return this.height;
	}

	/// <summary>
	/// Return a string representation of the statement.
	/// </summary>
	public override string ToString()
	{
		var buffer = new StringBuilder ();
		buffer.Append ("xyChart { \n");
		if (this.seriesX != null) 
		{
			buffer.Append ("  seriesX = " + this.seriesX + ";\n");
		}
		// SeriesY is always written out, even when it is empty, while SeriesX, width and height
		// appear only when they are set. For example, an empty list renders as "seriesY = [];".
		buffer.Append ("  seriesY = [");
		var k = true;
		foreach (var t in this.seriesY) 
		{
			if (k) 
			{ k = false; }
			else
			{ buffer.Append (", "); }
			buffer.Append (t);
		}
		buffer.Append ("];\n");
		if (this.width != null) 
		{
			buffer.Append ("  width = " + this.width + ";\n");
		}
		if (this.height != null) 
		{
			buffer.Append ("  height = " + this.height + ";\n");
		}
		buffer.Append ("}");
		return buffer.ToString ();
	}

	private string seriesX;
	private string[] seriesY;
	private int? width;
	private int? height;
}

/// <summary>
/// Defines a syntax error.
/// </summary>
public class SyntaxError : ErrorBase
{
	/// <summary>
	/// Initializes a new instance of the error.
	/// </summary>
	public SyntaxError(SourceSpan x, string y)
		: base(x, y)
	{

	}
}
}
namespace Core 
{

// Holds parameters of the xyChart statement.
public class XyChartData
{
	public XyChartData()
	{
		// SeriesY starts as an empty array rather than null, so XyChart.ToString can loop over it
		// even when no Y series was given.
		this.SeriesY = new string[0];
	}

	public string SeriesX;
	public string[] SeriesY;
	public int? Width;
	public int? Height;
}

}
namespace CodeDomAdapters
{

/// <summary>
/// Defines an error: semicolon expected.
/// </summary>
public class MissingSemicolonError : ErrorBase
{
	/// <summary>
	/// Initializes a new instance of the error.
	/// </summary>
	public MissingSemicolonError(SourceSpan x)
		: base(x, MissingSemicolonError.Message)
	{

	}

	private static readonly string Message = "Expected the semicolon symbol";
}

/// <summary>
/// Defines an error: 'then' expected.
/// </summary>
public class MissingThenError : ErrorBase
{
	/// <summary>
	/// Initializes a new instance of the error.
	/// </summary>
	public MissingThenError(SourceSpan x)
		: base(x, MissingThenError.Message)
	{

	}

	private static readonly string Message = "Expected the 'then' keyword";
}

/// <summary>
/// Defines a parse error.
/// </summary>
public class ParseError : ErrorBase
{
	/// <summary>
	/// Initializes a new instance of the error.
	/// </summary>
	public ParseError(SourceSpan x, string y)
		: base(x, y)
	{

	}

	/// <summary>
	/// Initializes a new instance of the error.
	/// </summary>
	public ParseError(SourceSpan x, string y, Exception yi)
		: base(x, y, yi)
	{

	}
}

}
namespace App.Expressions
{

/// <summary>
/// Represents a domain binder.
/// </summary>
public class Domain : TrackedSet
{
	/// <summary>
	/// Creates a new domain binder.
	/// </summary>
	public Domain(ModelingSystem x) : this(x, null)
	{
	}

	/// <summary>
	/// Creates a new domain binder using the specified parent.
	/// </summary>
	public Domain(Domain x) : this(x.Owner(), x)
	{
	}

	private Domain(ModelingSystem x, Domain y)
	{
		// Take the next value of a shared static counter as this binder's id, so every binder
		// created in the process gets a distinct number starting at 0. The read and the increment
		// are two separate steps with no lock, so this only holds while binders are created from
		// one thread.
		long z1 = Domain.nextId;
		Domain.nextId = z1 + 1;
		this.id = z1;
		this.model = x;
		this.parent = y;
		// CreateContext is virtual and runs before the scope and the function tables below are
		// assigned. An override must not read those fields, because they are still null at this
		// point.
		this.context = this.CreateContext();
		this.scope = new NodeList();
		this.firstFunctions = new LinkedCollection();
		this.secondFunctions = new LinkedCollection();
		this.thirdFunctions = new LinkedCollection();
		// The component set wraps the same three tables that RouteTransition and
		// RouteTransitionAlt change. Adding to or removing from a table is therefore seen through
		// GetStartedView without any copying.
		this.components = new ComponentSet(this.firstFunctions, this.secondFunctions, this.thirdFunctions);
	}

	/// <summary>
	/// Get the semantic domain definition.
	/// </summary>
	public ModelingSystem Owner()
	{
		return this.model;
	}

	/// <summary>
	/// Get the parent binder or null.
	/// </summary>
	public Domain GetOpenedView()
	{
		return this.parent;
	}

	/// <summary>
	/// Retrieves the context.
	/// </summary>
	public ChangeArgs GetClosedView()
	{
		return this.context;
	}

	/// <summary>
	/// Retrieves a hash of functions.
	/// </summary>
	public IComponentIndexer GetStartedView()
	{
		return this.components;
	}

	/// <summary>
	/// Get the lexical environment.
	/// </summary>
	public override ModelCollection GetSnapshot()
	{
		return this.scope;
	}

	/// <summary>
	/// Return a string representation of the binder.
	/// </summary>
	public override string ToString()
	{
		// The text is the dotted chain of ids from the outermost binder down to this one. A root
		// binder prints as an empty string, because its own id is never appended.
		return this.GetStoppedView().ToString();
	}

	/// <summary>
	/// Return the ID of this binder.
	/// </summary>
	public virtual StringBuilder GetStoppedView()
	{
		// The root binder adds no segment, so it contributes nothing to the path of its
		// descendants.
		if (this.parent == null) 
		{
			return new StringBuilder ();
		}
		// Build the parent's path first so segments appear outermost first. The parent returns a
		// fresh builder each time, so appending to it here does not alter any other result.
		var buffer = this.parent.GetStoppedView ();
		// Add a separator only when an outer segment exists. For example, with a root, a child
		// with id 3 and a grandchild with id 7, the result is "(domain-3).(domain-7)". The child
		// of a root gives just "(domain-3)".
		buffer.Append (buffer.Length > 0 ? "." : "");
		buffer.Append ("(domain-").Append(this.id).Append(")");
		return buffer;
	}

	/// <summary>
	/// Create a new context.
	/// </summary>
	protected virtual ChangeArgs CreateContext()
	{
		return new NodeTree (this);
	}

	/// <summary>
	/// Each lifecycle hook runs the base handling first and then passes the same set to the domain
	/// model, so the model sees an event only after this binder has processed it.
	/// </summary>
	protected override void OnOpening(TrackedSet x)
	{
		base.OnOpening(x);
		this.model.AddObject(x);
	}

	protected override void OnOpened(TrackedSet x)
	{
		base.OnOpened(x);
		this.model.RemoveObject(x);
	}

	protected override void OnBegin(TrackedSet x)
	{
		base.OnBegin(x);
		this.model.AddObjectLink(x);
	}

	protected override void OnFinish(TrackedSet x)
	{
		base.OnFinish(x);
		this.model.RemoveObjectLink(x);
	}

	protected override void OnLoad(TrackedSet x)
	{
		base.OnLoad(x);
		this.model.AddObjectSlot(x);
	}

	protected override void OnUnload(TrackedSet x)
	{
		base.OnUnload(x);
		this.model.RemoveObjectSlot(x);
	}

	protected override void OnInit(TrackedSet x)
	{
		base.OnInit(x);
		this.model.AddObjectGroup(x);
	}

	protected override void OnProcess(TrackedSet x, IRunnable y)
	{
		base.OnProcess(x, y);
		this.model.NotifyObject(x, y);
	}

	protected override void OnClose(TrackedSet x)
	{
		base.OnClose(x);
		this.model.RemoveObjectGroup(x);
	}

	internal void ForwardStart(NodeBase x)
	{
		base.CreateRequest(x);
	}

	internal void ForwardStop(NodeBase x)
	{
		base.OnCreated(x);
	}

	internal void ForwardPause(NodeBase x)
	{
		base.OnNodeStarting(x);
	}

	internal void ForwardResume(NodeBase x)
	{
		base.OnNodeStarted(x);
	}

	internal void ForwardAbort(NodeBase x)
	{
		base.OnNodeStopping(x);
	}

	internal void ForwardRetry(NodeBase x)
	{
		base.OnNodeStopped(x);
	}

	internal void ForwardSkip(NodeBase x)
	{
		base.OnNodeSuspending(x);
	}

	internal void ForwardFinish(NodeBase x)
	{
		base.OnNodeSuspended(x);
	}

	internal void ForwardCancel(NodeBase x)
	{
		base.OnNodeLeft(x);
	}

	internal void ForwardReset(NodeBase x)
	{
		base.OnNodeDisposed(x);
	}

	internal void ForwardJoin(NodeBase x)
	{
		base.OnNodeResuming(x);
	}

	internal void ForwardWait(NodeBase x)
	{
		base.OnNodeResumed(x);
	}

	internal void ForwardSignal(NodeBase x)
	{
		base.OnNodeChanging(x);
	}

	internal void ForwardNotify(NodeBase x)
	{
		base.OnNodeChanged(x);
	}

	internal void ForwardWithValue(NodeBase x, object y)
	{
		base.OnNodeValueChanging(x, y);
	}

	internal void ForwardWithState(NodeBase x, object y)
	{
		base.OnNodeValueChanged(x, y);
	}

	internal void ForwardRelease(NodeBase x)
	{
		base.OnNodeChildAdded(x);
	}

	internal void ForwardLock(NodeBase x)
	{
		base.OnNodeEntered(x);
	}

	internal void ForwardUnlock(NodeBase x)
	{
		base.OnNodeChildRemoved(x);
	}

	internal void ForwardEmit(NodeBase x)
	{
		base.OnNodeSiblingAdded(x);
	}

	internal void ForwardDrain(NodeBase x)
	{
		base.OnNodeSiblingRemoved(x);
	}

	internal void ForwardPair(DataUnit x, NodeBase y)
	{
		base.OnNodeLinked(x, y);
	}

	internal void ForwardPairAlt(DataUnit x, NodeBase y)
	{
		base.OnNodeUnlinked(x, y);
	}

	internal void ForwardChain(NodeBase x, DataUnit y)
	{
		base.OnNodeMoving(x, y);
	}

	internal void ForwardChainAlt(NodeBase x, DataUnit y)
	{
		base.OnNodeMoved(x, y);
	}

	internal void ForwardLink(NodeBase x, DataUnit y)
	{
		base.OnNodeAttached(x, y);
	}

	internal void ForwardLinkAlt(NodeBase x, DataUnit y)
	{
		base.OnNodeDetached(x, y);
	}

	internal void ForwardBind(NodeBase x, DataUnit y)
	{
		base.OnNodeReplacing(x, y);
	}

	internal void ForwardBindAlt(NodeBase x, DataUnit y)
	{
		base.OnNodeReplaced(x, y);
	}

	/// <summary>
	/// Merge and MergeAlt are called on this instance directly, not through the EventHost cast used
	/// by the neighbouring forwarders.
	/// </summary>
	internal void ForwardMerge(NodeBase x, DataUnit y)
	{
		base.OnNodeBound(x, y);
	}

	internal void ForwardMergeAlt(NodeBase x, DataUnit y)
	{
		base.OnNodeUnbound(x, y);
	}

	internal void ForwardSplit(NodeBase x)
	{
		base.OnNodeRefreshed(x);
	}

	internal void ForwardWithFlags(NodeBase x, IRunnable y)
	{
		base.OnNodeProcess(x, y);
	}

	internal void ForwardTrack(NodeBase x)
	{
		base.OnNodeCommitted(x);
	}

	/// <summary>
	/// Tracking only adds the node to this binder's own lexical scope. The parent binders' scopes
	/// are not touched.
	/// </summary>
	internal void TrackInTracker(NodeBase x)
	{
		this.scope.AddLast(x);
	}

	internal void ForwardUntrack(NodeBase x)
	{
		this.scope.Remove(x);
	}

	internal void ForwardDetach(NodeBase x)
	{
		base.OnBooting(x);
	}

	internal void ForwardAttach(NodeBase x)
	{
		base.OnBooted(x);
	}

	/// <summary>
	/// Each pipeline goes into exactly one table chosen by its current status. Value1 goes to the
	/// first table, Value2 to the second and Value4 to the third. Any other status throws and
	/// nothing is added.
	/// </summary>
	internal void RouteTransition(Pipeline x)
	{
		if (x.Level() == Status.Value1) {
			this.firstFunctions.Add(x);
		} else if (x.Level() == Status.Value2) {
			this.secondFunctions.Add(x);
		} else if (x.Level() == Status.Value4) {
			this.thirdFunctions.Add(x);
		} else {
			throw new InvalidOperationException ();
		}
	}

	/// <summary>
	/// A pipeline is removed from the table picked by its status at the time of the call. If the
	/// status changed after RouteTransition, the lookup goes to a different table from the one the
	/// pipeline was added to.
	/// </summary>
	internal void RouteTransitionAlt(Pipeline x)
	{
		if (x.Level() == Status.Value1) {
			this.firstFunctions.Remove(x);
		} else if (x.Level() == Status.Value2) {
			this.secondFunctions.Remove(x);
		} else if (x.Level() == Status.Value4) {
			this.thirdFunctions.Remove(x);
		} else {
			throw new InvalidOperationException ();
		}
	}

	internal void ForwardRequest(Pipeline x)
	{
		base.FinishRequest(x);
	}

	internal void ForwardRequestAlt(Pipeline x)
	{
		base.OnComponentFinished(x);
	}

	internal ComponentBase CreateRequest(DataUnit x)
	{
		// Refresh runs on the new pipeline before it is returned, so callers always receive an
		// already refreshed component.
		var r = new Pipeline (x);
		r.Refresh ();
		return r;
	}

	/// <summary>
	/// The argument must be a Pipeline, as created by CreateRequest. Any other ComponentBase fails
	/// the cast with InvalidCastException.
	/// </summary>
	internal void FinishRequest(ComponentBase x)
	{
		((Pipeline)x).RefreshCore();
	}

	internal void ForwardContextOpen(ChangeArgs x)
	{
		base.ForwardContextOpen(x);
	}

	internal void ForwardContextClose(ChangeArgs x)
	{
		base.ForwardContextClose(x);
	}

	internal void ForwardContextSave(ChangeArgs x)
	{
		base.OnContextChanged(x);
	}

	internal void ForwardContextWith(ChangeArgs x, IRunnable y)
	{
		base.OnContextProcess(x, y);
	}

	internal void ForwardContextLoad(ChangeArgs x)
	{
		base.OnContextReset(x);
	}

	#region Private Fields

	// The sequential identifier of the binder.
	private static long nextId;
	private long id;
	// The semantic domain definition.
	private ModelingSystem model;
	// The parent binder or null.
	private Domain parent;
	// The context.
	private ChangeArgs context;
	// The lexical environment.
	private NodeList scope;
	// The function definitions.
	private LinkedCollection firstFunctions, secondFunctions, thirdFunctions;
	// The function hash. 
	private ComponentSet components;
	#endregion
}

}
