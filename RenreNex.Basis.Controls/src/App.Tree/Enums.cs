namespace App.Tree
{
	/// <summary>
	/// A two-valued switch state.
	/// </summary>
	public enum ToggleState
	{
		/// <summary>
		/// Off is zero, so it is the default value of the enum.
		/// </summary>
		Off = 0,
		On = 1
	}

	/// <summary>
	/// The zoom mode.
	/// </summary>
	public enum ZoomMode
	{
		/// <summary>
		/// Default is zero and is the default enum value.
		/// </summary>
		Default = 0,
		Alternate = 1,
		Custom = 2
	}
}
