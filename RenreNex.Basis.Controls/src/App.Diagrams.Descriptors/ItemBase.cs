namespace App.Diagrams.Descriptors {
	using global::Adapters;
	using global::App.Selection;
	using global::Modifications;

	/// <summary>
	/// Описывает элемент 'RenreNex.SFM.Name'.
	/// </summary>
	public class ItemBase : global::App.Selection.ElementDescriptorBase {
		private static readonly ItemBase instance;

		private static readonly IContainer[] keys;

		private ItemBase()
			: base() {
		}

		/// <summary>
		/// Возвращает единственный экземпляр.
		/// </summary>
		public static ItemBase Instance() {
			// Set once in the static constructor, so every call returns the same object.
			return instance;
		}

		/// <summary>
		/// Возвращает полное имя.
		/// </summary>
		public override string GetTypeName() {
			// This name identifies the element kind and must stay unchanged for existing data to
			// match it.
			return "RenreNex.SFM.Name";
		}

		/// <summary>
		/// Возвращает краткое имя.
		/// </summary>
		public override string GetDisplayName() {
			return "SFM Name";
		}

		/// <summary>
		/// Возвращает ключи свойств.
		/// </summary>
		public override IContainer[] GetDefinitions() {
			return keys;
		}

		static ItemBase() {
			instance = new ItemBase();
			// Keys are fixed at type initialisation and the same array is returned each time;
			// callers must not modify it.
			keys = new IContainer[] { NameStyle.cgc, NameTraits.dba };
		}
	}
}
