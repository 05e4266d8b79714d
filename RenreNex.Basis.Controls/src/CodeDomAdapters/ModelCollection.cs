namespace CodeDomAdapters
{
	/// <summary>
	/// A counted collection of units that can be walked with a typed enumerator.
	/// </summary>
	public interface ModelCollection : global::ModelGraph.ITermSequence, System.Collections.ICollection, System.Collections.IEnumerable
	{
	}
}
