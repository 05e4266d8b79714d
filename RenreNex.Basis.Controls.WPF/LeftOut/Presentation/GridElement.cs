using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Presentation
{
	/// <summary>
	/// Represents a form element that can have a comment.
	/// </summary>
	/// <remarks>The classes follows the <b>Adapter</b> design pattern [GoF].</remarks>
	public abstract class GridElement : App.Series.ConnectorBase
	{
		#region поля

		private bool editing;
		private App.Layout.ValueExpression alignedValueExpr;
		private App.Layout.ValueExpression valueExpr;
		private App.Panels.RedrawRequest redrawRequest;
		private object pendingState;
		private bool commentVisibleV;
		private bool labelsVisibleV;

		#endregion

		#region вложенные классы

		/// <summary>
		/// Implements an adapter of a form element that can have a comment.
		/// </summary>
		protected class SurfaceEventAdapter : App.Series.ConnectorBase.ConnectorView
		{
			private readonly GridElement ourObject;

			/// <summary>
			/// Initializes a new instance of the <see cref="SurfaceEventAdapter"/> class.
			/// </summary>
			/// <param name="element">A form element.</param>
			public SurfaceEventAdapter(GridElement element)
				: base(element)
			{
				ourObject = element;
			}

			/// <summary>
			/// Called when the surface is updated.
			/// </summary>
			/// <param name="e">The event data.</param>
			public override void OnSurfaceUpdate(EventArgs e)
			{
				base.OnSurfaceUpdate(e);

				// Clears dependent values on the working copy of the expression, not on the
				// aligned expression held by the figure.
				ourObject.valueExpr.GetValue().ClearDependentValues();
			}
		}

		/// <summary>
		/// Implements a view of an adapter of a form element that can have a comment.
		/// </summary>
		protected class DisposableAdornerHost : Captions.CaptionShape.CaptionView
		{
			private readonly GridElement ourAdapter;

			/// <summary>
			/// Initializes a new instance of the <see cref="DisposableAdornerHost"/> class.
			/// </summary>
			/// <param name="adapter">An adapter of a form element.</param>
			public DisposableAdornerHost(GridElement adapter)
				: base(adapter)
			{
				ourAdapter = adapter;
			}

			/// <summary>
			/// Called when the editing starts.
			/// </summary>
			/// <param name="synchronizer">The node synchronizer.</param>
			public override void OnStartEdit(App.Tree.NodeSynchronizer synchronizer)
			{
				base.OnStartEdit(synchronizer);
				// The base view handles the edit start first; the element's own state is updated
				// afterwards.
				ourAdapter.OnEditStarted(synchronizer);
			}

			/// <summary>
			/// Called when the editing ends.
			/// </summary>
			/// <param name="synchronizer">The node synchronizer.</param>
			public override void OnEndEdit(App.Tree.NodeSynchronizer synchronizer)
			{
				base.OnEndEdit(synchronizer);
				// The base view finishes the edit first; only then does the element flush any
				// redraw that was deferred during the edit.
				ourAdapter.OnEditEnded(synchronizer);
			}

			/// <summary>
			/// Begins drawing the layer adorners on the canvas.
			/// </summary>
			/// <param name="canvas">The canvas.</param>
			private IDisposable BeginLayer(Canvas canvas)
			{
				return new LayerScope(ourAdapter, canvas);
			}

			/// <summary>
			/// Begins drawing the overlay adorner on the canvas.
			/// </summary>
			/// <param name="canvas">The canvas.</param>
			private IDisposable BeginOverlay(Canvas canvas)
			{
				return new OverlayScope(ourAdapter, canvas);
			}

			/// <summary>
			/// Represents the layer adorners while drawing.
			/// </summary>
			private class LayerScope : IDisposable
			{
				private readonly GridElement ourAdapter;
				private readonly Canvas ourCanvas;
				private readonly UIElement ourItem1;
				private readonly UIElement ourItem2;
				private readonly UIElement ourItem3;

				public LayerScope(GridElement adapter, Canvas canvas)
				{
					ourAdapter = adapter;
					ourCanvas = canvas;

					ourItem1 = CreateBorderAdorner(adapter);
					ourItem2 = CreateHandleAdorner(adapter);
					ourItem3 = CreateTextAdorner(adapter);

					if (ourItem1 != null)
						canvas.Children.Add(ourItem1);

					if (ourItem2 != null)
						canvas.Children.Add(ourItem2);

					if (ourItem3 != null)
						canvas.Children.Add(ourItem3);
				}

				public void Dispose()
				{
					if (ourItem1 != null)
						ourCanvas.Children.Remove(ourItem1);

					if (ourItem2 != null)
						ourCanvas.Children.Remove(ourItem2);

					if (ourItem3 != null)
						ourCanvas.Children.Remove(ourItem3);
				}
			}

			/// <summary>
			/// Represents the overlay adorner while drawing.
			/// </summary>
			private class OverlayScope : IDisposable
			{
				private readonly GridElement ourAdapter;
				private readonly Canvas ourCanvas;
				private readonly UIElement ourItem;

				public OverlayScope(GridElement adapter, Canvas canvas)
				{
					ourAdapter = adapter;
					ourCanvas = canvas;

					ourItem = CreateHandleAdorner(adapter);

					if (ourItem != null)
						canvas.Children.Add(ourItem);
				}

				public void Dispose()
				{
					if (ourItem != null)
						ourCanvas.Children.Remove(ourItem);
				}
			}
		}

		#endregion

		#region события

		/// <summary>
		/// Occurs when the active state has changed.
		/// </summary>
		internal event EventHandler ActiveChanged;

		/// <summary>
		/// Occurs when the highlighting mode has changed.
		/// </summary>
		internal event EventHandler ModeChanged;

		/// <summary>
		/// Raises the ActiveChanged event.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void RaiseActiveChanged(EventArgs e)
		{
			if (ActiveChanged != null)
			{
				ActiveChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the ModeChanged event.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void RaiseModeChanged(EventArgs e)
		{
			if (ModeChanged != null)
			{
				ModeChanged(this, e);
			}
		}

		#endregion

		#region конструкторы

		/// <summary>
		/// Initializes a new instance of the <see cref="GridElement"/> class.
		/// </summary>
		/// <param name="name">The name of form element.</param>
		protected GridElement(string name)
			: base(name)
		{
			Flows.PolygonFigure figure = GetFigure();

			// The figure notifies this element both before and after each change, and both
			// notifications carry the pivot that identifies the changed part.
			figure.AddBeforeChange(new Model.ZoomHandler(this.OnFigureChanging));
			figure.AddAfterChange(new Model.ZoomHandler(this.OnFigureChanged));

			alignedValueExpr = figure.GetExpression();
			// The element keeps the figure's expression as the aligned value and works on a clone
			// of it, so edits to the working copy do not touch the figure's expression.
			valueExpr = alignedValueExpr.Clone();

			redrawRequest = new App.Panels.RedrawRequest();
			redrawRequest.AddRequested(new EventHandler<EventArgs>(this.OnRedrawRequested));
		}

		#endregion

		#region методы

		/// <summary>
		/// Called before updating the element.
		/// </summary>
		protected override void OnBeforeUpdate()
		{
		}

		/// <summary>
		/// Called before updating the element in the design time.
		/// </summary>
		protected override void OnBeforeUpdateDesignTime()
		{
		}

		/// <summary>
		/// Called before the figure changes.
		/// </summary>
		/// <param name="figure">The figure.</param>
		/// <param name="pivot">The changing part.</param>
		protected virtual void OnDataUpdate(Flows.PolygonFigure figure, Model.Pivot pivot)
		{
		}

		/// <summary>
		/// Called after the figure has changed.
		/// </summary>
		/// <param name="figure">The figure.</param>
		/// <param name="pivot">The changed part.</param>
		protected virtual void HandleDataState(Flows.PolygonFigure figure, Model.Pivot pivot)
		{
			switch (pivot)
			{
			case Model.Pivot.Expression:
				{
					App.Layout.ValueExpression expression = figure.GetExpression();

					// The check is by reference identity. The working copy is rebuilt, and the
					// view invalidated, only when the figure supplies a different expression
					// object.
					if (!ReferenceEquals(expression, alignedValueExpr))
					{
						alignedValueExpr = expression;
						valueExpr = expression.Clone();
						GetView().Invalidate();
					}

					break;
				}
			case Model.Pivot.Layout:
			case Model.Pivot.Style:
				GetView().Invalidate();
				break;
			// A change in columns or rows affects the connections, so they are redrawn instead of
			// the view being invalidated.
			case Model.Pivot.Columns:
			case Model.Pivot.Rows:
				GetConnections().Draw();
				break;
			}
		}

		private void OnFigureChanging(Flows.PolygonFigure figure, Model.Pivot pivot)
		{
			this.OnDataUpdate(figure, pivot);
		}

		private void OnFigureChanged(Flows.PolygonFigure figure, Model.Pivot pivot)
		{
			this.HandleDataState(figure, pivot);
		}

		private void OnRedrawRequested(object sender, EventArgs e)
		{
			GetConnections().Draw();
		}

		/// <summary>
		/// Returns the adapter of element.
		/// </summary>
		protected override App.Axes.ViewAdapter CreateView()
		{
			return new SurfaceEventAdapter(this);
		}

		/// <summary>
		/// Loads the element from XML.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		public override bool LoadFromXml(XmlReader reader)
		{
			bool result = base.LoadFromXml(reader);

			Flows.PolygonFigure figure = GetFigure();

			// Loading may replace the figure's expression, so the aligned expression and its
			// working clone are taken again after the base load.
			alignedValueExpr = figure.GetExpression();
			valueExpr = alignedValueExpr.Clone();

			return result;
		}

		private void OnEditStarted(App.Tree.NodeSynchronizer synchronizer)
		{
			editing = false;
		}

		private void OnEditEnded(App.Tree.NodeSynchronizer synchronizer)
		{
			// A redraw that was requested during the edit is done once here, and its pending flag
			// is cleared first.
			if (redrawRequest.IsPending())
			{
				redrawRequest.SetPending(false);
				GetConnections().Draw();
			}

			editing = false;
		}

		/// <summary>
		/// Resets the value expression to the aligned one.
		/// </summary>
		internal void ResetData()
		{
			valueExpr = alignedValueExpr.Clone();
		}

		/// <summary>
		/// Restores the state of the element.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnRestoreState(EventArgs e)
		{
			RefreshSize();
			RefreshPosition();
		}

		/// <summary>
		/// Commits the changes.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnCommit(EventArgs e)
		{
			// Only the default palette commits the working expression; other palettes go straight
			// to the base commit.
			if (GetPalette() == Abstractions.Palette.Default)
			{
				if (IsActive())
				{
					// Outside restoring, the working copy is discarded and rebuilt from the
					// aligned expression. While restoring, the restored copy is kept.
					if (!IsRestoring())
					{
						valueExpr = alignedValueExpr.Clone();
					}

					pendingState = null;
					SetActive(false);
					GetView().Invalidate();
				}

				App.Layout.ValueExpression current = valueExpr;

				// Both expressions are frozen after the commit, including when the element was not
				// active.
				alignedValueExpr.SetFrozen(true);
				current.SetFrozen(true);
			}

			base.OnCommit(e);
		}

		/// <summary>
		/// Called when the enabled state has changed.
		/// </summary>
		/// <param name="e">The event data.</param>
		public override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);

			if (IsLoaded())
			{
				this.OnRestoreState(e);
			}
		}

		/// <summary>
		/// Called when the pointer enters the element.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			UpdateHighlight(true);
		}

		/// <summary>
		/// Called when the pointer leaves the element.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			UpdateHighlight(false);
		}

		private void UpdateHighlight(bool entered)
		{
			if (IsLoaded())
			{
				RecalculateWidth();
				RecalculateHeight();
				// Highlighting is set only for the duration of the invalidation. Each call raises
				// ModeChanged twice, once on and once off, and the entered flag is not used.
				SetHighlighted(true);
				GetView().Invalidate();
				SetHighlighted(false);
			}
		}

		private double GetCenterOffset()
		{
			Flows.PolygonFigure figure = GetFigure();
			int m = figure.GetColumns();
			int n = figure.GetRows();

			// With 3 columns and 2 rows this gives (3 + 4) / 2 + 1 = 4.5. With 0 columns and 2
			// rows it gives 2 / 2 + 1 = 2.
			return (m + (m > 0 ? 2 * n : n)) / 2d + 1d;
		}

		#endregion

		#region свойства

		/// <summary>
		/// Gets the row count.
		/// </summary>
		protected override int GetRowCount()
		{
			return GetFigure().GetRows();
		}

		/// <summary>
		/// Gets the column count.
		/// </summary>
		protected int GetColumnCount()
		{
			return GetFigure().GetColumns();
		}

		/// <summary>
		/// Gets the row span.
		/// </summary>
		protected int GetRowSpan()
		{
			return GetFigure().GetRows();
		}

		/// <summary>
		/// Gets the actual form width.
		/// </summary>
		protected int IsChanging()
		{
			Flows.PolygonFigure figure = GetFigure();
			int m = figure.GetColumns();
			int n = figure.GetRows();

			// Without columns, the form width is the row count alone. Otherwise each row counts
			// twice: 3 columns and 2 rows give 7.
			if (m <= 0)
			{
				return n;
			}
			else
			{
				return m + 2 * n;
			}
		}

		/// <summary>
		/// Gets the extra column width.
		/// </summary>
		protected double IsEnabledFlag()
		{
			Flows.PolygonFigure figure = GetFigure();
			int m = figure.GetColumns();
			int n = figure.GetRows();

			// The division is integer division before the conversion to double, so 3 columns and 2
			// rows give 2, not 2.5.
			return (m > 0) ? (m + n) / 2 : 0;
		}

		/// <summary>
		/// Gets the extra width of the element when the node is expanded.
		/// </summary>
		protected virtual double GetExtraWidth()
		{
			return 0;
		}

		/// <summary>
		/// Gets the extra height of the element when the node is expanded.
		/// </summary>
		protected virtual double GetExtraHeight()
		{
			return 0;
		}

		/// <summary>
		/// Whether the palette is a coloured one.
		/// </summary>
		private bool IsColored
		{
			get
			{
				switch (GetPalette())
				{
				case Abstractions.Palette.Red:
				case Abstractions.Palette.Green:
				case Abstractions.Palette.Blue:
				case Abstractions.Palette.Cyan:
				case Abstractions.Palette.Magenta:
				case Abstractions.Palette.Yellow:
				case Abstractions.Palette.Orange:
				case Abstractions.Palette.Purple:
				case Abstractions.Palette.Brown:
				case Abstractions.Palette.Gray:
				case Abstractions.Palette.Black:
					return true;
				default:
					return false;
				}
			}
		}

		/// <summary>
		/// Whether the value expression is defined.
		/// </summary>
		protected override bool IsReady()
		{
			return valueExpr.IsDefined();
		}

		/// <summary>
		/// Gets the data source of the element.
		/// </summary>
		protected override App.Panels.DataSource GetDataSource()
		{
			return valueExpr;
		}

		/// <summary>
		/// Gets the value expression visible at the present time.
		/// </summary>
		internal App.Layout.ValueExpression GetCurrentData()
		{
			return valueExpr;
		}

		/// <summary>
		/// Whether the element is active.
		/// </summary>
		internal bool IsActive()
		{
			return commentVisibleV;
		}

		/// <summary>
		/// Sets whether the element is active.
		/// </summary>
		/// <param name="value">The new value.</param>
		internal void SetActive(bool value)
		{
			// The event is raised only on an actual change, so setting the same value again
			// notifies no one.
			if (commentVisibleV != value)
			{
				commentVisibleV = value;
				RaiseActiveChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Whether the element is highlighted.
		/// </summary>
		internal bool IsHighlighted()
		{
			return labelsVisibleV;
		}

		/// <summary>
		/// Sets whether the element is highlighted.
		/// </summary>
		/// <param name="value">The new value.</param>
		internal void SetHighlighted(bool value)
		{
			if (labelsVisibleV != value)
			{
				labelsVisibleV = value;
				RaiseModeChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Whether the element can be selected.
		/// </summary>
		protected virtual bool IsSelectable()
		{
			return false;
		}

		/// <summary>
		/// Whether the element can be dragged.
		/// </summary>
		protected virtual bool CanDrag()
		{
			return false;
		}

		#endregion
	}
}
