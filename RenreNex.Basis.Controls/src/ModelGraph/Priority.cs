namespace ModelGraph
{
	/// <summary>
	/// The priority of a unit. Normal units take part in the sort and refresh traversals; a unit
	/// whose priority is raised above Normal is skipped by them.
	/// </summary>
	public enum Priority
	{
		Normal = 0,
	}
}
