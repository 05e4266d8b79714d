using System;

namespace Models
{
	/// <summary>
	/// Listens to the views of a model: item views attached, detached, activated and deactivated,
	/// nodes attached, detached and activated, layouts attached and detached.
	/// </summary>
	public interface IViewListener
	{
		void A(ItemView node);

		void a(ItemView node);

		void A(ModelViewNode detector);

		void a(ModelViewNode detector);

		void B(ModelViewNode detector);

		void B(ItemView node);

		void b(ItemView node);

		void A(LayoutShape shape);

		void a(LayoutShape shape);
	}

	/// <summary>
	/// A view of an item of a model.
	/// </summary>
	public class ItemView
	{
	}

	/// <summary>
	/// The arguments of a change of the state or the selection of a model.
	/// </summary>
	public class ChangedArgs : EventArgs
	{
	}
}
