/*
 * Overlay control that attaches to its data source while connected and detaches otherwise,
 * rechecking this on every validation. It reloads on value changes unless a refresh is already in
 * progress.
 */
using System;

using Adapters;
using App.Diagrams.Bases;
using Collections;
using ShapeRendering;

namespace App.Diagrams.Links
{
	/// <summary>
	/// Represents an overlay control bound to a data source.
	/// </summary>
	public abstract partial class OverlayControlBase: OverlayHostBase
	{
		public OverlayControlBase(string j) : base(j)
		{
		}

		/// <summary>
		/// Gets the data source.
		/// </summary>
		public ShapeElement GetDataSource
		{
			get { return this.dataSource; }
		}

		/// <summary>
		/// Base validation runs first; the connection state then chooses Attach or Detach for the
		/// same data source.
		/// </summary>
		public override void OnValidated(EventArgs j)
		{
			base.OnValidated(j);
			if (base.IsConnected)
			{
				this.Attach(this.GetDataSource);
				return;
			}
			this.Detach(this.GetDataSource);
		}

		private void HandleValueChanged(ValueSource j, BorderFlags p)
		{
			// The IsRefreshing check stops a value change raised during a refresh from starting
			// another reload.
			if (!this.IsRefreshing)
			{
				this.Reload();
			}
		}

		protected class OverlayControlAdapter: OverlayHostBase.OverlayAdapter
		{
			public OverlayControlAdapter(OverlayControlBase j) : base(j)
			{
				this.Owner = j;
			}
		}
	}
}
