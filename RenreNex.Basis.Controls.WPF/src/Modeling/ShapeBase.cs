using App.Layout;

namespace Modeling
{
	/// <summary>
	/// A shape whose changes the view it is shown in records: each change is pushed to that
	/// view's history as a command that undoes or redoes it.
	/// </summary>
	public abstract class ShapeBase : App.Arrows.ShapeNode
	{
		private IProjectSession view;

		/// <summary>
		/// Creates the shape with the given name.
		/// </summary>
		protected ShapeBase(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Returns whether the shape is shown in a view that records its changes now.
		/// </summary>
		protected bool HasView()
		{
			return view != null && view.IsRecordingChanges();
		}

		/// <summary>
		/// Records the change in the history of the view.
		/// </summary>
		protected void PushUpdateCommand(UndoableCommand command)
		{
			view.AddChange(command);
		}
	}
}
