namespace a
{
	/// <summary>
	/// The unit of the model for which an expression is translated.
	/// </summary>
	public abstract class EvalContext
	{
		/// <summary>
		/// The space of the unit.
		/// </summary>
		public abstract Space GetSpace ();

		public Space CurrentSpace ()
		{
			return GetSpace ();
		}

		public Space Space {
			get { return GetSpace (); }
		}
	}
}
