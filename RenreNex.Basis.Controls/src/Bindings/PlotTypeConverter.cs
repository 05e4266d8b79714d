/*
 * Converts plot types between the Units enum and text. Each of the nine supported values has an
 * identifier without spaces and a display label. GetPlotTypeId and GetPlotTypeLabel map a value to
 * one of these, and ParsePlotType accepts either form, so both outputs parse back to the same
 * value. ConvertFrom and ConvertTo send string conversions through ParsePlotType and GetPlotTypeId
 * and pass every other type to the TypeConverter base. GetStandardValues offers the same nine
 * values to any editor that asks for a fixed list.
 */
using System;
using System.Windows;
using System.Collections;
using System.Globalization;
using System.ComponentModel;

namespace Bindings
{
	/// <summary>
	/// Represents a converter of the plot types for XAML.
	/// </summary>
	public class PlotTypeConverter: TypeConverter
	{
		/// <summary>
		/// Each pair holds an identifier, returned by GetPlotTypeId, and a label with spaces,
		/// returned by GetPlotTypeLabel; ParsePlotType accepts both members of every pair.
		/// </summary>
		private const string DeviationChart = "DeviationChart";
		private const string deviationChart = "Deviation Chart";
		
		private const string TimeSeries = "TimeSeries";
		private const string timeSeries = "Time Series";
		
		private const string XYChart = "XYChart";
		private const string xyChart = "XY Chart";
		
		private const string Table = "Table";
		private const string table = "Table";
		
		private const string LastValueTable = "LastValueTable";
		private const string lastValueTable = "Last Value Table";
		
		private const string LastValueHistogram = "LastValueHistogram";
		private const string lastValueHistogram = "Last Value Histogram";
		
		private const string LastValueStatistics = "LastValueStatistics";
		private const string lastValueStatistics = "Last Value Statistics";
		
		private const string LastValues = "LastValues";
		private const string lastValues = "Last Values";
		
		private const string ExtremumChart = "ExtremumChart";
		private const string extremumChart = "Extremum Chart";
		
		/// <summary>
		/// Holds the nine values in the same order as the switch cases below. A new plot type needs
		/// an entry here and a case in each of the three switches, or it is missing from editors or
		/// throws on conversion.
		/// </summary>
		private ArrayList standardValues = new ArrayList(
			new Units[] { Units.DeviationChart, Units.TimeSeries, Units.XyChart, Units.Table, Units.LastValueTable, Units.LastValueHistogram, 
				Units.LastValueStatistics, Units.LastValues, Units.ExtremumChart });

		/// <summary>
		/// Tests whether it is possible to use the specified values.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Returning true tells callers that GetStandardValues yields a usable list.
			return true;
		}

		/// <summary>
		/// Returns a collection of the standard values.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
		{
			return new StandardValuesCollection(this.standardValues);
		}

		/// <summary>
		/// Tests whether it is possible to convert from the specified type.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type t)
		{
			// Strings are handled by this class; any other source type is accepted only if the
			// base TypeConverter accepts it.
			return t == typeof(string) || base.CanConvertFrom(context, t);
		}

		/// <summary>
		/// Converts.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo CultureInfo, object o)
		{
			if (o is string) 
			{
				// The culture argument is ignored and matching is exact and case-sensitive, so
				// "Time Series" and "TimeSeries" both give Units.TimeSeries while "time series"
				// throws.
				return ParsePlotType((string) o);
			}

			return base.ConvertFrom(context, CultureInfo, o);
		}

		/// <summary>
		/// Converts.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo CultureInfo, object o, Type t)
		{
			if (t == typeof(string)) 
			{
				// o must be a boxed Units value; the cast throws for any other object.
				return GetPlotTypeId((Units)o);
			}

			return base.ConvertTo(context, CultureInfo, o, t);
		}

		/// <summary>
		/// Converts the specified plot type to its identifier.
		/// </summary>
		public static string GetPlotTypeId(Units value)
		{
			switch (value)
			{
				case Units.DeviationChart:
					return DeviationChart;

				case Units.TimeSeries:
					return PlotTypeConverter.TimeSeries;

				case Units.XyChart:
					return PlotTypeConverter.XYChart;

				case Units.Table:
					return PlotTypeConverter.Table;
					
				case Units.LastValueTable:
					return PlotTypeConverter.LastValueTable;

				case Units.LastValueHistogram:
					return PlotTypeConverter.LastValueHistogram;

				case Units.LastValueStatistics:
					return PlotTypeConverter.LastValueStatistics;

				case Units.LastValues:
					return PlotTypeConverter.LastValues;

				case Units.ExtremumChart:
					return PlotTypeConverter.ExtremumChart;

				default:
					// Reached by any Units value not named above, for example one made by casting
					// an arbitrary integer to Units.
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Converts the specified plot type to its display label.
		/// </summary>
		public static string GetPlotTypeLabel(Units value)
		{
			switch (value)
			{
				case Units.DeviationChart:
					return deviationChart;

				case Units.TimeSeries:
					return PlotTypeConverter.timeSeries;

				case Units.XyChart:
					return PlotTypeConverter.xyChart;

				case Units.Table:
					return PlotTypeConverter.table;
					
				case Units.LastValueTable:
					return PlotTypeConverter.lastValueTable;

				case Units.LastValueHistogram:
					return PlotTypeConverter.lastValueHistogram;

				case Units.LastValueStatistics:
					return PlotTypeConverter.lastValueStatistics;

				case Units.LastValues:
					return PlotTypeConverter.lastValues;

				case Units.ExtremumChart:
					return PlotTypeConverter.extremumChart;

				default:
					// Unknown values fail here the same way as in GetPlotTypeId.
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Converts the specified string to a plot type.
		/// </summary>
		public static Units ParsePlotType(string s)
		{
			switch (s)
			{
				case DeviationChart:
				case deviationChart:
					return Units.DeviationChart;

				case PlotTypeConverter.TimeSeries:
				case PlotTypeConverter.timeSeries:
					return Units.TimeSeries;

				case PlotTypeConverter.XYChart:
				case PlotTypeConverter.xyChart:
					return Units.XyChart;

				// Only one case appears because Table and table hold the same string, and C#
				// rejects two case labels with equal constant values.
				case PlotTypeConverter.Table:
					return Units.Table;
					
				case PlotTypeConverter.LastValueTable:
				case PlotTypeConverter.lastValueTable:
					return Units.LastValueTable;

				case PlotTypeConverter.LastValueHistogram:
				case PlotTypeConverter.lastValueHistogram:
					return Units.LastValueHistogram;

				case PlotTypeConverter.LastValueStatistics:
				case PlotTypeConverter.lastValueStatistics:
					return Units.LastValueStatistics;

				case PlotTypeConverter.LastValues:
				case PlotTypeConverter.lastValues:
					return Units.LastValues;

				case PlotTypeConverter.ExtremumChart:
				case PlotTypeConverter.extremumChart:
					return Units.ExtremumChart;

				default:
					// A null s matches no case and also ends here, giving a message with nothing
					// after the colon.
					throw new InvalidOperationException("Invalid plot type: " + s);
			}
		}
	}
}
