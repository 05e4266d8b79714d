using System;

namespace ReactiveModels
{
	/// <summary>
	/// A model that the views of its items, nodes and layouts report to, and that reports its
	/// activity, visibility, availability, cursor and refreshes.
	/// </summary>
	public abstract class ReactiveObject
	{
		public abstract void AttachItemView(Models.ItemView node);

		public abstract void DetachItemView(Models.ItemView node);

		public abstract void AttachNode(Models.ModelViewNode detector);

		public abstract void DetachNode(Models.ModelViewNode detector);

		public abstract void ActivateNode(Models.ModelViewNode detector);

		public abstract void ActivateItemView(Models.ItemView node);

		public abstract void DeactivateItemView(Models.ItemView node);

		public abstract void AttachLayout(Models.LayoutShape shape);

		public abstract void DetachLayout(Models.LayoutShape shape);

		public abstract void RaiseActiveChanged(EventArgs e);

		public abstract void RaiseVisibleChanged(EventArgs e);

		public abstract void RaiseEnabledChanged(EventArgs e);

		public abstract void RaiseCursorChanged(EventArgs e);

		public abstract void RaiseRefreshed();

		public abstract bool GetAllowsChildren();

		public abstract bool GetIsExpandable();

		public abstract bool GetHasContent();
	}
}
