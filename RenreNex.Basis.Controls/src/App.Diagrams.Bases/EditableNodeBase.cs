using System;

using App.Diagrams.Links;
using Collections;
using Diagrams.Parameters;
using Modifications;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// A node whose parameters, axes, plot and description are edited on its page. Its shape is
	/// its range on the page and its host the view it is drawn in; once the node is read, its
	/// shape and label are reset. While it has an undo batch, the edits that follow a change of
	/// its parameters are grouped into one transaction of the batch.
	/// </summary>
	public abstract class EditableNodeBase : App.Diagrams.Links.NodeBase
	{
		private UndoBatch undo;

		protected EditableNodeBase(string name) : base(name)
		{
		}

		/// <summary>
		/// The parameters of the node, in order.
		/// </summary>
		public abstract ChangingSourceBase GetParameters();

		public abstract IShapeProperties GetXAxis();

		public abstract ISegmentList GetYAxes();

		public virtual Plot GetPlot()
		{
			return Find<Plot>();
		}

		public virtual DescriptionLayer GetGraphDescriptionLayer()
		{
			return Find<DescriptionLayer>();
		}

		/// <summary>
		/// The view the node is drawn in.
		/// </summary>
		public ViewHandle GetHost()
		{
			return GetContext();
		}

		/// <summary>
		/// A change of the node's range is a change of its shape.
		/// </summary>
		protected override void OnChanged(BorderFlags flags)
		{
			base.OnChanged(flags);
			OnShapeChanged(EventArgs.Empty);
		}

		public virtual void OnShapeChanged(EventArgs e)
		{
		}

		public virtual void OnShapeReset(EventArgs e)
		{
		}

		public virtual void OnLabelReset(EventArgs e)
		{
		}

		public virtual void OnLayoutInvalidated(EventArgs e)
		{
		}

		/// <summary>
		/// Resets the shape and then the label, as after the node is read.
		/// </summary>
		public void Reset()
		{
			OnShapeReset(EventArgs.Empty);
			OnLabelReset(EventArgs.Empty);
		}

		/// <summary>
		/// The layout of the node is to be made again.
		/// </summary>
		public void InvalidateLayout()
		{
			OnLayoutInvalidated(EventArgs.Empty);
		}

		/// <summary>
		/// Whether the node's edits are recorded: it has an undo batch that is not suspended.
		/// </summary>
		public bool IsUndoEnabled()
		{
			return undo != null && !undo.IsSuspended;
		}

		/// <summary>
		/// The template of the node's plot, or null.
		/// </summary>
		public PlotTemplate GetTemplate()
		{
			Plot plot = GetPlot();
			return plot == null ? null : plot.Template;
		}

		/// <summary>
		/// Opens a transaction of the undo batch: what is recorded until it is committed is one
		/// edit. Transactions nest.
		/// </summary>
		public void BeginTransaction(string name, bool merge)
		{
			undo.Open();
		}

		public void CommitTransaction()
		{
			undo.Close();
		}
	}
}
