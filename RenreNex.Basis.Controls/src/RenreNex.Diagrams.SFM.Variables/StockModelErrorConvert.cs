/*
 * Turns a Visibility issue code into display text. The static constructor reads every text once
 * from the resources tied to this type and keeps it in static readonly fields. DescribeIssue then
 * only picks the cached string that matches the code.
 */
using Contracts;

namespace RenreNex.Diagrams.SFM.Variables
{
	/// <summary>
	/// Represents a converter for the Stock Model errors.
	/// </summary>
	public class StockModelErrorConvert
	{
		// static constructor
		static StockModelErrorConvert()
		{
			// Built from the type, the manager looks for resources named after this type's full
			// name in its assembly. If they cannot be found, the error comes out as a
			// TypeInitializationException the first time the class is used.
			System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(StockModelErrorConvert));

			// GetString returns null for a key that is absent, so DescribeIssue would then return
			// null for that code.
			ambiguousOutflowText = manager.GetString("ambiguousOutflowText");
			ambiguousOverflowText = manager.GetString("ambiguousOverflowText");
			ambiguousLeakflowText = manager.GetString("ambiguousLeakflowText");
			underdefinedFlowText = manager.GetString("underdefinedFlowText");
			unknownFlowText = manager.GetString("unknownFlowText");
			unknownStockText = manager.GetString("unknownStockText");
			notSupportedStockText = manager.GetString("notSupportedStockText");
			noneText = manager.GetString("noneText");
			defaultText = manager.GetString("defaultText");
		}

		/// <summary>
		/// Converts the stock model error to the string.
		/// </summary>
		/// <returns>The string.</returns>
		public static string DescribeIssue(Visibility err)
		{
			// Any value not named below, such as an integer cast to Visibility, gets defaultText.
			switch (err)
			{
				case Visibility.AmbiguousOutflow:
					return ambiguousOutflowText;
				case Visibility.AmbiguousOverflow:
					return ambiguousOverflowText;
				case Visibility.AmbiguousLeakflow:
					return ambiguousLeakflowText;
				case Visibility.UnderdefinedFlow:
					return underdefinedFlowText;
				case Visibility.UnknownFlow:
					return unknownFlowText;
				case Visibility.UnknownStock:
					return unknownStockText;
				case Visibility.NotSupportedStock:
					return notSupportedStockText;
				case Visibility.None:
					return noneText;
				default:
					return defaultText;
			}
		}

		// variables
		private static readonly string ambiguousOutflowText;
		private static readonly string ambiguousOverflowText;
		private static readonly string ambiguousLeakflowText;
		private static readonly string underdefinedFlowText;
		private static readonly string unknownFlowText;
		private static readonly string unknownStockText;
		private static readonly string notSupportedStockText;
		private static readonly string noneText;
		private static readonly string defaultText;
	}
}
