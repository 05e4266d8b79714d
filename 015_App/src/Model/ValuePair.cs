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
		private Core2.DataUnit first;
		private Core2.DataUnit second;

		/// <summary>
		/// Returns the first data unit.
		/// </summary>
		public Core2.DataUnit First ()
		{
			// Returns the unit exactly as it was passed in, which may be null.
			return this.first;
		}

		/// <summary>
		/// Returns the second data unit.
		/// </summary>
		public Core2.DataUnit Second ()
		{
			return this.second;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public Core2.DataUnit GetFirstUnit ()
		{
			return this.first;
		}

		public Core2.DataUnit GetSecondUnit ()
		{
			return this.second;
		}

		public ValuePair (Core2.DataUnit first, Core2.DataUnit second)
		{
			this.first = first;
			this.second = second;
		}
	}
}
