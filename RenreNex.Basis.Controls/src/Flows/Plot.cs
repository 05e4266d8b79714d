using System;
using System.Collections;
using System.Xml;

using Bindings;
using Factories;
using Model;

namespace Flows
{
	/// <summary>
	/// A plot diagram.
	/// </summary>
	public partial class Plot: ElementBase, IPlotSettings
	{
		private Units plotType;
		private string plotTitle;
		private short plotDataStep;
		private bool plotMarked;
		private bool plotGridShown;
		private ChangeHandler layerChanging;
		private ChangeHandler layerChanged;

		/// <summary>
		/// Adds a handler notified before a plot member changes.
		/// </summary>
		public void AddLayerChanging(ChangeHandler handler)
		{
			// The loop retries until no other thread replaced the delegate between the read and
			// the swap, so concurrent adds are not lost.
			ChangeHandler layerChangingHandler = this.layerChanging;
			ChangeHandler changeHandler;
			do
			{
				changeHandler = layerChangingHandler;
				ChangeHandler value =
					(ChangeHandler) Delegate.Combine(changeHandler,
					handler);
				// CompareExchange stores the combined delegate only if the field still holds the
				// snapshot; otherwise it returns the newer value to retry with.
				layerChangingHandler = global::System.Threading.Interlocked.CompareExchange<ChangeHandler>(
					ref this.layerChanging, value, changeHandler);
			}
			while (layerChangingHandler != (object) changeHandler);
		}

		/// <summary>
		/// Removes a handler notified before a plot member changes.
		/// </summary>
		public void RemoveLayerChanging(
			ChangeHandler handler)
		{
			// Same lock-free retry as for adding; removing a handler that was never added leaves
			// the list unchanged.
			ChangeHandler layerChangingHandler = this.layerChanging;
			ChangeHandler changeHandler;
			do
			{
				changeHandler = layerChangingHandler;
				ChangeHandler value =
					(ChangeHandler) Delegate.Remove(
					changeHandler, handler);
				layerChangingHandler = global::System.Threading.Interlocked.CompareExchange<ChangeHandler>(
					ref this.layerChanging, value, changeHandler);
			}
			while (layerChangingHandler != (object) changeHandler);
		}

		/// <summary>
		/// Adds a handler notified after a plot member has changed.
		/// </summary>
		public void AddLayerChanged(
			ChangeHandler handler)
		{
			// Same compare-and-swap retry loop as for the changing handlers.
			ChangeHandler layerChangedHandler =
				this.layerChanged;
			ChangeHandler changeHandler;
			do
			{
				changeHandler = layerChangedHandler;
				ChangeHandler value =
					(ChangeHandler) Delegate.Combine(
					changeHandler, handler);
				layerChangedHandler = global::System.Threading.Interlocked.CompareExchange<ChangeHandler>(
					ref this.layerChanged, value, changeHandler);
			}
			while (layerChangedHandler != (object) changeHandler);
		}

		/// <summary>
		/// Removes a handler notified after a plot member has changed.
		/// </summary>
		public void RemoveLayerChanged(
			ChangeHandler handler)
		{
			// Same compare-and-swap retry loop; a missing handler is ignored by Delegate.Remove.
			ChangeHandler layerChangedHandler =
				this.layerChanged;
			ChangeHandler changeHandler;
			do
			{
				changeHandler = layerChangedHandler;
				ChangeHandler value =
					(ChangeHandler) Delegate.Remove(
					changeHandler, handler);
				layerChangedHandler = global::System.Threading.Interlocked.CompareExchange<ChangeHandler>(
					ref this.layerChanged, value, changeHandler);
			}
			while (layerChangedHandler != (object) changeHandler);
		}

		/// <summary>
		/// Gets the type of a plot.
		/// </summary>
		public Units GetKind()
		{
			return plotType;
		}

