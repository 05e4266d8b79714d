namespace SfmElements
{
	/// <summary>
	/// The texts an equation is shown with.
	/// </summary>
	public static class Method
	{
		/// <summary>
		/// Returns the equation as it reads: "name = expression", with "init " before an initial
		/// value equation; null for no equation.
		/// </summary>
		public static string GetText(Equation equation)
		{
			if (equation == null)
			{
				return null;
			}
			string text = (equation.Name ?? "") + " = " + (equation.Expression ?? "");
			return equation.Init ? "init " + text : text;
		}

		/// <summary>
		/// Returns the expression of the equation; null for no equation.
		/// </summary>
		public static string GetTextValue(Equation equation)
		{
			return equation == null ? null : equation.Expression;
		}
	}
}
