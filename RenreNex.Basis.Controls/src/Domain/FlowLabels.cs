namespace Domain
{
	/// <summary>
	/// The labels of the flow specialities, as the flows of a stock are named by them.
	/// </summary>
	public static class FlowLabels
	{
		public static string GetLabel(TextAlignment2 speciality)
		{
			switch (speciality)
			{
				case TextAlignment2.Middle:
					return "outflow of ";
				case TextAlignment2.Bottom:
					return "overflow of ";
				case TextAlignment2.Baseline:
					return "leakflow of ";
				default:
					return "unknownflow of ";
			}
		}
	}
}
