namespace App.Diagrams.Nodes {
	using global::Adapters;
	using global::App.Diagrams.Elements;
	using global::Collections;
	using global::Modifications;
	using global::RenreNex.Sheets;

	/// <summary>
	/// Представляет имя SFM.
	/// </summary>
	public partial class NameNode : ElementNode, IPropertySheetProvider {

		/// <summary>
		/// Возвращает слой фигуры.
		/// </summary>
		public override ShapeLayer GetShapeLayer() {
			// Index 0 is the shape layer and index 1 the label layer; the casts depend on that
			// order.
			return (ShapeLayer)((global::App.Selection.ILayeredNode)this).CF()[0];
		}

		/// <summary>
		/// Возвращает слой метки.
		/// </summary>
		public override LabelLayer GetLabelLayer() {
			return (LabelLayer)((global::App.Selection.ILayeredNode)this).CF()[1];
		}

		/// <summary>
		/// Возвращает свойства имени.
		/// </summary>
		public IPropertySheet GetPropertySheet() {
			// Each call yields a separate sheet with its own bindings.
			return new NodePropertySheet(this);
		}

		/// <summary>
		/// Предоставляет свойства имени.
		/// </summary>
		[global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : global::RenreNex.Diagrams.SFM.Sheets.NamePropertySheet {
			private readonly ElementNode node;

			/// <summary>
			/// Конструирует промежуточное свойство.
			/// </summary>
			public NodePropertySheet(ElementNode node) {
				this.node = node;
			}

			/// <summary>
			/// Возвращает слой фигуры.
			/// </summary>
			protected override ShapeLayer ShapeLayer {
				get {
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
			/// Связывает свойства.
			/// </summary>
			protected override void Bind() {
				// Requires the node to be a ValueSource; the cast throws otherwise.
				base.Bind();
                node.AddChanging(new RectangleChangedHandler(this.NameRectangleChanging));
                node.AddChanged(new RectangleChangedHandler(this.NameRectangleChanged));
			}

			/// <summary>
			/// Отсоединяет свойства.
			/// </summary>
			protected override void Unbind() {
				// Removes delegates equal to those added in Bind, which must stay in step with it.
				base.Unbind();
                node.RemoveChanging(new RectangleChangedHandler(this.NameRectangleChanging));
                node.RemoveChanged(new RectangleChangedHandler(this.NameRectangleChanged));
			}

			private void NameRectangleChanging(ValueSource node, BorderFlags member) {
				// Any rectangle change, whatever the member, is reported as a whole-sheet change.
				OnPropertySheetChanging(global::System.EventArgs.Empty);
			}

			private void NameRectangleChanged(ValueSource node, BorderFlags member) {
				OnPropertySheetChanged(global::System.EventArgs.Empty);
			}
		}

	}

}
