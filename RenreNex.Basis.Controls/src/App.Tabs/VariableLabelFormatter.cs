namespace App.Tabs
{
	/// <summary>
	/// The label of a kind of variable, as the editors title it.
	/// </summary>
	public static class VariableLabelFormatter
	{
		public static string Format(string kind)
		{
			return string.IsNullOrEmpty(kind) ? "Variable" : kind;
		}
	}
}
