namespace App.Diagrams.Nodes {
	using global::App.Diagrams.Elements;
	using global::App.Selection;
	using global::Modifications;
	using global::RenreNex.Sheets;

	/// <summary>
	/// Представляет соединение SFM.
	/// </summary>
	public partial class LinkNode : LinkNodeBase, IPropertySheetProvider {

		/// <summary>
		/// Возвращает слой кривой линии.
		/// </summary>
		public override CurveStyle bG() {
			// Index 0 of the layer list is the curve layer and index 1 the description layer; the
			// casts throw if the order changes.
			return (CurveStyle)((global::App.Selection.ILayeredNode)this).CF()[0];
		}

		/// <summary>
		/// Возвращает описательный слой.
		/// </summary>
		public override DescriptionLayer bz() {
			return (DescriptionLayer)((global::App.Selection.ILayeredNode)this).CF()[1];
		}

		/// <summary>
		/// Возвращает свойства соединения.
		/// </summary>
		public IPropertySheet GetPropertySheet() {
			// A new sheet is created per call; each one binds its own handlers.
			return new NodePropertySheet(this);
		}

		/// <summary>
		/// Предоставляет свойства соединения.
		/// </summary>
		[global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : global::RenreNex.Diagrams.SFM.Sheets.LinkPropertySheet {
			private readonly WrappedNode node;

			/// <summary>
			/// Конструирует промежуточное свойство.
			/// </summary>
			public NodePropertySheet(WrappedNode node) {
				// The sheet keeps the node it was built with and always reads layers through it,
				// so it reflects later layer replacements.
				this.node = node;
			}

			/// <summary>
			/// Возвращает кривую линию.
			/// </summary>
			protected override CurveStyle CurveLayer {
				get {
					return this.node.bG();
				}
			}

			/// <summary>
			/// Возвращает описательный слой.
			/// </summary>
			protected DescriptionLayer DescriptiveLayer {
				get {
					return this.node.bz();
				}
			}

			/// <summary>
			/// Возвращает или задает описание.
			/// </summary>
			[global::RenreNex.Sheets.PropertyName("Description")]
			[global::System.ComponentModel.Category("SFM Link")]
			[global::System.ComponentModel.Description("The link description")]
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
				// Binds both before- and after-change notifications so the sheet can announce
				// edits around each description change.
				this.node.bz().A(new NodeHandler(this.DescriptiveLayerChanging));
				this.node.bz().B(new NodeHandler(this.DescriptiveLayerChanged));
			}

			/// <summary>
			/// Отсоединяет свойства.
			/// </summary>
			protected override void Unbind() {
				base.Unbind();
				// Fresh delegates over the same methods compare equal, so these remove the ones
				// added in Bind.
				this.node.bz().a(new NodeHandler(this.DescriptiveLayerChanging));
				this.node.bz().b(new NodeHandler(this.DescriptiveLayerChanged));
			}

			private void DescriptiveLayerChanging(DescriptionLayer layer, FlowKind member) {
				// The layer and member are ignored: any description change is reported as a
				// whole-sheet change.
				OnPropertySheetChanging(global::System.EventArgs.Empty);
			}

			private void DescriptiveLayerChanged(DescriptionLayer layer, FlowKind member) {
				OnPropertySheetChanged(global::System.EventArgs.Empty);
			}
		}

	}

}