		/// <summary>
		/// Sets the type of a plot.
		/// </summary>
		public void SetKind(Units value)
		{
			// Equal values raise no notifications, so no empty undo records are made.
			if (plotType != value)
			{
				this.OnLayerChanging(Stage.Kind);
				plotType = value;
				this.OnLayerChanged(Stage.Kind);
			}
		}

		/// <summary>
		/// Gets the title of a plot.
		/// </summary>
		public string GetTitle()
		{
			return plotTitle;
		}

		/// <summary>
		/// Sets the title of a plot.
		/// </summary>
		public void SetTitle(string value)
		{
			// String comparison is by value, so setting an equal title is ignored; null and a
			// string are unequal.
			if (plotTitle != value)
			{
				this.OnLayerChanging(Stage.Title);
				plotTitle = value;
				this.OnLayerChanged(Stage.Title);
			}
		}

		/// <summary>
		/// Gets the plot data step.
		/// </summary>
		public short GetDataStep()
		{
			return plotDataStep;
		}

		/// <summary>
		/// Sets the plot data step.
		/// </summary>
		public void SetDataStep(short value)
		{
			if (plotDataStep != value)
			{
				this.OnLayerChanging(Stage.DataStep);
				plotDataStep = value;
				this.OnLayerChanged(Stage.DataStep);
			}
		}

		/// <summary>
		/// Indicates whether to show marks on the plot.
		/// </summary>
		public bool GetShowMarks()
		{
			return plotMarked;
		}

		/// <summary>
		/// Indicates whether to show marks on the plot.
		/// </summary>
		public void SetShowMarks(bool value)
		{
			if (plotMarked != value)
			{
				this.OnLayerChanging(Stage.ShowMarks);
				plotMarked = value;
				this.OnLayerChanged(Stage.ShowMarks);
			}
		}

		/// <summary>
		/// Indicates whether to show a grid under plot.
		/// </summary>
		public bool GetShowGrid()
		{
			return plotGridShown;
		}

		/// <summary>
		/// Indicates whether to show a grid under plot.
		/// </summary>
		public void SetShowGrid(bool value)
		{
			if (plotGridShown != value)
			{
				this.OnLayerChanging(Stage.ShowGrid);
				plotGridShown = value;
				this.OnLayerChanged(Stage.ShowGrid);
			}
		}

		/// <summary>
		/// Gets the default type of a plot.
		/// </summary>
		protected virtual Units GetDefaultKind()
		{
			return Units.DataPlot;
		}

		/// <summary>
		/// Gets the default title of a plot.
		/// </summary>
		protected virtual string GetDefaultTitle()
		{
			return "Untitled";
		}

		/// <summary>
		/// Gets the default plot data step.
		/// </summary>
		protected virtual short GetDefaultDataStep()
		{
			return 0;
		}

		/// <summary>
		/// Indicates whether to show marks on the plot by default.
		/// </summary>
		protected virtual bool GetDefaultShowMarks()
		{
			return true;
		}

		/// <summary>
		/// Indicates whether to show a grid under plot by default.
		/// </summary>
		protected virtual bool GetDefaultShowGrid()
		{
			return true;
		}

		/// <summary>
		/// Notifies the handlers, the view and the layer before a member changes.
		/// </summary>
		protected virtual void OnLayerChanging(
			Stage member)
		{
			// The changing notification runs while the field still holds the old value, so the
			// tracker can capture it for undo.
			layerChanging?.Invoke(this, member);
			if (cachedView != null)
			{
				AsViewAdapter(cachedView).
					NotifyLayerChanging(member);
			}
			if (cachedLayer != null)
			{
				AsTracker(cachedLayer).
					ApplyMember(member);
			}
		}

		/// <summary>
		/// Notifies the layer, the view and the handlers after a member has changed.
		/// </summary>
		protected virtual void OnLayerChanged(
			Stage member)
		{
			// The tracker reads the field here, so this must run after the assignment to capture
			// the new value.
			if (cachedLayer != null)
			{
				AsTracker(cachedLayer).
					RestoreMember(member);
			}
			if (cachedView != null)
			{
				AsViewAdapter(cachedView).
					NotifyLayerChanged(member);
			}
			// Handlers are told last, after the tracker and view have seen the new value, the
			// reverse of the changing order.
			layerChanged?.Invoke(this, member);
		}

