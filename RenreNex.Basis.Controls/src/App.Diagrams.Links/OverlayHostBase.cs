using System;
using Modifications;
using ShapeRendering;

namespace App.Diagrams.Links
{
	/// <summary>
	/// A node drawn over another element, its data source: once validated while connected, it
	/// follows the source and takes its range again whenever the source changes.
	/// </summary>
	public abstract class OverlayHostBase : NodeBase
	{
		protected ShapeElement dataSource;
		private bool refreshing;

		protected OverlayHostBase(string name) : base(name)
		{
		}

		/// <summary>
		/// Whether the overlay has a data source and is on a diagram.
		/// </summary>
		protected bool IsConnected
		{
			get { return dataSource != null && IsAttached(); }
		}

		/// <summary>
		/// Whether the overlay is taking the range of its source.
		/// </summary>
		protected bool IsRefreshing
		{
			get { return refreshing; }
		}

		/// <summary>
		/// The curve the overlay draws from.
		/// </summary>
		public virtual CurveStyle GetSource()
		{
			return Find<CurveStyle>();
		}

		/// <summary>
		/// Whether the overlay may link its source to itself.
		/// </summary>
		protected virtual bool IsSelfLinkAllowed
		{
			get { return true; }
		}

		/// <summary>
		/// Checks the overlay against its source.
		/// </summary>
		public void Validate()
		{
			OnValidated(EventArgs.Empty);
		}

		public virtual void OnValidated(EventArgs e)
		{
		}

		protected virtual void Attach(ShapeElement source)
		{
		}

		protected virtual void Detach(ShapeElement source)
		{
		}

		/// <summary>
		/// Takes the range of the source again.
		/// </summary>
		protected void Reload()
		{
			if (dataSource == null)
			{
				return;
			}
			refreshing = true;
			try
			{
				SetStart(dataSource.GetStart());
				SetPosition(dataSource.GetPosition());
				SetLength(dataSource.GetLength());
				SetValue(dataSource.GetValue());
			}
			finally
			{
				refreshing = false;
			}
		}

		/// <summary>
		/// The view of an overlay.
		/// </summary>
		public class OverlayAdapter : ViewHandle
		{
			public OverlayAdapter(OverlayHostBase owner) : base(owner)
			{
			}

			/// <summary>
			/// The overlay the view draws.
			/// </summary>
			public new OverlayHostBase Owner { get; set; }
		}
	}
}
