using System;
using Modifications;

namespace App.Diagrams.Links
{
	/// <summary>
	/// A node that wraps another: it is activated with what it wraps and may be animated.
	/// </summary>
	public abstract class WrappedBase : NodeBase
	{
		private ViewHandle view;
		private object wrapped;
		private bool active;

		protected WrappedBase(string name) : base(name)
		{
		}

		/// <summary>
		/// The view of the node; made on first use.
		/// </summary>
		public ViewHandle GetView()
		{
			if (view == null)
			{
				view = CreateHandle();
			}
			return view;
		}

		protected abstract ViewHandle CreateHandle();

		/// <summary>
		/// The curve layer of the node, or null.
		/// </summary>
		public virtual CurveStyle bG()
		{
			return Find<CurveStyle>();
		}

		/// <summary>
		/// The description layer of the node, or null.
		/// </summary>
		public virtual DescriptionLayer bz()
		{
			return Find<DescriptionLayer>();
		}

		/// <summary>
		/// Whether the node is drawn animated.
		/// </summary>
		protected virtual bool ShouldAnimate()
		{
			return true;
		}

		public object GetWrapped()
		{
			return wrapped;
		}

		public bool IsActive()
		{
			return active;
		}

		/// <summary>
		/// Activates the node.
		/// </summary>
		public void Activate()
		{
			if (!active)
			{
				active = true;
				OnActivated(EventArgs.Empty);
			}
		}

		public virtual void OnActivated(EventArgs e)
		{
		}

		/// <summary>
		/// Reads the wrapped element into the node's bound properties before the node is
		/// activated.
		/// </summary>
		protected void bZ()
		{
			UpdateExpressions();
		}
	}
}
