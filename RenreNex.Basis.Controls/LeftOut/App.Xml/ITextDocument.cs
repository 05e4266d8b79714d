/*
 * A rectangle-or-ellipse shape component with an optional stroke, a stroke width, an optional dash
 * pattern and an optional fill. Each SetX method works the same way: it skips equal values, fires
 * a Changing event, stores the value, records old and new values with the recorder, fires Changed
 * events, then flushes the recorder. WriteXml writes only values that differ from the Default*
 * properties, and CreateReader reads them back through per-element callbacks. Hit testing and
 * handles use outer and inner rectangles widened or narrowed by half the stroke width. The four
 * small node classes each serialize one value and attach an action object when deserialized.
 */
using System;
using System.Xml;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;

using A;
using a;
using c;
using EventHandlers;
using Graph;
using Nodes;

namespace App.Xml
{
	[Serializable]
	public partial class ITextDocument : IForm
	{
		/// <summary>
		/// WriteXml and ResetToDefaults compare against or copy these Default* values, so changing
		/// one changes which values get written to XML.
		/// </summary>
		public override ShapeKind DefaultKind
		{
			get {
				return ShapeKind.Rectangle;
			}
		}

		public override FSharpOption<Brush> DefaultStroke
		{
			get {
				return ITextDocument.defaultStroke;
			}
		}

		public override Double DefaultStrokeWidth
		{
			get {
				return 1;
			}
		}

		public override FSharpOption<FSharpList<Double>> DefaultStrokeDash
		{
			get {
				// An F# None option is represented as null, so a new or reset shape has no dash
				// pattern.
				return null;
			}
		}

		public override FSharpOption<Brush> DefaultFill
		{
			get {
				// Returns None, so a new or reset shape has no fill, and hit testing then treats
				// stroke-only shapes as hollow.
				return null;
			}
		}

		public IEvent<EventHandler, EventArgs> KindChanging
		{
			get {
				return this.kindChanging.Publish;
			}
		}

		public IEvent<EventHandler, EventArgs> KindChanged
		{
			get {
				return this.kindChanged.Publish;
			}
		}

		public IEvent<EventHandler, EventArgs> StrokeChanging
		{
			get {
				return this.strokeChanging.Publish;
			}
		}

		public IEvent<EventHandler, EventArgs> StrokeChanged
		{
			get {
				return this.strokeChanged.Publish;
			}
		}

		public IEvent<EventHandler, EventArgs> StrokeWidthChanging
		{
			get {
				return this.strokeWidthChanging.Publish;
			}
		}

		public IEvent<EventHandler, EventArgs> StrokeWidthChanged
		{
			get {
				return this.strokeWidthChanged.Publish;
			}
		}

		public IEvent<EventHandler, EventArgs> DashChanging
		{
			get {
				return this.strokeDashChanging.Publish;
			}
		}

		public IEvent<EventHandler, EventArgs> DashChanged
		{
			get {
				return this.strokeDashChanged.Publish;
			}
		}

		public IEvent<EventHandler, EventArgs> FillChanging
		{
			get {
				return this.fillChanging.Publish;
			}
		}

		public IEvent<EventHandler, EventArgs> FillChanged
		{
			get {
				return this.fillChanged.Publish;
			}
		}

		public ShapeKind Kind
		{
			get {
				return this.kind;
			}
		}

		/// <summary>
		/// The old value is read again after the Changing handlers run, so the recorded old value
		/// is the one actually replaced. Nothing fires and nothing is recorded when the new kind
		/// equals the current one.
		/// </summary>
		public void SetKind(ShapeKind x)
		{
			ShapeKind a = this.kind;
			if (!a.Equals(x, LanguagePrimitives.GenericEqualityComparer)) {
				EventArgs args = EventArgs.Empty;
				this.kindChanging.Trigger(this, args);
				a = this.kind;
				this.kind = x;
				this.RecordKindChange(a, x);
				this.kindChanged.Trigger(this, args);
				this.changed.Trigger(this, args);
				this.recorder.Flush();
			}
		}

		public FSharpOption<Brush> Stroke
		{
			get {
				return this.stroke;
			}
		}

		public void SetStroke(FSharpOption<Brush> x)
		{
			FSharpOption<Brush> a = this.stroke;
			if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(a, x)) {
				EventArgs args = EventArgs.Empty;
				this.strokeChanging.Trigger(this, args);
				a = this.stroke;
				this.stroke = x;
				this.RecordStrokeChange(a, x);
				this.strokeChanged.Trigger(this, args);
				this.changed.Trigger(this, args);
				((IDocument)this).InvalidateBounds();
				this.recorder.Flush();
			}
		}