		private static PlotViewAdapter AsViewAdapter(
			ShapeView view)
		{
			// Valid only because CreateView always returns a PlotViewAdapter; a subclass returning
			// another view would fail this cast.
			return (PlotViewAdapter)view;
		}

		private static PlotLayerTracker AsTracker(
			ShapePart layer)
		{
			// Valid only because CreateLayer always returns a PlotLayerTracker.
			return
				(PlotLayerTracker)layer;
		}

		/// <summary>
		/// Creates the view of the plot.
		/// </summary>
		protected override ShapeView CreateView()
		{
			return new PlotViewAdapter(this);
		}

		/// <summary>
		/// Creates the layer that records the plot changes.
		/// </summary>
		protected override ShapePart CreateLayer()
		{
			return new PlotLayerTracker(
				this);
		}

		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public Plot()
		{
			// Fields are set directly rather than through setters, so construction raises no
			// change notifications or undo records.
			template = this.GetDefaultTemplate();
			plotType = this.GetDefaultKind();
			plotTitle = this.GetDefaultTitle();
			plotDataStep = this.GetDefaultDataStep();
			plotMarked = this.GetDefaultShowMarks();
			plotGridShown = this.GetDefaultShowGrid();
		}

		/// <summary>
		/// Copies the values from the source.
		/// </summary>
		public override void Assign(IShape source)
		{
			base.Assign(source);
			// Throws InvalidCastException if the source is not a Plot.
			Plot other = (Plot)source;
			// Fields are copied directly, so assignment bypasses notifications and undo recording.
			template = other.template;
			plotType = other.plotType;
			plotTitle = other.plotTitle;
			plotDataStep = other.plotDataStep;
			plotMarked = other.plotMarked;
			plotGridShown = other.plotGridShown;
		}

		/// <summary>
		/// Reset to defaults.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			// Like Assign, resetting bypasses the setters and records nothing for undo.
			template = this.GetDefaultTemplate();
			plotType = this.GetDefaultKind();
			plotTitle = this.GetDefaultTitle();
			plotDataStep = this.GetDefaultDataStep();
			plotMarked = this.GetDefaultShowMarks();
			plotGridShown = this.GetDefaultShowGrid();
		}

