namespace App.Diagrams.Elements {
	using System;

	using global::App.Diagrams.Links;

	/// <summary>
	/// Представляет абстрактный узел-обертку.
	/// </summary>
	public abstract class WrappedNode : WrappedBase {
		/// <summary>
		/// Конструирует объект модели.
		/// </summary>
		public WrappedNode(string key)
			: base(key) {
		}

		/// <summary>
		/// Создает представление узла.
		/// </summary>
		protected override ViewHandle CreateHandle() {
			return new WrappedNodeView(this);
		}

		/// <summary>
		/// Возвращает false.
		/// </summary>
		protected override bool ShouldAnimate() {
			// This node is never animated.
			return false;
		}

		/// <summary>
		/// Прослеживает активацию узла.
		/// </summary>
		public override void OnActivated(EventArgs e) {
			// bZ runs before the base handler so the base sees the node in its updated state.
			bZ();
			base.OnActivated(e);
		}

		/// <summary>
		/// Представление узла.
		/// </summary>
		protected class WrappedNodeView : global::App.Diagrams.Bases.NodeViews.NodeViewBase {
			private static readonly int priority;

			private readonly WrappedNode owner;

			/// <summary>
			/// Конструирует объект.
			/// </summary>
			public WrappedNodeView(WrappedNode forme)
				: base(forme) {
				this.owner = forme;
			}

			/// <summary>
			/// Возвращает приоритет привязки создателя объекта.
			/// </summary>
			public override int GetPriority() {
				return priority;
			}

			static WrappedNodeView() {
				// Priority 5 ranks just above the shape view at 4.
				priority = 5;
			}
		}
	}
}