		public Double StrokeWidth
		{
			get {
				return this.strokeWidth;
			}
		}

		/// <summary>
		/// The equality test uses plain != on doubles, so setting NaN over NaN still counts as a
		/// change and fires every event.
		/// </summary>
		public void SetStrokeWidth(Double x)
		{
			if (this.strokeWidth != x) {
				EventArgs args = EventArgs.Empty;
				this.strokeWidthChanging.Trigger(this, args);
				Double a = this.strokeWidth;
				this.strokeWidth = x;
				this.RecordStrokeWidthChange(a, x);
				this.strokeWidthChanged.Trigger(this, args);
				this.changed.Trigger(this, args);
				((IDocument)this).InvalidateBounds();
				this.recorder.Flush();
			}
		}

		public FSharpOption<FSharpList<Double>> StrokeDash
		{
			get {
				return this.strokeDash;
			}
		}

		public void SetStrokeDash(FSharpOption<FSharpList<Double>> x)
		{
			FSharpOption<FSharpList<Double>> a = this.strokeDash;
			if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(a, x)) {
				EventArgs args = EventArgs.Empty;
				this.strokeDashChanging.Trigger(this, args);
				a = this.strokeDash;
				this.strokeDash = x;
				this.RecordStrokeDashChange(a, x);
				this.strokeDashChanged.Trigger(this, args);
				this.recorder.Flush();
			}
		}

		public FSharpOption<Brush> Fill
		{
			get {
				return this.fill;
			}
		}

		/// <summary>
		/// Fill does not enter the OuterRect or InnerRect arithmetic, which is why no bounds
		/// invalidation follows here.
		/// </summary>
		public void SetFill(FSharpOption<Brush> x)
		{
			FSharpOption<Brush> a = this.fill;
			if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(a, x)) {
				EventArgs args = EventArgs.Empty;
				this.fillChanging.Trigger(this, args);
				a = this.fill;
				this.fill = x;
				this.RecordFillChange(a, x);
				this.fillChanged.Trigger(this, args);
				this.recorder.Flush();
			}
		}

		/// <summary>
		/// The base content is written first, then only the non-default properties. For example, an
		/// ellipse with stroke width 2.5 writes &lt;shape&gt;EllipseShape&lt;/shape&gt; and
		/// &lt;stroke-width&gt;2.5&lt;/stroke-width&gt;, while a width of 1 is omitted. XmlConvert
		/// keeps the number culture-invariant.
		/// </summary>
		public override void WriteXml(XmlWriter x)
		{
			base.WriteXml(x);
			if (!this.kind.Equals(this.DefaultKind, LanguagePrimitives.GenericEqualityComparer)) {
				x.WriteElementString(
					"shape", this.kind.IsEllipse ?
						"EllipseShape" : "RectangleShape");
			}
			if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(this.stroke, this.DefaultStroke)) {
				x.WriteStartElement("stroke");
				XmlEmitter.Write(this.stroke, x);
				x.WriteEndElement();
			}
			if (this.strokeWidth != this.DefaultStrokeWidth) {
				x.WriteElementString(
					"stroke-width", XmlConvert.ToString(this.strokeWidth));
			}
			if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(this.strokeDash, this.DefaultStrokeDash)) {
				x.WriteStartElement("stroke-dash");
				XmlEmitter.Write(this.strokeDash, x);
				x.WriteEndElement();
			}
			if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(this.fill, this.DefaultFill)) {
				x.WriteStartElement("fill");
				XmlEmitter.Write(this.fill, x);
				x.WriteEndElement();
			}
		}

		/// <summary>
		/// Element readers for shape, stroke, stroke-width, stroke-dash and fill are combined in
		/// that nesting order, followed by the base reader. Each reader hands its parsed value to a
		/// binder callback bound to this instance. The option-valued elements are wrapped in Maybe.
		/// </summary>
		public override FSharpFunc<XmlReader, Result<Unit>> CreateReader
		{
			get {
				return XmlNotation.op_PlusPlusPlus<Unit>(XmlNotation.op_PlusPlusPlus<Unit>(
					XmlNotation.op_PlusPlusPlus<Unit>(
						XmlNotation.op_PlusPlusPlus<Unit>(XmlNotation.op_PlusPlusPlus<Unit>(
							XmlFactory.Elem<Unit>(
								"shape", XmlFactory.Value<string, Unit>(
									new DocumentEventBinder.ReadKind(this), XmlFactory.Text)),
							XmlFactory.Elem<Unit>(
								"stroke", XmlFactory.Maybe<Unit>(XmlFactory.Value<FSharpOption<Brush>, Unit>(
									new DocumentEventBinder.ReadStroke(this), XmlReaders.OptionBrush)))),
						XmlFactory.Elem<Unit>(
							"stroke-width", XmlFactory.Value<string, Unit>(
								new DocumentEventBinder.ReadStrokeWidth(this), XmlFactory.Text))),
						XmlFactory.Elem<Unit>(
							"stroke-dash", XmlFactory.Maybe<Unit>(XmlFactory.Value<FSharpOption<FSharpList<Double>>, Unit>(
								new DocumentEventBinder.ReadStrokeDash(this), XmlReaders.OptionDoubleList)))),
					XmlFactory.Elem<Unit>(
						"fill", XmlFactory.Maybe<Unit>(XmlFactory.Value<FSharpOption<Brush>, Unit>(
							new DocumentEventBinder.ReadFill(this), XmlReaders.OptionBrush)))),
					base.CreateReader);
			}
		}

		/// <summary>
		/// Fields are assigned directly, so a reset fires no events and records nothing.
		/// </summary>
		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			this.kind = this.DefaultKind;
			this.stroke = this.DefaultStroke;
			this.strokeWidth = this.DefaultStrokeWidth;
			this.strokeDash = this.DefaultStrokeDash;
			this.fill = this.DefaultFill;
		}

		/// <summary>
		/// The cast throws InvalidCastException when x is not an ITextDocument. Like
		/// ResetToDefaults, the copy bypasses the setters, so no events fire and nothing is
		/// recorded.
		/// </summary>
		public override void CopyFrom(Component x)
		{
			base.CopyFrom(x);
			ITextDocument y = (ITextDocument)x;
			this.kind = y.Kind;
			this.stroke = y.Stroke;
			this.strokeWidth = y.StrokeWidth;
			this.strokeDash = y.StrokeDash;
			this.fill = y.Fill;
		}

		/// <summary>
		/// Only edge kinds with Tag 1 copy the shape properties. They go through the setters, so
		/// each differing property fires its events and is recorded individually.
		/// </summary>
		public override void ApplyAnimation(Component x, EdgeKind y, Direction z)
		{
			base.ApplyAnimation(x, y, z);
			if (y.Tag == 1) {
				ITextDocument b = (ITextDocument)x;
				this.SetKind(b.Kind);
				this.SetStroke(b.Stroke);
				this.SetStrokeWidth(b.StrokeWidth);
				this.SetStrokeDash(b.StrokeDash);
				this.SetFill(b.Fill);
				return;
			}
		}

		public override bool ContainsPoint(Point x)
		{
			return ((IDocument)this).ContainsCoordinates(x.X, x.Y);
		}

		/// <summary>
		/// There are three cases. With a stroke and a fill, the whole outer shape counts. With a
		/// stroke but no fill, only the stroke band counts. With no stroke, the shape uses the
		/// inner rect, which then equals the outer one. Example: location 10, top 10, size 100x50,
		/// stroke width 4 gives an outer rect (8,8,104,54) and an inner rect (12,12,96,46). Without
		/// a fill, point (10,30) hits and point (50,30) misses.
		/// </summary>
		public override bool ContainsCoordinates(double x, double y)
		{
			if (this.stroke != null) {
				if (this.fill != null) {
					if (!this.kind.IsEllipse) {
						Rect a = this.OuterRect();
						return a.Contains(x, y);
					}
					Box b = this.OuterBox();
					return b.Contains(x, y);
				}
				if (!this.kind.IsEllipse) {
					Rect c = this.OuterRect();
					if (c.Contains(x, y)) {
						Rect d = this.InnerRect();
						// ContainsStrictly excludes the inner edge itself, so a point lying
						// exactly on the inner boundary still counts as part of the stroke.
						return !d.ContainsStrictly(x, y);
					}
					return false;
				}
				Box e = this.OuterBox();
				if (e.Contains(x, y)) {
					Rect f = this.InnerBox();
					return !f.ContainsStrictly(x, y);
				}
				return false;
			}
			if (!this.kind.IsEllipse) {
				Rect g = this.InnerRect();
				return g.Contains(x, y);
			}
			Rect h = this.InnerBox();
			return h.Contains(x, y);
		}

		/// <summary>
		/// This uses the same case table as ContainsCoordinates. For a stroke-only shape, a query
		/// rectangle hits unless it lies wholly inside the inner area, because then it touches no
		/// stroke.
		/// </summary>
		public override bool IntersectsBounds(Rect x)
		{
			if (this.stroke != null) {
				if (this.fill != null) {
					if (!this.kind.IsEllipse) {
						Rect a = this.OuterRect();
						return a.Intersects(x);
					}
					Box b = this.OuterBox();
					return b.Intersects(x);
				}
				if (!this.kind.IsEllipse) {
					Rect c = this.OuterRect();
					if (c.Intersects(x)) {
						Rect d = this.InnerRect();
						return !d.Encloses(x);
					}
					return false;
				}
				Box e = this.OuterBox();
				if (e.Intersects(x)) {
					Rect f = this.InnerBox();
					return !f.Encloses(x);
				}
				return false;
			}
			if (!this.kind.IsEllipse) {
				Rect g = this.InnerRect();
				return g.Intersects(x);
			}
			Rect h = this.InnerBox();
			return h.Intersects(x);
		}

		public IEvent<EventHandler, EventArgs> Changed
		{
			get {
				return this.changed.Publish;
			}
		}

		/// <summary>
		/// The handle wraps the outer geometry, so it includes half the stroke width beyond the
		/// diagram bounds.
		/// </summary>
		public Handle CreateHandle
		{
			get {
				if (!this.kind.IsEllipse) {
					Rect a = this.OuterRect();
					return new DocumentEventBinder.RectHandle(a);
				}
				Box b = this.OuterBox();
				return new DocumentEventBinder.BoxHandle(b);
			}
		}

		/// <summary>
		/// Each Record* method wraps the owner and the old and new values in its own record object.
		/// The setters call these between the Changing and Changed events and flush afterwards.
		/// </summary>
		internal void RecordKindChange(ShapeKind x, ShapeKind y)
		{
			this.recorder.Record(new RecordFactory(this.owner, x, y));
		}

		internal void RecordStrokeChange(FSharpOption<Brush> x, FSharpOption<Brush> y)
		{
			this.recorder.Record(new RecordFactory2(this.owner, x, y));
		}

		internal void RecordStrokeWidthChange(Double x, Double y)
		{
			this.recorder.Record(new SequenceFactory(this.owner, x, y));
		}

		internal void RecordStrokeDashChange(FSharpOption<FSharpList<Double>> x, FSharpOption<FSharpList<Double>> y)
		{
			this.recorder.Record(new MapFactory(this.owner, x, y));
		}

		internal void RecordFillChange(FSharpOption<Brush> x, FSharpOption<Brush> y)
		{
			this.recorder.Record(new DocumentFactory(this.owner, x, y));
		}

		/// <summary>
		/// The rectangle grows by half the stroke width on every side, because a stroke is centred
		/// on the outline. When the stroke is None, its width is ignored and the diagram bounds
		/// come back unchanged.
		/// </summary>
		internal Rect OuterRect()
		{
			Double this_strokeWidth;
			if (this.stroke == null) {
				this_strokeWidth = 0;
			} else {
				this_strokeWidth = this.strokeWidth;
			}
			Double a = this_strokeWidth;
			Double x = this.get_DiagramLocation() - a / 2;
			Double y = this.get_DiagramTop() - a / 2;
			Double a1 = this.get_DiagramWidth() + a;
			Double a2 = this.get_DiagramHeight() + a;
			return new Rect(x, y, a1, a2);
		}

		internal Box OuterBox()
		{
			Double this_strokeWidth;
			if (this.stroke == null) {
				this_strokeWidth = 0;
			} else {
				this_strokeWidth = this.strokeWidth;
			}
			Double a = this_strokeWidth;
			Double x = this.get_DiagramLocation() - a / 2;
			Double y = this.get_DiagramTop() - a / 2;
			Double a1 = this.get_DiagramWidth() + a;
			Double a2 = this.get_DiagramHeight() + a;
			return new Box(x, y, a1, a2);
		}

		/// <summary>
		/// The rectangle shrinks by half the stroke width on every side. A stroke width larger than
		/// the diagram width or height gives a negative size here.
		/// </summary>
		internal Rect InnerRect()
		{
			Double this_strokeWidth;
			if (this.stroke == null) {
				this_strokeWidth = 0;
			} else {
				this_strokeWidth = this.strokeWidth;
			}
			Double a = this_strokeWidth;
			Double x = this.get_DiagramLocation() + a / 2;
			Double y = this.get_DiagramTop() + a / 2;
			Double a1 = this.get_DiagramWidth() - a;
			Double a2 = this.get_DiagramHeight() - a;
			return new Rect(x, y, a1, a2);
		}

		/// <summary>
		/// This uses the same arithmetic as InnerRect, and ContainsCoordinates and IntersectsBounds
		/// use it as the inner area for ellipses.
		/// </summary>
		internal Rect InnerBox()
		{
			Double this_strokeWidth;
			if (this.stroke == null) {
				this_strokeWidth = 0;
			} else {
				this_strokeWidth = this.strokeWidth;
			}
			Double a = this_strokeWidth;
			Double x = this.get_DiagramLocation() + a / 2;
			Double y = this.get_DiagramTop() + a / 2;
			Double a1 = this.get_DiagramWidth() - a;
			Double a2 = this.get_DiagramHeight() - a;
			return new Rect(x, y, a1, a2);
		}
	}

	[Serializable]
	public partial class ITextLayout : XmlNodeBase
	{
		/// <summary>
		/// The cast throws when the element is not a CompositeNode. The attached action is bound to
		/// this node.
		/// </summary>
		public override void Deserialize(Element x)
		{
			Dispatcher.Attach((CompositeNode)x, new DocumentEventBinder.TextBodyAction(this));
		}

		public override void Serialize(XmlWriter x)
		{
			// These are the same strings that ITextDocument.WriteXml emits for the shape element,
			// so both writers stay readable by one parser.
			x.WriteValue(this.value.IsEllipse ? "EllipseShape" : "RectangleShape");
		}

		/// <summary>
		/// Default and SharedDefault return the same static node, so instance and static callers
		/// see one shared default.
		/// </summary>
		public override EditNode Default
		{
			get {
				return ITextLayout.defaultNode;
			}
		}

		public static EditNode SharedDefault
		{
			get {
				return ITextLayout.defaultNode;
			}
		}
	}

	[Serializable]
	public partial class StrokeElement : XmlNodeBase
	{
		/// <summary>
		/// Deserialization attaches a TextSpanAction bound to this node to the composite element.
		/// </summary>
		public override void Deserialize(Element x)
		{
			Dispatcher.Attach((CompositeNode)x, new DocumentEventBinder.TextSpanAction(this));
		}

		public override void Serialize(XmlWriter x)
		{
			XmlEmitter.Write(this.value, x);
		}

		public override EditNode Default
		{
			get {
				return StrokeElement.defaultNode;
			}
		}

		public static EditNode SharedDefault
		{
			get {
				return StrokeElement.defaultNode;
			}
		}
	}

	[Serializable]
	public partial class ITextRange : XmlNodeBase
	{
		public override void Deserialize(Element x)
		{
			Dispatcher.Attach((CompositeNode)x, new DocumentEventBinder.TextRangeAction(this));
		}

		/// <summary>
		/// XmlConvert writes the number culture-invariantly, matching the stroke-width output of
		/// ITextDocument.WriteXml.
		/// </summary>
		public override void Serialize(XmlWriter x)
		{
			x.WriteValue(XmlConvert.ToString(this.value));
		}

		public override EditNode Default
		{
			get {
				return ITextRange.defaultNode;
			}
		}

		public static EditNode SharedDefault
		{
			get {
				return ITextRange.defaultNode;
			}
		}
	}

	[Serializable]
	public partial class ITextCursor : XmlNodeBase
	{
		/// <summary>
		/// Deserialization attaches a TextCursorAction bound to this node, after casting the
		/// element to CompositeNode.
		/// </summary>
		public override void Deserialize(Element x)
		{
			Dispatcher.Attach((CompositeNode)x, new DocumentEventBinder.TextCursorAction(this));
		}

		public override void Serialize(XmlWriter x)
		{
			XmlEmitter.Write(this.value, x);
		}

		public override EditNode Default
		{
			get {
				return ITextCursor.defaultNode;
			}
		}

		public static EditNode SharedDefault
		{
			get {
				return ITextCursor.defaultNode;
			}
		}
	}
}
