/*
 * Holds a label's text, its style and several further values, all set from overridable defaults,
 * restored by Reset or copied by Assign. A style change is bracketed by two passes: the rendered
 * pass runs before the field is written and the measured pass runs after it. Each pass reaches the
 * registered handlers, the cached view and the cached layer, so the layer can capture the old and
 * new values for undo. The view and layer are reached only if ElementBase has already built them.
 * The handler lists use the same lock-free compare-and-swap pattern as LayerBase.
 */
namespace Flows
{
	public partial class LabelElement : global::Factories.ElementBase, global::App.Panels.ILabelMemberEvents, global::Factories.ILabelTextSource
	{
		private string text;

		private global::Model.Tool style;

		public void AddRenderedHandler(global::Model.FocusHandler handler)
		{
			global::Model.FocusHandler current = this.renderedHandlers;
			global::Model.FocusHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.FocusHandler combined = (global::Model.FocusHandler)global::System.Delegate.Combine(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.FocusHandler>(ref this.renderedHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		public void RemoveRenderedHandler(global::Model.FocusHandler handler)
		{
			global::Model.FocusHandler current = this.renderedHandlers;
			global::Model.FocusHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.FocusHandler combined = (global::Model.FocusHandler)global::System.Delegate.Remove(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.FocusHandler>(ref this.renderedHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		private static string defaultText;

		private global::Model.FocusHandler renderedHandlers;

		private global::Model.FocusHandler measuredHandlers;

		private static global::Model.Tool defaultStyle;

		public void AddMeasuredHandler(global::Model.FocusHandler handler)
		{
			global::Model.FocusHandler current = this.measuredHandlers;
			global::Model.FocusHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.FocusHandler combined = (global::Model.FocusHandler)global::System.Delegate.Combine(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.FocusHandler>(ref this.measuredHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		public void RemoveMeasuredHandler(global::Model.FocusHandler handler)
		{
			global::Model.FocusHandler current = this.measuredHandlers;
			global::Model.FocusHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.FocusHandler combined = (global::Model.FocusHandler)global::System.Delegate.Remove(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.FocusHandler>(ref this.measuredHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		public string GetText()
		{
			return this.text;
		}

		public global::Model.Tool GetStyle2()
		{
			return this.style;
		}

		/// <summary>
		/// Setting an equal value does nothing, so no undo record is produced; for a new value, the
		/// old style is still in place while the rendered pass runs.
		/// </summary>
		public void SetStyle(global::Model.Tool value)
		{
			if (this.style != value)
			{
				this.RaiseRenderedLayers(global::Model.Sizing.C);
				this.style = value;
				this.RaiseMeasuredLayers(global::Model.Sizing.C);
			}
		}

		public bool IsTextDefault()
		{
			// Object.Equals handles null on either side, so a null text matches a null default.
			return global::System.Object.Equals(this.text, this.GetDefaultText());
		}

		public bool IsSecondaryDefault()
		{
			return global::System.Object.Equals(this.cfz, this.GetDefaultSecondary());
		}

		public bool IsTertiaryDefault()
		{
			return global::System.Object.Equals(this.cga, this.GetDefaultTertiary());
		}

		/// <summary>
		/// Overridable, and also read from the constructor, so an override runs before any derived
		/// constructor body and cannot rely on that class's fields.
		/// </summary>
		protected virtual string GetDefaultText()
		{
			return global::Flows.LabelElement.defaultText;
		}

		protected virtual global::Model.Tool GetDefaultStyle()
		{
			return global::Flows.LabelElement.defaultStyle;
		}

		/// <summary>
		/// Runs handlers, then the view, then the layer; RaiseMeasuredLayers walks the same three
		/// in reverse, so the two passes nest around the assignment.
		/// </summary>
		protected virtual void RaiseRenderedLayers(global::Model.Sizing member)
		{
			if (this.renderedHandlers != null)
			{
				this.renderedHandlers(this, member);
			}
			if (this.cachedView != null)
			{
				// The cast assumes the view came from CreateView; a view of any other type throws
				// InvalidCastException.
				global::Flows.LabelElement.AsBinder(this.cachedView).ApplyState(member);
			}
			if (this.cachedLayer != null)
			{
				global::Flows.LabelElement.AsLayer(this.cachedLayer).ApplyChange(member);
			}
		}

		protected virtual void RaiseMeasuredLayers(global::Model.Sizing member)
		{
			// Here the layer records the new value first, before the view resets and the handlers
			// run.
			if (this.cachedLayer != null)
			{
				global::Flows.LabelElement.AsLayer(this.cachedLayer).RevertChange(member);
			}
			if (this.cachedView != null)
			{
				global::Flows.LabelElement.AsBinder(this.cachedView).ResetState(member);
			}
			if (this.measuredHandlers != null)
			{
				this.measuredHandlers(this, member);
			}
		}

		protected virtual void RaiseLayoutChanged(global::App.Layout.LayoutChangedEventArgs args)
		{
			if (this.cge != null)
			{
				this.cge(this, args);
			}
		}

		private static global::Flows.GroupedBinder AsBinder(global::Model.ShapeView view)
		{
			return (global::Flows.GroupedBinder)view;
		}

		private static global::Flows.LabelLayer2 AsLayer(global::Model.ShapePart layer)
		{
			return (global::Flows.LabelLayer2)layer;
		}

		/// <summary>
		/// Called lazily by ElementBase.GetSurface; the binder is given this element.
		/// </summary>
		protected override global::Model.ShapeView CreateView()
		{
			return new global::Flows.GroupedBinder(this);
		}

		protected override global::Model.ShapePart CreateLayer()
		{
			return new global::Flows.LabelLayer2(this);
		}

		public LabelElement()
		{
			this.text = this.GetDefaultText();
			this.cfy = this.GetDefaultTitle();
			this.cfz = this.GetDefaultSecondary();
			this.cga = this.GetDefaultTertiary();
			this.style = this.GetDefaultStyle();
		}

		/// <summary>
		/// Restores every field directly without raising either pass, so no undo record or view
		/// update results.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.text = this.GetDefaultText();
			this.cfy = this.GetDefaultTitle();
			this.cfz = this.GetDefaultSecondary();
			this.cga = this.GetDefaultTertiary();
			this.style = this.GetDefaultStyle();
		}

		/// <summary>
		/// Copies the fields directly, again with no notification; source must be a LabelElement or
		/// the cast throws.
		/// </summary>
		public override void Assign(global::Model.IShape source)
		{
			base.Assign(source);
			global::Flows.LabelElement element = (global::Flows.LabelElement)source;
			this.text = element.text;
			this.cfy = element.cfy;
			this.cfz = element.cfz;
			this.cga = element.cga;
			this.style = element.style;
		}
	}
}
