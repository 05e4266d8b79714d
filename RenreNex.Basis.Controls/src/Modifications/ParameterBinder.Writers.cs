/*
 * Static writers unbox a value onto a shape layer's border or fill, and drop the write while that
 * part is off.
 */
namespace Modifications
{
	public partial class ParameterBinder
	{
		protected partial class NameParameter
		{
			/// <summary>
			/// The value must box an int, or the cast throws, but only when a border is present.
			/// </summary>
			protected static void WriteName(ShapeLayer layer, object value)
			{
				if (layer.HasBorder)
				{
					layer.BorderColor = (int)value;
				}
			}
		}

		protected partial class ValueParameter
		{
			protected static void WriteValue(ShapeLayer layer, object value)
			{
				if (layer.HasBorder)
				{
					layer.BorderStyle = (int)value;
				}
			}
		}

		protected partial class SelectionParameter
		{
			/// <summary>
			/// Writes are dropped while the shape has no fill.
			/// </summary>
			protected static void WriteSelection(ShapeLayer layer, object value)
			{
				if (layer.HasFill)
				{
					layer.FillColor = (int)value;
				}
			}
		}

		protected partial class OptionParameter
		{
			protected static void WriteOption(ShapeLayer layer, object value)
			{
				if (layer.HasFill)
				{
					// Needs a boxed double; a boxed int or float fails this unboxing cast.
					layer.FillStyle = (double)value;
				}
			}
		}
	}
}
