/*
 * Declares the handler delegates for collection events; DiagramList raises LinkHandler when a page
 * is added or removed, PointHandler on a move and ModelChangedHandler on an in-place change.
 */
using Diagrams.Parameters;
using Diagrams.Styles;

namespace Collections
{
	/// <summary>
	/// Its sender is a ShapeParameter, not object as in the other handlers.
	/// </summary>
	public delegate void ShapeHandler (ShapeParameter sender, ShapeState state);

	public delegate void ItemChangedHandler (object sender, ItemChangedArgs e);

	public delegate void SelectionHandler (object sender, SelectionArgs e);

	public delegate void CursorHandler (object sender, BindingChange e);

	public delegate void OwnerHandler (object sender, OwnerArgs e);

	public delegate void LinkHandler (object sender, ItemChangeArgs e);

	public delegate void PointHandler (object sender, ItemMovedArgs e);

	public delegate void ConnectionHandler (object sender, ConnectionArgs e);

	public delegate void ModelChangedHandler (object sender, ItemReplacedArgs e);
}
