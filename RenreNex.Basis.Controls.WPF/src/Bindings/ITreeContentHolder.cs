using System;

namespace Bindings
{
	/// <summary>
	/// A holder of the content shown in a tree, which tells of changes of its selection.
	/// </summary>
	public interface ITreeContentHolder
	{
		/// <summary>
		/// Adds a handler of the selection changes.
		/// </summary>
		void A(EventHandler handler);

		/// <summary>
		/// Returns the content.
		/// </summary>
		App.Panels.TreeHostContent A();

		/// <summary>
		/// Sets the content.
		/// </summary>
		void A(App.Panels.TreeHostContent content);
	}
}
