namespace App.Diagrams.Descriptors {
	using global::Adapters;
	using global::App.Selection;
	using global::Modifications;

	/// <summary>
	/// Описывает элемент 'RenreNex.SFM.Polarity'.
	/// </summary>
	public class PolarityDescriptor : global::App.Selection.ElementDescriptorBase {
		private static readonly PolarityDescriptor instance;

		private static readonly IContainer[] keys;

		private PolarityDescriptor()
			: base() {
		}

		/// <summary>
		/// Возвращает единственный экземпляр.
		/// </summary>
		public static PolarityDescriptor Instance() {
			return instance;
		}

		/// <summary>
		/// Возвращает полное имя.
		/// </summary>
		public override string GetTypeName() {
			// Identifies the element kind; changing it breaks matching with existing diagrams.
			return "RenreNex.SFM.Polarity";
		}

		/// <summary>
		/// Возвращает краткое имя.
		/// </summary>
		public override string GetDisplayName() {
			return "SFM Link Polarity";
		}

		/// <summary>
		/// Возвращает ключи свойств.
		/// </summary>
		public override IContainer[] GetDefinitions() {
			return keys;
		}

		static PolarityDescriptor() {
			instance = new PolarityDescriptor();
			// Shares NameStyle.cgc and ArrowStyle.cch with the name and link descriptors and adds
			// the polarity key.
			keys = new IContainer[] { NameStyle.cgc, PolarityTraits.dbe, ArrowStyle.cch };
		}
	}
}
