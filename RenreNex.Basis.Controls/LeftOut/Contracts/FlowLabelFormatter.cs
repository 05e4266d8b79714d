using System;

namespace Contracts
{
	/// <summary>
	/// Represents a formatter of the flow labels.
	/// </summary>
	public partial class FlowLabelFormatter
	{
		/// <summary>
		/// Formats the label of the stock.
		/// </summary>
		/// <param name="source">The stock.</param>
		/// <param name="text">The corresponding label text.</param>
		public static void FormatLabel(IStock source, out string text)
		{
			text = GetLabel(source);
		}

		// converts the flow kind to the error type
		private static int ConvertFlowTypeToErrorType(Density flowType)
		{
			switch (flowType)
			{
				case Density.Outflow:
					return 0;
				case Density.Overflow:
					return 1;
				case Density.Leakflow:
					return 2;
				default:
					// Every kind other than the three listed maps to 3, which becomes the unknown
					// flow text.
					return 3;
			}
		}

		// converts the error type to the text
		private static string ConvertErrorTypeToText(int errorType)
		{
			switch (errorType)
			{
				case 0:
					return "outflow of ";
				case 1:
					return "overflow of ";
				case 2:
					return "leakflow of ";
				case 3:
					return "unknownflow of ";
				default:
					// Only the values 0 to 3 produced by ConvertFlowTypeToErrorType are expected
					// here.
					throw new InvalidOperationException();
			}
		}
	}
}
