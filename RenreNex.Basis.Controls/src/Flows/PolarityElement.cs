/*
 * Element holding one boolean, polarized, which defaults to true. SetPolarized brackets the write
 * with RaiseChanged and RaiseMeasured. These notify the handlers, the cached view and the cached
 * layer in mirrored order, so the layer is told both before and after the write. Only a
 * non-default value is written to XML, and ReadXml restores it from that same element.
 */
namespace Flows
{
	public class PolarityElement : global::Factories.ElementBase
	{
		private bool polarized;

		public void AddChanged(global::Model.HoverHandler handler)
		{
			global::Model.HoverHandler current = this.changedHandlers;
			global::Model.HoverHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.HoverHandler combined = (global::Model.HoverHandler)global::System.Delegate.Combine(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.HoverHandler>(ref this.changedHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		public void RemoveChanged(global::Model.HoverHandler handler)
		{
			global::Model.HoverHandler current = this.changedHandlers;
			global::Model.HoverHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.HoverHandler combined = (global::Model.HoverHandler)global::System.Delegate.Remove(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.HoverHandler>(ref this.changedHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		private global::Model.HoverHandler changedHandlers;

		private global::Model.HoverHandler measuredHandlers;

		public void AddMeasured(global::Model.HoverHandler handler)
		{
			global::Model.HoverHandler current = this.measuredHandlers;
			global::Model.HoverHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.HoverHandler combined = (global::Model.HoverHandler)global::System.Delegate.Combine(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.HoverHandler>(ref this.measuredHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		public void RemoveMeasured(global::Model.HoverHandler handler)
		{
			global::Model.HoverHandler current = this.measuredHandlers;
			global::Model.HoverHandler snapshot;
			do
			{
				snapshot = current;
				global::Model.HoverHandler combined = (global::Model.HoverHandler)global::System.Delegate.Remove(snapshot, handler);
				current = global::System.Threading.Interlocked.CompareExchange<global::Model.HoverHandler>(ref this.measuredHandlers, combined, snapshot);
			}
			while (current != snapshot);
		}

		public bool GetPolarized()
		{
			return this.polarized;
		}

		public void SetPolarized(bool value)
		{
			// Equal values return early, so no handlers fire and no undo record is produced.
			if (this.polarized != value)
			{
				this.RaiseChanged(global::Model.Hint.A);
				this.polarized = value;
				this.RaiseMeasured(global::Model.Hint.A);
			}
		}

		/// <summary>
		/// Also consulted by the constructor, Reset and WriteXml; an override changes which value
		/// is left out of the XML.
		/// </summary>
		protected virtual bool GetDefaultPolarized()
		{
			return true;
		}

		public PolarityElement()
		{
			this.polarized = this.GetDefaultPolarized();
		}

		protected virtual void RaiseChanged(global::Model.Hint member)
		{
			if (this.changedHandlers != null)
			{
				this.changedHandlers(this, member);
			}
			if (this.cachedView != null)
			{
				// The view is a PolarityNoOpLayer whose ApplyChange does nothing, so only the
				// handlers and the layer react.
				global::Flows.PolarityElement.AsView(this.cachedView).ApplyChange(member);
			}
			if (this.cachedLayer != null)
			{
				global::Flows.PolarityElement.AsLayer(this.cachedLayer).ApplyChange(member);
			}
		}

		protected virtual void RaiseMeasured(global::Model.Hint member)
		{
			if (this.cachedLayer != null)
			{
				// Runs the layer first, then the view, then the handlers: the reverse of
				// RaiseChanged.
				global::Flows.PolarityElement.AsLayer(this.cachedLayer).RevertChange(member);
			}
			if (this.cachedView != null)
			{
				global::Flows.PolarityElement.AsView(this.cachedView).RevertChange(member);
			}
			if (this.measuredHandlers != null)
			{
				this.measuredHandlers(this, member);
			}
		}

		private static global::Flows.PolarityNoOpLayer AsView(global::Model.ShapeView view)
		{
			return (global::Flows.PolarityNoOpLayer)view;
		}

		private static global::Flows.PolarityLayer AsLayer(global::Model.ShapePart layer)
		{
			return (global::Flows.PolarityLayer)layer;
		}

		protected override global::Model.ShapeView CreateView()
		{
			return new global::Flows.PolarityNoOpLayer(this);
		}

		protected override global::Model.ShapePart CreateLayer()
		{
			return new global::Flows.PolarityLayer(this);
		}

		/// <summary>
		/// Reset and Assign write the field directly and raise neither pass.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.polarized = this.GetDefaultPolarized();
		}

		public override void Assign(global::Model.IShape source)
		{
			base.Assign(source);
			// Throws InvalidCastException if source is not a PolarityElement.
			global::Flows.PolarityElement element = (global::Flows.PolarityElement)source;
			this.polarized = element.polarized;
		}

		public override void WriteXml(global::System.Xml.XmlWriter writer)
		{
			base.WriteXml(writer);
			// Example: polarized false differs from the default true and produces
			// <polarity><polarized>false</polarized></polarity>; true writes nothing.
			bool flag = this.polarized != this.GetDefaultPolarized();
			if (flag)
			{
				writer.WriteStartElement("polarity");
				if (flag)
				{
					writer.WriteElementString("polarized", global::System.Xml.XmlConvert.ToString(this.polarized));
				}
				writer.WriteEndElement();
			}
		}

		public override bool ReadXml(global::System.Xml.XmlReader reader)
		{
			// Returns true whenever the current element is polarity, even an empty one, so the
			// caller treats it as consumed; other elements fall to the base, which returns false.
			if (reader.IsStartElement("polarity"))
			{
				if (!reader.IsEmptyElement)
				{
					bool flag = false;
					int depth = reader.Depth;
					// Reads until the depth returns to the polarity level, taking only the first
					// polarized child directly below it and skipping deeper nodes.
					while (reader.Read() && reader.Depth > depth)
					{
						if (reader.Depth == 1 + depth && !flag && reader.IsStartElement("polarized"))
						{
							// XmlConvert.ToBoolean accepts true, false, 1 and 0, and throws
							// FormatException for anything else.
							this.polarized = global::System.Xml.XmlConvert.ToBoolean(reader.ReadString());
							flag = true;
						}
					}
				}
				return true;
			}
			return base.ReadXml(reader);
		}
	}
}
