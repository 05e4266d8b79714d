using System;

using App.Kinds;

namespace App.Containers
{
	/// <summary>
	/// Represents the shape element that tracks changes of its source and target.
	/// </summary>
	public abstract class ChangeTrackedBase : ShapeElementBase
	{
		/// <summary>
		/// The event names are kept as constants so every use shares the same text.
		/// </summary>
		private static readonly string SourceChangingName = "Source Changing";
		private static readonly string TargetChangingName = "Target Changing";

		private EventHandler sourceChanging;
		private EventHandler targetChanging;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected ChangeTrackedBase(string n) : base(n)
		{
		}

		/// <summary>
		/// Adds a handler of the source changing event.
		/// </summary>
		public void AddSourceChanging(EventHandler handler)
		{
			sourceChanging += handler;
		}

		/// <summary>
		/// Removes a handler of the source changing event.
		/// </summary>
		public void RemoveSourceChanging(EventHandler handler)
		{
			sourceChanging -= handler;
		}

		/// <summary>
		/// Adds a handler of the target changing event.
		/// </summary>
		public void AddTargetChanging(EventHandler handler)
		{
			targetChanging += handler;
		}

		/// <summary>
		/// Removes a handler of the target changing event.
		/// </summary>
		public void RemoveTargetChanging(EventHandler handler)
		{
			targetChanging -= handler;
		}

		/// <summary>
		/// A change of either the source or the target only refreshes the view; the two handlers do
		/// the same work.
		/// </summary>
		private void SourceChanged(object sender, EventArgs eventArgs)
		{
			GetView().Refresh();
		}

		private void TargetChanged(object sender, EventArgs eventArgs)
		{
			GetView().Refresh();
		}
	}
}
