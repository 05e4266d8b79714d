using System;
using App.Diagrams.Links;

namespace ShapeRendering
{
	/// <summary>
	/// An element drawn as a figure, with an interface view (the figure) and a label view. Its
	/// render pass starts, runs and ends; while it is updating, its views are not drawn again.
	/// </summary>
	public abstract class GraphicInterfaceControl : ElementModifyControl
	{
		private readonly FigureModel shapeData = new FigureModel();

		protected GraphicInterfaceControl(string name) : base(name)
		{
		}

		protected GraphicInterfaceControl() : this(string.Empty)
		{
		}

		/// <summary>
		/// The figure of the element.
		/// </summary>
		protected FigureModel ShapeData
		{
			get { return shapeData; }
		}

		/// <summary>
		/// The thickness of the figure's outline.
		/// </summary>
		protected virtual int Thickness
		{
			get { return 1; }
		}

		/// <summary>
		/// Create the view that draws the figure.
		/// </summary>
		protected virtual ViewHandle CreateHandler()
		{
			return new InterfaceAdapter(this);
		}

		protected override ViewHandle CreateInterfaceView()
		{
			return CreateHandler();
		}

		#region Render pass

		protected virtual void OnStartRender(EventArgs e)
		{
		}

		public virtual void OnRenderPass(EventArgs e)
		{
		}

		protected virtual void OnEndRender(EventArgs e)
		{
		}

		#endregion Render pass

		#region Figure

		/// <summary>
		/// Whether one of the element's figures is active.
		/// </summary>
		protected virtual bool HasFigureKind
		{
			get { return false; }
		}

		/// <summary>
		/// The active figure, or null.
		/// </summary>
		protected virtual FigureModel ActiveFigure
		{
			get { return null; }
		}

		protected virtual bool SupportsFill
		{
			get { return false; }
		}

		protected virtual bool SupportsClosing
		{
			get { return false; }
		}

		/// <summary>
		/// Builds the path of the figure again.
		/// </summary>
		protected virtual void RebuildPath(EventArgs e)
		{
		}

		/// <summary>
		/// The active figure takes the element's fill.
		/// </summary>
		protected void UpdateFill()
		{
			if (SupportsFill && HasFigureKind)
			{
				ActiveFigure.IsFilled = shapeData.IsFilled;
			}
		}

		/// <summary>
		/// The active figure takes the element's closing.
		/// </summary>
		protected void UpdateClosing()
		{
			if (SupportsClosing && HasFigureKind)
			{
				ActiveFigure.IsClosed = shapeData.IsClosed;
			}
		}

		/// <summary>
		/// Moves the figure by the given offsets.
		/// </summary>
		protected virtual void ApplyOffset(double x, double y)
		{
			MoveBy(x, y);
		}

		/// <summary>
		/// Scales the figure by the given factors.
		/// </summary>
		protected virtual void ApplyScale(double x, double y)
		{
			SetLength(GetLength() * x);
			SetValue(((global::Adapters.ValueSource)this).GetValue() * y);
		}

		#endregion Figure

		/// <summary>
		/// The view that draws the figure of an element.
		/// </summary>
		public class InterfaceAdapter : ViewHandle
		{
			public InterfaceAdapter(GraphicInterfaceControl owner) : base(owner)
			{
			}
		}
	}
}
