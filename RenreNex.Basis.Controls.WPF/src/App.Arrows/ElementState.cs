namespace App.Arrows
{
	/// <summary>
	/// The state an element keeps of how it is laid out; every kind of state has its own id.
	/// </summary>
	public abstract class ElementState
	{
		/// <summary>
		/// Creates the state.
		/// </summary>
		protected ElementState()
		{
		}

		/// <summary>
		/// Gets the id of the kind of state; 0 when it has none of its own.
		/// </summary>
		public virtual int StateId
		{
			get { return 0; }
		}
	}
}
