namespace App.Diagrams.Bases {
	using global::App.Diagrams.Links;
	using global::ShapeRendering.NodeViews;

	/// <summary>
	/// Представляет абстрактный узел диаграммы с ограничениями.
	/// </summary>
	public abstract class ConstrainedNode : NodeBase {

		/// <summary>
		/// Инициализирует новый объект.
		/// </summary>
		public ConstrainedNode(string key)
			: base(key) {
		}

		/// <summary>
		/// Создает представление узла.
		/// </summary>
		protected override ViewHandle CreateHandle() {
			return new ConstrainedView(this);
		}

		/// <summary>
		/// Возвращает false.
		/// </summary>
		protected override bool HasFixedSize() {
			// Tells the base this node may be resized.
			return false;
		}

		/// <summary>
		/// Представление узла.
		/// </summary>
		protected class ConstrainedView : ViewBase {
			private readonly ConstrainedNode owner;

			/// <summary>
			/// Конструирует объект.
			/// </summary>
			public ConstrainedView(ConstrainedNode forme)
				: base(forme) {
				this.owner = forme;
			}

			/// <summary>
			/// Возвращает приоритет привязки создателя объекта.
			/// </summary>
			public override int GetPriority() {
				// Priority 19 ranks just below the element view at 20.
				return 19;
			}
		}
	}
}