		/// <summary>
		/// Writes the plot to the specified XmlWriter.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			base.WriteXml(writer);
			// Only values differing from the defaults are written; if all match, no plot element
			// is emitted at all.
			bool writeTemplate = template != this.GetDefaultTemplate();
			bool writeKind = !(plotType == this.GetDefaultKind());
			bool writeTitle = plotTitle != this.GetDefaultTitle();
			bool writeDataStep = !(plotDataStep == this.GetDefaultDataStep());
			bool writeMarks = !(plotMarked == this.GetDefaultShowMarks());
			bool writeGrid = !(plotGridShown == this.GetDefaultShowGrid());
			if (writeTemplate || writeKind || writeTitle || writeDataStep || writeMarks || writeGrid)
			{
				writer.WriteStartElement("plot");
				if (writeTemplate)
				{
					WriteTemplate(writer);
				}
				if (writeKind)
				{
					writer.WriteElementString("type",
						PlotTypeConverter.GetPlotTypeId(plotType));
				}
				if (writeTitle)
				{
					// A null title differs from the default, so it is written as an empty no-title
					// element to tell it apart from an absent title.
					if (plotTitle != null)
					{
						writer.WriteElementString("title", plotTitle);
					}
					else
					{
						writer.WriteStartElement("no-title");
						writer.WriteEndElement();
					}
				}
				if (writeDataStep)
				{
					writer.WriteElementString("data-step",
						XmlConvert.ToString(plotDataStep));
				}
				if (writeMarks)
				{
					writer.WriteElementString("show-marks",
						XmlConvert.ToString(plotMarked));
				}
				if (writeGrid)
				{
					writer.WriteElementString("show-grid",
						XmlConvert.ToString(plotGridShown));
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Reads the plot from the given XmlReader.
		/// </summary>
		public override bool ReadXml(XmlReader reader)
		{
			// Returning true here claims the element even if it is empty, leaving every member at
			// its current value.
			if (reader.IsStartElement("plot"))
			{
				if (!reader.IsEmptyElement)
				{
					bool hasTemplate = false;
					bool hasKind = false;
					bool hasTitle = false;
					bool hasDataStep = false;
					bool hasMarks = false;
					bool hasGrid = false;
					// Reads until the reader leaves the plot element; only direct children at
					// depth + 1 are examined.
					int depth = reader.Depth;
					while (reader.Read() && reader.Depth > depth)
					{
						if (reader.Depth == depth + 1)
						{
							// Each member takes only its first occurrence; later duplicates are
							// skipped.
							if (!hasTemplate && reader.IsStartElement("template"))
							{
								template =
									ReadTemplate(reader);
								hasTemplate = true;
							}
							// Either template or no-template sets the template, whichever comes
							// first.
							if (!hasTemplate && reader.IsStartElement("no-template"))
							{
								template = null;
								hasTemplate = true;
							}
							if (!hasKind && reader.IsStartElement("type"))
							{
								plotType =
									PlotTypeConverter.ParsePlotType(reader.ReadString());
								hasKind = true;
							}
							if (!hasTitle && reader.IsStartElement("title"))
							{
								plotTitle = reader.ReadString();
								hasTitle = true;
							}
							// no-title restores a null title, matching what WriteXml emits for
							// null.
							if (!hasTitle && reader.IsStartElement("no-title"))
							{
								plotTitle = null;
								hasTitle = true;
							}
							if (!hasDataStep && reader.IsStartElement("data-step"))
							{
								// Throws if the text is not a valid 16-bit integer, for example
								// above 32767.
								plotDataStep =
									XmlConvert.ToInt16(reader.ReadString());
								hasDataStep = true;
							}
							if (!hasMarks && reader.IsStartElement("show-marks"))
							{
								plotMarked =
									XmlConvert.ToBoolean(reader.ReadString());
								hasMarks = true;
							}
							// marked is read as an alternative name for show-marks; whichever
							// appears first wins.
							if (!hasMarks && reader.IsStartElement("marked"))
							{
								plotMarked =
									XmlConvert.ToBoolean(reader.ReadString());
								hasMarks = true;
							}
							if (!hasGrid && reader.IsStartElement("show-grid"))
							{
								plotGridShown =
									XmlConvert.ToBoolean(reader.ReadString());
								hasGrid = true;
							}
						}
					}
				}
				return true;
			}
			// Any other element is passed to the base class to read.
			return base.ReadXml(reader);
		}

		private partial class PlotItemCollection: ItemCollectionBase, IEnumerable
		{
			/// <summary>
			/// Returns an enumerator for the collection.
			/// </summary>
			public IEnumerator GetEnumerator()
			{
				return this.Items.GetEnumerator();
			}
		}
	}

	/// <summary>
	/// Describes the plot element and creates its instances.
	/// </summary>
	public class PlotDescriptor: FactoryBase
	{
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		protected PlotDescriptor()
		{
		}

		/// <summary>
		/// Creates a plot model.
		/// </summary>
		public override IShape CreateElement()
		{
			// Each call returns a new plot holding the default values.
			return new Plot();
		}

		/// <summary>
		/// Gets the plot name.
		/// </summary>
		public override string GetDescription()
		{
			return "Plot";
		}

		/// <summary>
		/// Returns the only plot descriptor.
		/// </summary>
		public static readonly PlotDescriptor Instance = new PlotDescriptor();
	}
}
