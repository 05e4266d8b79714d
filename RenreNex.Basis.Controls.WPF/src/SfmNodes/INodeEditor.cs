using System;
using Presentation;

namespace SfmNodes
{
	/// <summary>
	/// Edits the nodes pressed, slid and released on a diagram.
	/// </summary>
	public interface INodeEditor
	{
		event EventHandler<EventArgs> NodePress;
		event EventHandler<EventArgs> NodeSlide;
		event EventHandler<EventArgs> NodeRelease;

		/// <summary>
		/// Returns whether a press on the element may be taken by the editor.
		/// </summary>
		bool IsNodePressPossible(ResizableBase source);

		/// <summary>
		/// Takes the press on the element.
		/// </summary>
		void NodeIsPressed(ResizableBase source);
	}
}
