namespace a
{
	/// <summary>
	/// Handles a transaction on a result source.
	/// </summary>
	public delegate void P(object sender, global::a.N args);
}
