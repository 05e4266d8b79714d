namespace Model
{
	/// <summary>
	/// Holds a pair of data units.
	/// </summary>
	public class ValuePair
	{
		/// <summary>
		/// The pair is fixed at construction, because there are no setters and the fields are only
		/// assigned in the constructor.
		/// </summary>
		private ModelGraph.DataUnit first;
		private ModelGraph.DataUnit second;

		/// <summary>
		/// Returns the first data unit.
		/// </summary>
		public ModelGraph.DataUnit First ()
		{
			// Returns the unit exactly as it was passed in, which may be null.
			return this.first;
		}

		/// <summary>
		/// Returns the second data unit.
		/// </summary>
		public ModelGraph.DataUnit Second ()
		{
			return this.second;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public ModelGraph.DataUnit GetFirstUnit ()
		{
			return this.first;
		}

		public ModelGraph.DataUnit GetSecondUnit ()
		{
			return this.second;
		}

		public ValuePair (ModelGraph.DataUnit first, ModelGraph.DataUnit second)
		{
			this.first = first;
			this.second = second;
		}
	}
}
