namespace Auxiliaries {

	/// <summary>
	/// Represents a flow with priority and specialization options.
	/// </summary>
	public abstract class SpecializedFlow :
		PrioritizedFlow {

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public SpecializedFlow (
			string name)
			: base (name) {
		}
	}
}
