/*
 * Gives an SFM link polarity node typed access to its shape, label and descriptive layers, taken
 * by position 0, 1 and 2 from what CF() returns, and builds a property sheet over them. The sheet
 * keeps only the node and fetches each layer through it on every access. Description is read with
 * i() and written with B(value) on the descriptive layer. Bind hooks the node's rectangle changes
 * and the descriptive layer's changes so that each raises the sheet's own changing or changed
 * notification, and Unbind detaches the same four handlers.
 */
namespace App.Diagrams.Links {
	using global::Adapters;
	using ValueSource = global::Adapters.ValueSource;
	using global::App.Diagrams.Bases;
	using global::App.Selection;
	using global::Collections;
	using global::Modifications;
	using global::RenreNex.Sheets;

	/// <summary>
	/// Представляет полярность соединения SFM.
	/// </summary>
	public partial class PolarityNode : ConstrainedNode, IPropertySheetProvider {

		/// <summary>
		/// Возвращает слой фигуры.
		/// </summary>
		public override ShapeLayer GetShapeLayer() {
			// The layer order is fixed by index: if element 0 is not a ShapeLayer this cast throws
			// InvalidCastException, and the label and descriptive getters depend on elements 1 and
			// 2 in the same way.
			return (ShapeLayer)((global::App.Selection.ILayeredNode)this).CF()[0];
		}

		/// <summary>
		/// Возвращает слой метки.
		/// </summary>
		public override LabelLayer GetLabelLayer() {
			return (LabelLayer)((global::App.Selection.ILayeredNode)this).CF()[1];
		}

		/// <summary>
		/// Возвращает описательный слой.
		/// </summary>
		public override DescriptionLayer GetPolarityLayer() {
			return (DescriptionLayer)((global::App.Selection.ILayeredNode)this).CF()[2];
		}

		/// <summary>
		/// Возвращает свойства полярности.
		/// </summary>
		public IPropertySheet GetPropertySheet() {
			// Each call returns a new sheet wrapping this node; nothing is cached.
			return new NodePropertySheet(this);
		}

		/// <summary>
		/// Предоставляет свойства полярности.
		/// </summary>
		[global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : global::RenreNex.Diagrams.SFM.Sheets.PolarityPropertySheet {
			private readonly ConstrainedNode node;

			/// <summary>
			/// Конструирует промежуточное свойство.
			/// </summary>
			public NodePropertySheet(ConstrainedNode node) {
				this.node = node;
			}

			/// <summary>
			/// Возвращает слой фигуры.
			/// </summary>
			protected override ShapeLayer ShapeLayer {
				get {
					// Layers are looked up through the node on every read rather than stored, so
					// the sheet sees whatever CF() holds at that moment.
					return this.node.GetShapeLayer();
				}
			}

			/// <summary>
			/// Возвращает слой метки.
			/// </summary>
			protected override LabelLayer LabelLayer {
				get {
					return this.node.GetLabelLayer();
				}
			}

			/// <summary>
			/// Возвращает описательный слой.
			/// </summary>
			protected DescriptionLayer DescriptiveLayer {
				get {
					return this.node.GetPolarityLayer();
				}
			}

			/// <summary>
			/// Возвращает или задает описание.
			/// </summary>
			[global::RenreNex.Sheets.PropertyName("Description")]
			[global::System.ComponentModel.Category("SFM Link Polarity")]
			[global::System.ComponentModel.Description("The link polarity description")]
			[global::System.ComponentModel.TypeConverter(typeof(global::RenreNex.Sheets.TextPropertyConverter))]
			public string Description {
				get {
					return this.DescriptiveLayer.i();
				}
				set {
					this.DescriptiveLayer.B(value);
				}
			}

			/// <summary>
			/// Связывает свойства.
			/// </summary>
			protected override void Bind() {
				base.Bind();
                // Each handler added here has a matching removal in Unbind, so a change to either
                // list has to be made in both.
                node.AddChanging(new RectangleChangedHandler(this.PolarityRectangleChanging));
				this.node.AddChanged(new RectangleChangedHandler(this.PolarityRectangleChanged));
				this.node.GetPolarityLayer().A(new NodeHandler(this.DescriptiveLayerChanging));
				this.node.GetPolarityLayer().B(new NodeHandler(this.DescriptiveLayerChanged));
			}

			/// <summary>
			/// Отсоединяет свойства.
			/// </summary>
			protected override void Unbind() {
				base.Unbind();
                // Each removal wraps the same method of the same sheet in a new delegate, which
                // compares equal to the one built in Bind.
                node.RemoveChanging(new RectangleChangedHandler(this.PolarityRectangleChanging));
				this.node.RemoveChanged(new RectangleChangedHandler(this.PolarityRectangleChanged));
				this.node.GetPolarityLayer().a(new NodeHandler(this.DescriptiveLayerChanging));
				this.node.GetPolarityLayer().b(new NodeHandler(this.DescriptiveLayerChanged));
			}

			/// <summary>
			/// These four handlers ignore their arguments: any rectangle or descriptive-layer
			/// change, whatever member it names, becomes one sheet-level notification carrying
			/// EventArgs.Empty.
			/// </summary>
			private void PolarityRectangleChanging(ValueSource node, BorderFlags member) {
				OnPropertySheetChanging(global::System.EventArgs.Empty);
			}

			private void PolarityRectangleChanged(ValueSource node, BorderFlags member) {
				OnPropertySheetChanged(global::System.EventArgs.Empty);
			}

			private void DescriptiveLayerChanging(DescriptionLayer layer, FlowKind member) {
				OnPropertySheetChanging(global::System.EventArgs.Empty);
			}

			private void DescriptiveLayerChanged(DescriptionLayer layer, FlowKind member) {
				OnPropertySheetChanged(global::System.EventArgs.Empty);
			}
		}

	}

}
