/*
 * Named link whose layers are looked up by position: index 0 is the curve layer and index 1 is the
 * descriptive layer. Each GetPropertySheet call builds a new NodePropertySheet. That sheet shows
 * the descriptive layer's text as an editable Description. While bound, it turns the layer's
 * changing and changed notifications into the sheet's own changing and changed events.
 */
using System;

using Modeling;
using Switching;
using App.Elements;
using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;

namespace Nodes {
    public class SfmLinkNode : NamedLinkBase, IPropertySheetProvider {

		public override IChangeTarget GetCurveLayer () {
			// The cast throws at run time if the layer at index 0 isn't an IChangeTarget.
			return (IChangeTarget)((NodeData)this).GetLayers () [0];
		}

		public override DescriptiveLayerBase GetDescriptiveLayer () {
			// Index 1 must hold a DescriptiveLayerBase, or the cast throws.
			return (DescriptiveLayerBase)((NodeData)this).GetLayers () [1];
		}

		public IPropertySheet GetPropertySheet () {
			// Returns a new sheet on each call, so callers don't share one.
			return new NodePropertySheet (this);
		}

		[System.Reflection.Obfuscation (Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : LinkPropertySheet {
			private LinkBase2 node;

			public NodePropertySheet (LinkBase2 node) {
				this.node = node;
			}

			protected override IChangeTarget CurveLayer {
				get {
					return this.node.GetCurveLayer ();
				}
			}

			protected DescriptiveLayerBase DescriptiveLayer {
				get {
					return this.node.GetDescriptiveLayer ();
				}
			}

			[PropertyName ("Description")]
			[System.ComponentModel.Category ("SFM Link")]
			[System.ComponentModel.Description ("The link description")]
			[System.ComponentModel.TypeConverter (typeof (TextPropertyConverter))]
			public string Description {
				get {
					// Get and set go straight to the node's descriptive layer; the sheet caches
					// nothing.
					return this.DescriptiveLayer.GetText ();
				}
				set {
					this.DescriptiveLayer.SetText (value);
				}
			}

			protected override void Bind () {
				base.Bind ();
				// Subscribes after the base binding. Unbind removes handlers made from these same
				// two methods.
				this.node.GetDescriptiveLayer ().AddChanging (new DescriptiveLayerHandler (DescriptiveLayerChanging));
				this.node.GetDescriptiveLayer ().AddChanged (new DescriptiveLayerHandler (DescriptiveLayerChanged));
			}

			protected override void Unbind () {
				base.Unbind ();
				this.node.GetDescriptiveLayer ().RemoveChanging (new DescriptiveLayerHandler (DescriptiveLayerChanging));
				this.node.GetDescriptiveLayer ().RemoveChanged (new DescriptiveLayerHandler (DescriptiveLayerChanged));
			}

			/// <summary>
			/// The layer and member arguments are ignored; any descriptive change raises the sheet
			/// event with empty args.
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
