namespace App.Diagrams.Descriptors {
	using global::Adapters;
	using global::App.Selection;
	using global::Modifications;

	/// <summary>
	/// Описывает элемент 'RenreNex.SFM.Link'.
	/// </summary>
	public class LinkDescriptor : global::App.Selection.ElementDescriptorBase {
		private static readonly LinkDescriptor instance;

		private readonly IContainer[] keys;

		private LinkDescriptor()
			: base() {
			// Unlike the other descriptors the keys are per instance, but only one instance is
			// ever made, so the effect is the same.
			this.keys = new IContainer[] { SfmTraits.dax, ArrowStyle.cch };
		}

		/// <summary>
		/// Возвращает единственный экземпляр.
		/// </summary>
		public static LinkDescriptor Instance() {
			return instance;
		}

		/// <summary>
		/// Возвращает полное имя.
		/// </summary>
		public override string GetTypeName() {
			// Identifies the element kind; changing it breaks matching with existing diagrams.
			return "RenreNex.SFM.Link";
		}

		/// <summary>
		/// Возвращает краткое имя.
		/// </summary>
		public override string GetDisplayName() {
			return "SFM Link";
		}

		/// <summary>
		/// Возвращает ключи свойств.
		/// </summary>
		public override IContainer[] GetDefinitions() {
			return this.keys;
		}

		static LinkDescriptor() {
			instance = new LinkDescriptor();
		}
	}
}
