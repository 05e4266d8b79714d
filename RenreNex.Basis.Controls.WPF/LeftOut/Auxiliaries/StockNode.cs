/*
 * Defines a stock node whose shape, image, description and stock layers sit at fixed positions,
 * plus a property sheet for editing it. Stock type and image are kept in step both ways through
 * StockCatalog: a stock type change sets the image's title and picture, and an image change sets
 * the stock type, each bracketed by BeginUpdate and EndUpdate. The sheet exposes stock type, name
 * and description and relays change events from the stock, name label and node as
 * PropertySheetChanging or PropertySheetChanged.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Abstractions;
using App.Layout;
using SfmElements;
using Captions;
using Flows;
using Model;
using SfmNodes;
using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;

namespace Auxiliaries
{
	/// <summary>
	/// Represents the stock node.
	/// </summary>
	public class StockNode : StockNodeBase, IPropertySheetProvider
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public StockNode(string nickname) : base(nickname)
		{
		}

		/// <summary>
		/// The shape layer.
		/// </summary>
		public override ShapeElement GetShapeLayer()
		{
			// Layers are read by position: 0 shape, 1 image, 2 description, 3 stock; each cast
			// fails if the layer there has another type.
			return (ShapeElement)GetLayers()[0];
		}

		/// <summary>
		/// The image layer.
		/// </summary>
		public override ImageItem GetImageLayer()
		{
			return (ImageItem)GetLayers()[1];
		}

		/// <summary>
		/// The description layer.
		/// </summary>
		private DescribedItem DescriptionLayer
		{
			get { return (DescribedItem)GetLayers()[2]; }
		}

		/// <summary>
		/// The stock layer.
		/// </summary>
		public override Stock GetStock()
		{
			return (Stock)GetLayers()[3];
		}

		/// <summary>
		/// Gets the property sheet for given model element.
		/// </summary>
		public IPropertySheet GetPropertySheet()
		{
			// A new sheet is created on every call.
			return new NodePropertySheet(this);
		}

		protected override void OnStockChanged(Weighting kind)
		{
			base.OnStockChanged(kind);
			// On the zero Weighting value, and only while the image layer is valid, the title and
			// picture are looked up in StockCatalog by the new stock type; BeginUpdate and
			// EndUpdate bracket both setters.
			if (kind == 0 && GetImageLayer().IsValid())
			{
				BeginUpdate("Synchronizing the stock image...", true);
				StockCatalog catalog = StockCatalog.Instance;
				GetImageLayer().SetTitle(catalog.FindStockLabel(GetStock().StockType));
				GetImageLayer().SetImage(catalog.FindStockItem(GetStock().StockType));
				EndUpdate();
			}
		}

		protected override void OnImageLayerChanged(Corner kind)
		{
			base.OnImageLayerChanged(kind);
			// The reverse direction: on the zero Corner value with a valid image, the stock type
			// is set to the kind StockCatalog finds for the current image.
			if (kind == 0 && GetImageLayer().IsValid())
			{
				BeginUpdate("Synchronizing the stock type...", true);
				StockCatalog catalog = StockCatalog.Instance;
				GetStock().SetStockType(catalog.FindStockKind(GetImageLayer().GetImage()));
				EndUpdate();
			}
		}

		/// <summary>
		/// Represents the local property sheet for the node.
		/// </summary>
		[Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : StockPropertySheet
		{
			/// <summary>
			/// Both nodes are captured once at construction; StockName always edits the label of
			/// the name node returned then.
			/// </summary>
			private StockNodeBase stockNode;
			private NamedNodeBase namedNode;

			/// <summary>
			/// Creates a new property sheet.
			/// </summary>
			/// <param name="stockNode">the associated node</param>
			public NodePropertySheet(StockNodeBase stockNode)
			{
				this.stockNode = stockNode;
				namedNode = stockNode.GetNameNode();
			}

			/// <summary>
			/// The associated shape layer.
			/// </summary>
			protected override ShapeElement ShapeLayer
			{
				get { return stockNode.GetShapeLayer(); }
			}

			/// <summary>
			/// The associated image layer.
			/// </summary>
			protected override ImageItem ImageLayer
			{
				get { return stockNode.GetImageLayer(); }
			}

			/// <summary>
			/// Gets or sets the stock type.
			/// </summary>
			[PropertyName("Stock Type")]
			[Category("SFM Stock")]
			[Description("The stock type")]
			public Scale StockType
			{
				get
				{
					return stockNode.GetStock().StockType;
				}
				set
				{
					stockNode.GetStock().SetStockType(value);
				}
			}

			/// <summary>
			/// Gets or sets the stock name.
			/// </summary>
			[PropertyName("Stock Name")]
			[Category("SFM Stock")]
			[Description("The stock name")]
			[TypeConverter(typeof(TextPropertyConverter))]
			public string StockName
			{
				get
				{
					// The name lives on the label layer of the associated name node, not on the
					// stock node itself.
					return namedNode.GetLabelLayer().GetText();
				}
				set
				{
					namedNode.GetLabelLayer().SetText(value);
				}
			}

			/// <summary>
			/// Gets or sets the stock description.
			/// </summary>
			[Category("SFM Stock")]
			[PropertyName("Description")]
			[Description("The stock description")]
			[TypeConverter(typeof(TextPropertyConverter))]
			public string Description
			{
				get
				{
					// The description goes through the node's own accessors rather than the
					// description layer.
					return stockNode.GetDescription();
				}
				set
				{
					stockNode.SetDescription(value);
				}
			}

			/// <summary>
			/// Subscribes four before/after pairs, from the stock layer, the name label, the node's
			/// rectangle events and its description events, each relayed as PropertySheetChanging
			/// or PropertySheetChanged.
			/// </summary>
			protected override void Bind()
			{
				base.Bind();
				Stock stock = stockNode.GetStock();
				LabelElement label = namedNode.GetLabelLayer();
				stock.AddFlowListener(new MoveHandler(StockLayerChanging));
				stock.AddStockListener(new MoveHandler(StockLayerChanged));
				label.AddRenderedHandler(new FocusHandler(NameLabelLayerChanging));
				label.AddMeasuredHandler(new FocusHandler(NameLabelLayerChanged));
				stockNode.AddValueChanged(new RectangleEventHandler(StockRectangleChanging));
				stockNode.AddStateChanged(new RectangleEventHandler(StockRectangleChanged));
				stockNode.AddChanging(new EventHandler(StockDescriptionChanging));
				stockNode.AddChanged(new EventHandler(StockDescriptionChanged));
			}

			/// <summary>
			/// Removes the same eight handlers Bind added, built from the same methods, after
			/// base.Unbind runs.
			/// </summary>
			protected override void Unbind()
			{
				base.Unbind();
				Stock stock = stockNode.GetStock();
				LabelElement label = namedNode.GetLabelLayer();
				stock.RemoveFlowListener(new MoveHandler(StockLayerChanging));
				stock.RemoveStockListener(new MoveHandler(StockLayerChanged));
				label.RemoveRenderedHandler(new FocusHandler(NameLabelLayerChanging));
				label.RemoveMeasuredHandler(new FocusHandler(NameLabelLayerChanged));
				stockNode.RemoveValueChanged(new RectangleEventHandler(StockRectangleChanging));
				stockNode.RemoveStateChanged(new RectangleEventHandler(StockRectangleChanged));
				stockNode.RemoveChanging(new EventHandler(StockDescriptionChanging));
				stockNode.RemoveChanged(new EventHandler(StockDescriptionChanged));
			}

			/// <summary>
			/// Only the zero Sizing value is relayed; other label changes leave the sheet alone.
			/// </summary>
			private void NameLabelLayerChanging(LabelElement layer, Sizing member)
			{
				if (member == 0)
				{
					OnPropertySheetChanging(EventArgs.Empty);
				}
			}

			private void NameLabelLayerChanged(LabelElement layer, Sizing member)
			{
				if (member == 0)
				{
					OnPropertySheetChanged(EventArgs.Empty);
				}
			}

			/// <summary>
			/// Stock, rectangle and description events are relayed for every member, unlike the
			/// label handlers.
			/// </summary>
			private void StockLayerChanging(Stock layer, Weighting member)
			{
				OnPropertySheetChanging(EventArgs.Empty);
			}

			private void StockLayerChanged(Stock layer, Weighting member)
			{
				OnPropertySheetChanged(EventArgs.Empty);
			}

			private void StockRectangleChanging(RectangleBase node, Options member)
			{
				OnPropertySheetChanging(EventArgs.Empty);
			}

			private void StockRectangleChanged(RectangleBase node, Options member)
			{
				OnPropertySheetChanged(EventArgs.Empty);
			}

			private void StockDescriptionChanging(object sender, EventArgs e)
			{
				OnPropertySheetChanging(EventArgs.Empty);
			}

			private void StockDescriptionChanged(object sender, EventArgs e)
			{
				OnPropertySheetChanged(EventArgs.Empty);
			}
		}
	}
}
