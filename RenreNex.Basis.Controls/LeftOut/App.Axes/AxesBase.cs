/*
 * Holds one x axis and a list of y axes for a plot control, and saves them to and loads them from
 * an "axes" XML element. Both are relays that report value and list changes to the owner's virtual
 * hooks. New y axes come from a factory that binds them to this owner. WriteXml emits the element
 * only when some axis differs from its default, and ReadAxes rebuilds the y axes and then trims or
 * pads them to one per series.
 */
using System;
using System.Collections;
using System.Xml;

using Abstractions;
using App.Graphing;
using Presentation;

namespace App.Axes
{
	public abstract class AxesBase : ReferencePlotControl
	{
		private AxisXRelay xAxis;
		private AxisCollectionRelay yAxes;

		protected AxesBase(string name)
			: base(name)
		{
			xAxis = new AxisXRelay(this);
			yAxes = new AxisCollectionRelay(this);
		}

		public override IAnimatable XAxisModel
		{
			get
			{
				return xAxis;
			}
		}

		public override IShapeCollection YAxisModel
		{
			get
			{
				return yAxes;
			}
		}

		/// <summary>
		/// An axis counts as default when Active equals Enabled and it is either active or has both
		/// values at their unset values. An active, enabled axis gives true, and so does an
		/// inactive, disabled axis with unset values. An inactive axis with a set minimum gives
		/// false, and so does an active but disabled axis.
		/// </summary>
		private static bool IsDefaultAxis(IAnimatable axis)
		{
			return axis.GetActive() == axis.GetEnabled() &&
				(axis.GetActive() || axis.GetFirstValue() == axis.GetUnsetFirstValue() && axis.GetSecondValue() == axis.GetUnsetSecondValue());
		}

		/// <summary>
		/// Returns true for an empty collection. The cast throws InvalidCastException for any item
		/// that is not IAnimatable.
		/// </summary>
		private static bool IsDefaultAxes(IShapeCollection axes)
		{
			foreach (object item in axes)
			{
				if (!IsDefaultAxis((IAnimatable)item))
				{
					return false;
				}
			}
			return true;
		}

		public override void WriteXml(XmlWriter writer)
		{
			base.WriteXml(writer);
			bool xChanged = !IsDefaultAxis(xAxis);
			bool yChanged = !IsDefaultAxes(yAxes);
			// When the element is written it holds the x axis and every y axis, including the
			// default ones.
			if (xChanged | yChanged)
			{
				writer.WriteStartElement("axes");
				WriteAxisX(writer, xAxis);
				WriteAxesY(writer, yAxes);
				writer.WriteEndElement();
			}
		}

		private static void WriteAxisX(XmlWriter writer, IAnimatable axis)
		{
			WriteAxis(writer, axis, "axis-x");
		}

