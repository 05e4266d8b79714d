namespace CodeDomAdapters
{
	/// <summary>
	/// A counted collection of units that can be walked with a typed enumerator.
	/// </summary>
	public interface ModelCollection : global::Core2.ITermSequence, System.Collections.ICollection, System.Collections.IEnumerable
	{
	}
}
