/*
 * Declares handler signatures that pair a sender type with an enum telling which kind of change
 * happened, plus StateHandler in the usual sender and EventArgs form.
 */
using Diagrams.Parameters;
using Modifications;

namespace App.Selection
{
	public delegate void ItemHandler (Sequence sender, ShapeKind kind);

	public delegate void ItemEventHandler (CurveStyle sender, LinkKind kind);

	public delegate void NodeHandler (DescriptionLayer sender, FlowKind kind);

	public delegate void PathHandler (PortLayer sender, PortKind kind);

	public delegate void RecordHandler (LabelLayer sender, EdgeKind kind);

	public delegate void TargetHandler (AnchorLayer sender, AnchorKind kind);

	public delegate void SourceHandler (ShapeLayer sender, GridKind kind);

	public delegate void ValueHandler (TextLayer sender, LabelKind kind);

	/// <summary>
	/// The only handler here that takes an EventArgs subclass instead of a kind enum.
	/// </summary>
	public delegate void StateHandler (object sender, StateEventArgs e);
}
