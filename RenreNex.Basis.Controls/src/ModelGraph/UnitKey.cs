namespace ModelGraph
{
	/// <summary>
	/// The key of a unit of the model: a unit is found by its key as by its name. Keys are
	/// compared by reference.
	/// </summary>
	public sealed class UnitKey
	{
		private readonly string name;

		public UnitKey (string name)
		{
			this.name = name;
		}

		public override string ToString ()
		{
			return this.name;
		}
	}
}
