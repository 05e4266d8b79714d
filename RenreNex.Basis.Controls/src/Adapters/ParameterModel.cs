using System;
using App.Diagrams.Links;
using Collections;

namespace Adapters
{
	/// <summary>
	/// A model of a diagram element whose changes are bracketed: each change is opened and closed
	/// by kind, and the element is updated once the outermost change ends. Its view is made by the
	/// subclass on first use.
	/// </summary>
	public abstract class ParameterModel : App.Diagrams.Links.ObservableBase
	{
		private ViewHandle context;
		private int changeDepth;

		protected ParameterModel(string name) : base(name)
		{
		}

		/// <summary>
		/// The view of the element.
		/// </summary>
		public ViewHandle GetContext()
		{
			if (context == null)
			{
				context = CreateContext();
			}
			return context;
		}

		/// <summary>
		/// The view of the element, as GetContext gives it.
		/// </summary>
		public ViewHandle Context
		{
			get { return GetContext(); }
		}

		/// <summary>
		/// Create the view of the element.
		/// </summary>
		protected abstract ViewHandle CreateContext();

		/// <summary>
		/// Whether a change of the element is open.
		/// </summary>
		protected bool IsChanging()
		{
			return changeDepth > 0;
		}

		/// <summary>
		/// Opens a change of the given kind.
		/// </summary>
		protected virtual void BeginChange(BorderFlags flags)
		{
			if (changeDepth++ == 0)
			{
				BeginUpdate();
			}
		}

		/// <summary>
		/// Closes a change of the given kind; the view is invalidated when the last one closes.
		/// </summary>
		protected virtual void EndChange(BorderFlags flags)
		{
			if (--changeDepth == 0)
			{
				EndUpdate();
				if (context != null)
				{
					context.Invalidate();
				}
			}
		}
	}
}
