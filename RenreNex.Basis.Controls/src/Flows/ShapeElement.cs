/*
 * Shape element holding a shape kind, a border flag and width, a fill flag and further fields, all
 * set from overridable defaults in the constructor and in Reset. Each setter compares the values,
 * raises the before pass, writes the field and raises the after pass. The two passes reach the
 * handlers, the SlotController view and the ShapeLayer2 layer in mirrored order, and the layer
 * receives RecordOldValue before the write and RecordNewValue after it. XML reading and writing
 * route shape, border and fill through their own element names, and only a non-default shape kind
 * is written.
 */
namespace Flows
{
	public partial class ShapeElement : global::Factories.ElementBase
	{
		private global::Model.Margin shape;

		private bool bordered;

		private int borderWidth;

		private bool filled;

		public void AddBeforeChange(global::Model.ScrollHandler handler)
		{
			global::Model.ScrollHandler current = this.beforeChangeHandlers;
			global::Model.ScrollHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.ScrollHandler combined = (global::Model.ScrollHandler)global::System.Delegate.Combine(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.ScrollHandler>(ref this.beforeChangeHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		public void RemoveBeforeChange(global::Model.ScrollHandler handler)
		{
			global::Model.ScrollHandler current = this.beforeChangeHandlers;
			global::Model.ScrollHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.ScrollHandler combined = (global::Model.ScrollHandler)global::System.Delegate.Remove(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.ScrollHandler>(ref this.beforeChangeHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		private global::Model.ScrollHandler beforeChangeHandlers;

		private global::Model.ScrollHandler afterChangeHandlers;

		public void AddAfterChange(global::Model.ScrollHandler handler)
		{
			global::Model.ScrollHandler current = this.afterChangeHandlers;
			global::Model.ScrollHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.ScrollHandler combined = (global::Model.ScrollHandler)global::System.Delegate.Combine(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.ScrollHandler>(ref this.afterChangeHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		public void RemoveAfterChange(global::Model.ScrollHandler handler)
		{
			global::Model.ScrollHandler current = this.afterChangeHandlers;
			global::Model.ScrollHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.ScrollHandler combined = (global::Model.ScrollHandler)global::System.Delegate.Remove(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.ScrollHandler>(ref this.afterChangeHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		public global::Model.Margin GetShape()
		{
			return this.shape;
		}

		public void SetShape(global::Model.Margin value)
		{
			// Unchanged values return without raising, so repeated sets produce no records or mode
			// changes.
			if (this.shape != value)
			{
				// Placement A marks the shape member; bordered, width and filled use a, b and c.
				this.RaiseBeforeChange(global::Model.Placement.A);
				this.shape = value;
				this.RaiseAfterChange(global::Model.Placement.A);
			}
		}

		public bool GetBordered()
		{
			return this.bordered;
		}

		public void SetBordered(bool value)
		{
			if (this.bordered != value)
			{
				this.RaiseBeforeChange(global::Model.Placement.a);
				this.bordered = value;
				this.RaiseAfterChange(global::Model.Placement.a);
			}
		}

		public int GetBorderWidth()
		{
			return this.borderWidth;
		}

		/// <summary>
		/// No range check: any int, including zero or a negative value, is stored and passed
		/// through the notifications.
		/// </summary>
		public void SetBorderWidth(int value)
		{
			if (this.borderWidth != value)
			{
				this.RaiseBeforeChange(global::Model.Placement.b);
				this.borderWidth = value;
				this.RaiseAfterChange(global::Model.Placement.b);
			}
		}

		public bool GetFilled()
		{
			return this.filled;
		}

		public void SetFilled(bool value)
		{
			if (this.filled != value)
			{
				this.RaiseBeforeChange(global::Model.Placement.c);
				this.filled = value;
				this.RaiseAfterChange(global::Model.Placement.c);
			}
		}

		/// <summary>
		/// Defaults are shape Margin.A, not bordered, width 1 and not filled; these overrides are
		/// called from the constructor before any derived constructor body runs.
		/// </summary>
		protected virtual global::Model.Margin GetDefaultShape()
		{
			return global::Model.Margin.A;
		}

		protected virtual bool GetDefaultBordered()
		{
			return false;
		}

		protected virtual int GetDefaultBorderWidth()
		{
			return 1;
		}

		protected virtual bool GetDefaultFilled()
		{
			return false;
		}

		public ShapeElement()
		{
			this.shape = this.GetDefaultShape();
			this.bordered = this.GetDefaultBordered();
			this.borderWidth = this.GetDefaultBorderWidth();
			this.cie = this.GetDefaultExpression();
			this.cif = this.GetDefaultRotation();
			this.filled = this.GetDefaultFilled();
			this.cih = this.GetDefaultLabelExpression();
			this.cii = this.GetDefaultOrientation();
		}

		/// <summary>
		/// Runs handlers, then the view, then the layer; RaiseAfterChange reverses this order, so
		/// the layer sees RecordOldValue before the assignment and RecordNewValue after it.
		/// </summary>
		protected virtual void RaiseBeforeChange(global::Model.Placement member)
		{
			if (this.beforeChangeHandlers != null)
			{
				this.beforeChangeHandlers(this, member);
			}
			// Skipped until GetSurface or GetStyle has built the view or layer, so earlier changes
			// reach only the handlers.
			if (this.cachedView != null)
			{
				global::Flows.ShapeElement.AsView(this.cachedView).ApplyMode(member);
			}
			if (this.cachedLayer != null)
			{
				global::Flows.ShapeElement.AsLayer(this.cachedLayer).RecordOldValue(member);
			}
		}

		protected virtual void RaiseAfterChange(global::Model.Placement member)
		{
			if (this.cachedLayer != null)
			{
				global::Flows.ShapeElement.AsLayer(this.cachedLayer).RecordNewValue(member);
			}
			if (this.cachedView != null)
			{
				global::Flows.ShapeElement.AsView(this.cachedView).ResetMode(member);
			}
			if (this.afterChangeHandlers != null)
			{
				this.afterChangeHandlers(this, member);
			}
		}

		private static global::Flows.SlotController AsView(global::Model.ShapeView view)
		{
			return (global::Flows.SlotController)view;
		}

		private static global::Flows.ShapeLayer2 AsLayer(global::Model.ShapePart layer)
		{
			return (global::Flows.ShapeLayer2)layer;
		}

		protected override global::Model.ShapeView CreateView()
		{
			return new global::Flows.SlotController(this);
		}

		protected override global::Model.ShapePart CreateLayer()
		{
			return new global::Flows.ShapeLayer2(this);
		}

		/// <summary>
		/// Fields are written directly; no before or after pass runs, so views and layers are not
		/// told.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.shape = this.GetDefaultShape();
			this.bordered = this.GetDefaultBordered();
			this.borderWidth = this.GetDefaultBorderWidth();
			this.cie = this.GetDefaultExpression();
			this.cif = this.GetDefaultRotation();
			this.filled = this.GetDefaultFilled();
			this.cih = this.GetDefaultLabelExpression();
			this.cii = this.GetDefaultOrientation();
		}

		public override void Assign(global::Model.IShape source)
		{
			base.Assign(source);
			// Copies every field directly with no notification; a source that is not a
			// ShapeElement makes the cast throw.
			global::Flows.ShapeElement element = (global::Flows.ShapeElement)source;
			this.shape = element.shape;
			this.bordered = element.bordered;
			this.borderWidth = element.borderWidth;
			this.cie = element.cie;
			this.cif = element.cif;
			this.filled = element.filled;
			this.cih = element.cih;
			this.cii = element.cii;
		}

		public override void WriteXml(global::System.Xml.XmlWriter writer)
		{
			base.WriteXml(writer);
			this.WriteShape(writer);
			this.B(writer);
			this.b(writer);
		}

		private void WriteShape(global::System.Xml.XmlWriter writer)
		{
			// Example: the default Margin.A writes nothing, while Margin.a writes
			// <shape><type>Circular</type></shape>.
			if (this.shape != this.GetDefaultShape())
			{
				writer.WriteStartElement("shape");
				writer.WriteElementString("type", global::Flows.ShapeElement.ShapeToString(this.shape));
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Returns true when the current element is shape, border or fill and has been handed on;
		/// anything else goes to the base, which returns false.
		/// </summary>
		public override bool ReadXml(global::System.Xml.XmlReader reader)
		{
			if (reader.IsStartElement("shape"))
			{
				this.ReadShape(reader);
				return true;
			}
			if (reader.IsStartElement("border"))
			{
				this.B(reader);
				return true;
			}
			if (reader.IsStartElement("fill"))
			{
				this.b(reader);
				return true;
			}
			return base.ReadXml(reader);
		}

		private void ReadShape(global::System.Xml.XmlReader reader)
		{
			// An empty <shape/> leaves the current shape untouched.
			if (!reader.IsEmptyElement)
			{
				bool flag = false;
				int depth = reader.Depth;
				// Scans the shape element's children, reading only the first type element directly
				// beneath it; deeper or later ones are skipped.
				while (reader.Read() && reader.Depth > depth)
				{
					if (reader.Depth == 1 + depth && !flag && reader.IsStartElement("type"))
					{
						// ParseShape throws ArgumentException for any text other than the two
						// known names, and its matching is case-sensitive.
						this.shape = global::Flows.ShapeElement.ParseShape(reader.ReadString());
						flag = true;
					}
				}
			}
		}

		private static string ShapeToString(global::Model.Margin value)
		{
			// Only Margin.A and Margin.a have names and any other value throws, so a new Margin
			// member needs a name here and in ParseShape.
			switch (value)
			{
			case global::Model.Margin.A:
				return global::Flows.ShapeElement.RectangularName;
			case global::Model.Margin.a:
				return global::Flows.ShapeElement.CircularName;
			default:
				throw new global::System.ArgumentException("Invalid shape type: " + value.ToString());
			}
		}

		private static global::Model.Margin ParseShape(string value)
		{
			// Uses exact string comparison: "Rectangular" gives Margin.A and "Circular" gives
			// Margin.a.
			if (value == global::Flows.ShapeElement.RectangularName)
			{
				return global::Model.Margin.A;
			}
			if (!(value == global::Flows.ShapeElement.CircularName))
			{
				throw new global::System.ArgumentException("Invalid shape type: " + value);
			}
			return global::Model.Margin.a;
		}

		/// <summary>
		/// Shared by ShapeToString and ParseShape, so renaming either keeps writing and reading in
		/// step but stops files saved under the old name from loading.
		/// </summary>
		private static readonly string RectangularName = "Rectangular";

		private static readonly string CircularName = "Circular";
	}
}
