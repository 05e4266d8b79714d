/*
 * A polarity link node keeps its shape, label and descriptive layers at fixed positions in its
 * layer list and gives out a property sheet for editing them. The nested sheet reaches each layer
 * through the node on every access. Description reads and writes the descriptive layer's text.
 * Bind forwards the node's shape events and the descriptive layer's events as the sheet's own
 * changing and changed events, and Unbind detaches those same handlers.
 */
using System;

using Modeling;
using Shaping;
using Switching;
using App.Boundaries;
using App.Containers;
using StockFlow.Labels;
using ShapeParameters;
using ShapeBase = StockFlow.Labels.ShapeBase;
using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;

namespace App.Elements {
	public class PolarityLink : PolarityNodeBase, IPropertySheetProvider {
		public PolarityLink (string name) : base (name) {}

		/// <summary>
		/// Layer indexes 0, 1 and 2 are shape, label and descriptive, in the order of the item
		/// types in SfmPolarityDescriptor.
		/// </summary>
		public override ShapeLayerBase GetShapeLayer () {
			// The node is cast to NodeData to reach its layer list. If the element at an index is
			// not of the expected type, the explicit cast throws InvalidCastException.
			return (ShapeLayerBase)((NodeData)this).GetLayers () [0];
		}

		public override IChannelSource GetLabelLayer () {
			return (IChannelSource)((NodeData)this).GetLayers () [1];
		}

		public override DescriptiveLayerBase GetDescriptiveLayer () {
			return (DescriptiveLayerBase)((NodeData)this).GetLayers () [2];
		}

		/// <summary>
		/// Each call builds a new sheet for this node. Two sheets are independent objects, and each
		/// binds its own handlers.
		/// </summary>
		public IPropertySheet GetPropertySheet () {
			return new NodePropertySheet (this);
		}

		[System.Reflection.Obfuscation (Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : PolarityPropertySheet {
			/// <summary>
			/// Only the node is stored here; the layer properties below ask it for each layer every
			/// time.
			/// </summary>
			private PolarityNodeBase node;

			public NodePropertySheet (PolarityNodeBase node) {
				this.node = node;
			}

			protected override ShapeLayerBase ShapeLayer {
				get {
					return this.node.GetShapeLayer ();
				}
			}

			protected override IChannelSource LabelLayer {
				get {
					return this.node.GetLabelLayer ();
				}
			}

			/// <summary>
			/// Unlike the shape and label properties, this one overrides nothing. Only Description
			/// uses it.
			/// </summary>
			protected DescriptiveLayerBase DescriptiveLayer {
				get {
					return this.node.GetDescriptiveLayer ();
				}
			}

			[PropertyName ("Description")]
			[System.ComponentModel.Category ("SFM Link Polarity")]
			[System.ComponentModel.Description ("The link polarity description")]
			[System.ComponentModel.TypeConverter (typeof (TextPropertyConverter))]
			public string Description {
				get {
					return this.DescriptiveLayer.GetText ();
				}
				set {
					this.DescriptiveLayer.SetText (value);
				}
			}

			/// <summary>
			/// Both shape edits and description edits raise the sheet's change events, so the grid
			/// refreshes from either source.
			/// </summary>
			protected override void Bind () {
				// The base binding runs first, and the handlers below are added on top of it.
				base.Bind ();
				((ShapeBase)(object)this.node).AddChanging (new ShapeEventHandler (PolarityRectangleChanging));
				((ShapeBase)(object)this.node).AddChanged (new ShapeEventHandler (PolarityRectangleChanged));
				this.node.GetDescriptiveLayer ().AddChanging (new DescriptiveLayerHandler (DescriptiveLayerChanging));
				this.node.GetDescriptiveLayer ().AddChanged (new DescriptiveLayerHandler (DescriptiveLayerChanged));
			}

			/// <summary>
			/// Every subscription made in Bind is removed here; delegate equality lets the new
			/// delegates match the earlier ones.
			/// </summary>
			protected override void Unbind () {
				base.Unbind ();
				((ShapeBase)(object)this.node).RemoveChanging (new ShapeEventHandler (PolarityRectangleChanging));
				((ShapeBase)(object)this.node).RemoveChanged (new ShapeEventHandler (PolarityRectangleChanged));
				this.node.GetDescriptiveLayer ().RemoveChanging (new DescriptiveLayerHandler (DescriptiveLayerChanging));
				this.node.GetDescriptiveLayer ().RemoveChanged (new DescriptiveLayerHandler (DescriptiveLayerChanged));
			}

			/// <summary>
			/// The sender and member are dropped and EventArgs.Empty is raised, so listeners learn
			/// only that something changed and must refresh the whole sheet.
			/// </summary>
			void PolarityRectangleChanging (ShapeBase node, ShapeProperty member) {
				this.OnPropertySheetChanging (EventArgs.Empty);
			}

			void PolarityRectangleChanged (ShapeBase node, ShapeProperty member) {
				this.OnPropertySheetChanged (EventArgs.Empty);
			}

			/// <summary>
			/// Descriptive layer edits reach listeners the same way, with no detail of which member
			/// changed.
			/// </summary>
			void DescriptiveLayerChanging (DescriptiveLayerBase layer, DescriptiveMember member) {
				this.OnPropertySheetChanging (EventArgs.Empty);
			}

			void DescriptiveLayerChanged (DescriptiveLayerBase layer, DescriptiveMember member) {
				this.OnPropertySheetChanged (EventArgs.Empty);
			}
		}
	}
}
