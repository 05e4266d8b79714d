namespace Contracts
{
	/// <summary>
	/// The style of a drawn line.
	/// </summary>
	public enum LineStyle
	{
		/// <summary>
		/// Solid is zero, so it is the default value.
		/// </summary>
		Solid = 0,
		Dashed = 1,
		Dotted = 2,
		DashDot = 3,
		/// <summary>
		/// Hidden is a style value, not a separate visibility flag.
		/// </summary>
		Hidden = 4
	}

	/// <summary>
	/// Handler signature for style change notifications.
	/// </summary>
	public delegate void StyleChangedHandler(object sender, SubdomainEventArgs e);

	public delegate void MarkerChangedHandler(object sender, ChangeEventArgs e);
}
