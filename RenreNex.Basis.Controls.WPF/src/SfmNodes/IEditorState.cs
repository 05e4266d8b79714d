namespace SfmNodes
{
	/// <summary>
	/// The state of a node that is edited by a node editor.
	/// </summary>
	public interface IEditorState
	{
		/// <summary>
		/// Gets the editor of the node.
		/// </summary>
		INodeEditor GetObserver();
	}
}