		private static void WriteAxesY(XmlWriter writer, IShapeCollection axes)
		{
			writer.WriteStartElement("axes-y");
			foreach (IAnimatable axis in axes)
			{
				WriteAxis(writer, axis, "axis-y");
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Only the active flag is always written; the two values are written only when it is
		/// false. Enabled is not saved, and an active axis stores no range.
		/// </summary>
		private static void WriteAxis(XmlWriter writer, IAnimatable axis, string elementName)
		{
			writer.WriteStartElement(elementName);
			writer.WriteElementString("auto-scale", XmlConvert.ToString(axis.GetActive()));
			if (!axis.GetActive())
			{
				writer.WriteElementString("min-value", XmlConvert.ToString(axis.GetFirstValue()));
				writer.WriteElementString("max-value", XmlConvert.ToString(axis.GetSecondValue()));
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Handles an "axes" element and returns true, and any other element goes to the base
		/// reader. The y axes are cleared even for an empty element, while the x axis keeps any
		/// value the file does not contain.
		/// </summary>
		public override bool ReadAxes(XmlReader reader)
		{
			if (reader.IsStartElement("axes"))
			{
				yAxes.Clear();
				if (!reader.IsEmptyElement)
				{
					int depth = reader.Depth;
					// Reads until the reader returns to the start depth, which is the end tag.
					// Only direct children are handled, so nodes consumed by the nested readers
					// are not seen here.
					while (reader.Read() && reader.Depth > depth)
					{
						if (reader.Depth == 1 + depth)
						{
							if (reader.IsStartElement("axis-x"))
							{
								ReadAxisX(reader, xAxis);
							}
							if (reader.IsStartElement("axes-y"))
							{
								ReadAxesY(reader, yAxes);
							}
						}
					}
				}
				// Makes the y axis count match the series count. Three axes read for two series
				// drop the last one, and no axes read for two series add two new ones from the
				// factory.
				while (yAxes.Count > ((ICollection)GetSeries()).Count)
				{
					yAxes.RemoveAt(yAxes.Count - 1);
				}
				while (yAxes.Count < ((ICollection)GetSeries()).Count)
				{
					yAxes.AddItem(yAxes.GetItemFactory().GetItem());
				}
				return true;
			}
			return base.ReadAxes(reader);
		}

		private static void ReadAxisX(XmlReader reader, IAnimatable axis)
		{
			ReadAxis(reader, axis);
		}

		/// <summary>
		/// Each axis-y child creates an axis from the factory, reads it fully, then appends it, so
		/// the insert event sees a finished axis.
		/// </summary>
		private static void ReadAxesY(XmlReader reader, IShapeCollection axes)
		{
			if (!reader.IsEmptyElement)
			{
				int depth = reader.Depth;
				while (reader.Read() && reader.Depth > depth)
				{
					if (reader.Depth == 1 + depth && reader.IsStartElement("axis-y"))
					{
						IAnimatable axis = axes.GetItemFactory().GetItem();
						ReadAxis(reader, axis);
						axes.AddItem(axis);
					}
				}
			}
		}

		private static void ReadAxis(XmlReader reader, IAnimatable axis)
		{
			if (!reader.IsEmptyElement)
			{
				int depth = reader.Depth;
				while (reader.Read() && reader.Depth > depth)
				{
					if (reader.Depth == 1 + depth)
					{
						if (reader.IsStartElement("auto-scale"))
						{
							// XmlConvert accepts true, false, 1 or 0 for booleans and throws
							// FormatException on a malformed number. A missing min-value or
							// max-value leaves that value unchanged.
							axis.SetActive(XmlConvert.ToBoolean(reader.ReadString()));
						}
						if (reader.IsStartElement("min-value"))
						{
							axis.SetFirstValue(XmlConvert.ToDouble(reader.ReadString()));
						}
						if (reader.IsStartElement("max-value"))
						{
							axis.SetSecondValue(XmlConvert.ToDouble(reader.ReadString()));
						}
					}
				}
			}
		}

		protected virtual void OnHidden(EventArgs e)
		{
		}

		protected virtual void OnRefreshed(EventArgs e)
		{
		}

		protected virtual void OnUpdated(EventArgs e)
		{
		}

		protected virtual void OnAxisActiveChanged(ItemChangedArgs e)
		{
		}

		protected virtual void OnAxisFirstValueChanged(ItemChangedArgs e)
		{
		}

		protected virtual void OnAxisSecondValueChanged(ItemChangedArgs e)
		{
		}

		protected virtual void OnAxisInserted(ItemIndexEventArgs e)
		{
		}

		protected virtual void OnAxisRemoved(ItemIndexEventArgs e)
		{
		}

		protected virtual void OnAxisMoved(ItemMoveEventArgs e)
		{
		}

		/// <summary>
		/// Forwards x axis changes to the owner: Active goes to OnHidden, the first value to
		/// OnRefreshed and the second value to OnUpdated.
		/// </summary>
		private class AxisXRelay : ObservableShape
		{
			private AxesBase owner;

			public AxisXRelay(AxesBase owner)
				: base(owner)
			{
				this.owner = owner;
			}

			protected override void OnActiveChanged(EventArgs e)
			{
				base.OnActiveChanged(e);
				owner.OnHidden(e);
			}

			protected override void OnFirstValueChanged(EventArgs e)
			{
				base.OnFirstValueChanged(e);
				owner.OnRefreshed(e);
			}

			protected override void OnSecondValueChanged(EventArgs e)
			{
				base.OnSecondValueChanged(e);
				owner.OnUpdated(e);
			}
		}

		/// <summary>
		/// Unlike the x relay, each y axis passes itself in ItemChangedArgs so the owner can tell
		/// which axis changed.
		/// </summary>
		private class AxisYRelay : ObservableShape
		{
			private AxesBase owner;

			public AxisYRelay(AxesBase owner)
				: base(owner)
			{
				this.owner = owner;
			}

			protected override void OnActiveChanged(EventArgs e)
			{
				base.OnActiveChanged(e);
				owner.OnAxisActiveChanged(new ItemChangedArgs(this));
			}

			protected override void OnFirstValueChanged(EventArgs e)
			{
				base.OnFirstValueChanged(e);
				owner.OnAxisFirstValueChanged(new ItemChangedArgs(this));
			}

			protected override void OnSecondValueChanged(EventArgs e)
			{
				base.OnSecondValueChanged(e);
				owner.OnAxisSecondValueChanged(new ItemChangedArgs(this));
			}
		}

		/// <summary>
		/// Every y axis the collection creates, in ReadAxesY or when padding to the series count,
		/// is an AxisYRelay tied to this owner.
		/// </summary>
		private class AxisYFactory : ItemHolder
		{
			private AxesBase owner;

			public AxisYFactory(AxesBase owner)
			{
				this.owner = owner;
			}

			public override IAnimatable GetItem()
			{
				return new AxisYRelay(owner);
			}
		}

		/// <summary>
		/// Forwards the insert, remove and move of y axes to the owner after the base list has
		/// handled them.
		/// </summary>
		private class AxisCollectionRelay : ObservableList
		{
			private AxesBase owner;

			public AxisCollectionRelay(AxesBase owner)
				: base(owner, new AxisYFactory(owner))
			{
				this.owner = owner;
			}

			protected override void OnItemInserted(ItemIndexEventArgs e)
			{
				base.OnItemInserted(e);
				owner.OnAxisInserted(e);
			}

			protected override void OnItemRemoved(ItemIndexEventArgs e)
			{
				base.OnItemRemoved(e);
				owner.OnAxisRemoved(e);
			}

			protected override void OnItemMoved(ItemMoveEventArgs e)
			{
				base.OnItemMoved(e);
				owner.OnAxisMoved(e);
			}
		}
	}
}
