namespace App.Selection
{
	/// <summary>
	/// The item of data that a binding reads.
	/// </summary>
	public class DataItem
	{
	}
}
