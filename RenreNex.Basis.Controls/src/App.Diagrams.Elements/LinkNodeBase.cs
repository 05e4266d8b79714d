namespace App.Diagrams.Elements {
	using global::App.Diagrams.Descriptors;
	using global::App.Diagrams.Links;
	using global::Collections;
	using global::Diagrams.Parameters;
	using global::Domain;
	using global::ShapeRendering;
	using global::ShapeRendering.NodeViews;
	using Stock = global::Flows.Stock;

	/// <summary>
	/// Представляет абстрактную связь с оберткой.
	/// </summary>
	public abstract class LinkNodeBase : WrappedNode {

		/// <summary>
		/// Инициализирует новый объект.
		/// </summary>
		public LinkNodeBase(string key)
			: base(key) {
		}
	}

	/// <summary>
	/// Представляет абстрактный элемент диаграммы.
	/// </summary>
	public abstract class ElementNode : ModelNodeBase, IPlotSource, IBindingHost {

		/// <summary>
		/// Инициализирует новый объект.
		/// </summary>
		public ElementNode(string key)
			: base(key) {
		}

		/// <summary>
		/// Создает представление элемента.
		/// </summary>
		protected override ViewHandle CreateHandle() {
			// Each node kind returns its own view; the priority from GetPriority decides which
			// creator is preferred.
			return new ElementView(this);
		}

		/// <summary>
		/// Возвращает данные модели.
		/// </summary>
		public PanelItem GetData() {
			// Checked in this order: E, then Stock, then Reservoir; a model matching several types
			// takes the first branch.
			var model = this.bX();
			if (model is global::Domain.VariableEquation) {
				return this.CreateItem(model as global::Domain.VariableEquation);
			}
			if (model is Stock) {
				return this.CreateItem(model as Stock);
			}
			if (model is Reservoir) {
				return this.CreateItem(model as Reservoir);
			}
			// Any other model, including null, falls back to the default factory rather than
			// failing.
			return new DefaultModelFactory(this);
		}

		private PanelItem CreateItem(global::Domain.VariableEquation model) {
			return new global::RenreNex.UI.Models.VariableModelNode(model, new ModelSource(model));
		}

		private PanelItem CreateItem(Stock model) {
			return new global::RenreNex.UI.Models.VariableModelNode(model, new ConstantModelFactory(model));
		}

		private PanelItem CreateItem(Reservoir model) {
			return new global::RenreNex.UI.Models.VariableModelNode(model, new ParameterModelFactory(model));
		}

		/// <summary>
		/// Возвращает модель как источник привязки.
		/// </summary>
		public IBindingSource AsNodeLayer() {
			// Returns null when the model does not implement the interface; callers must check.
			return this.bX() as IBindingSource;
		}

		/// <summary>
		/// Возвращает модель уравнения.
		/// </summary>
		public EquationModel AsPort() {
			// Same as above: null when the model is not an equation model.
			return this.bX() as EquationModel;
		}

		/// <summary>
		/// Представление элемента.
		/// </summary>
		protected class ElementView : global::ShapeRendering.NodeViews.ViewBase {
			private readonly ElementNode owner;

			/// <summary>
			/// Конструирует объект.
			/// </summary>
			public ElementView(ElementNode forme)
				: base(forme) {
				this.owner = forme;
			}

			/// <summary>
			/// Возвращает приоритет привязки создателя объекта.
			/// </summary>
			public override int GetPriority() {
				// Priority 20 ranks above the other views shown here (19, 5 and 4).
				return 20;
			}
		}

	}

}
