namespace Scoping
{
	/// <summary>
	/// Derived classes supply the simulation parent through Scope; both constructors pass their
	/// arguments straight to the TimerNode base.
	/// </summary>
	public abstract class ScopeBase : Models.TimerNode
	{
        /// <summary>
        /// Represents the simulation parent.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialNameAttribute]
        public abstract ModelGraph.Operation Scope();

		/// <summary>
		/// Initializes a new resolver for the specified model and its parent
		/// with the qualified name for all local attributes.
		/// </summary>
		public ScopeBase(ModelGraph.ChangeArgs model, string prefix) : base(model, prefix)
		{
		}

		/// <summary>
		/// Initializes a new resolver for the specified model and its parent
		/// with the qualified name for all local attributes.
		/// </summary>
		public ScopeBase(ModelGraph.ChangeArgs model, ModelGraph.ChangeArgs parent, string prefix) : base(model, parent, prefix)
		{
		}
	}
}
