using System;
using System.Reflection;

namespace RenreNex.Diagrams.SFM.Sheets
{
	/// <summary>
	/// Represents an indicator for properties related to the flow shape.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public abstract class FlowPropertyIndicator : RenreNex.Sheets.PropertyIndicator
	{
		/// <summary>
		/// Represents an indicator that shows whether the inflow can be prioritized.
		/// </summary>
		public class IsInflowPrioritized : FlowPropertyIndicator
		{
			/// <summary>
			/// Returns true if the property is allowed to be changed.
			/// </summary>
			/// <param name="value">Value of the property sheet.</param>
			/// <returns>True if the property can be changed, otherwise, false.</returns>
			public override bool Indicate(Object value)
			{
				// The value must be a FlowPropertySheet, or the cast throws InvalidCastException.
				return ((FlowPropertySheet)value).IsInflowPrioritized;
			}
		}

		/// <summary>
		/// Represents an indicator that shows whether the inflow can be specialized.
		/// </summary>
		public class IsInflowSpecialized : FlowPropertyIndicator
		{
			/// <summary>
			/// Returns true if the property is allowed to be changed.
			/// </summary>
			/// <param name="value">Value of the property sheet.</param>
			/// <returns>True if the property can be changed, otherwise, false.</returns>
			public override bool Indicate(Object value)
			{
				// Like the other indicators, this only reads the sheet property, so the rule for
				// when editing is allowed lives in FlowPropertySheet.
				return ((FlowPropertySheet)value).IsInflowSpecialized;
			}
		}

		/// <summary>
		/// Represents an indicator that shows whether the outflow can be prioritized.
		/// </summary>
		public class IsOutflowPrioritized : FlowPropertyIndicator
		{
			/// <summary>
			/// Returns true if the property is allowed to be changed.
			/// </summary>
			/// <param name="value">Value of the property sheet.</param>
			/// <returns>True if the property can be changed, otherwise, false.</returns>
			public override bool Indicate(Object value)
			{
				// A non-FlowPropertySheet value throws on the cast rather than returning false.
				return ((FlowPropertySheet)value).IsOutflowPrioritized;
			}
		}

		/// <summary>
		/// Represents an indicator that shows whether the outflow can be specialized.
		/// </summary>
		public class IsOutflowSpecialized : FlowPropertyIndicator
		{
			/// <summary>
			/// Returns true if the property is allowed to be changed.
			/// </summary>
			/// <param name="value">Value of the property sheet.</param>
			/// <returns>True if the property can be changed, otherwise, false.</returns>
			public override bool Indicate(Object value)
			{
				// The result follows the sheet property exactly, with no extra conditions added
				// here.
				return ((FlowPropertySheet)value).IsOutflowSpecialized;
			}
		}
	}
}
