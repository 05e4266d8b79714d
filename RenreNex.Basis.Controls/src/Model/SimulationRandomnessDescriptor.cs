using System;
using System.ComponentModel;
using System.Globalization;

using RenreNex.Lang.Simulations;

namespace Model
{
	/// <summary>
	/// This class converts the simulation randomnesses
	/// to and from strings and the SimulationRandomness values.
	/// </summary>
	public class SimulationRandomnessDescriptor: TypeConverter
	{
		// simulation randomness constants
		private const string simple = "Simple";
		/// <summary>
		/// These labels are what writeXml stores in the randomness element. Changing one would stop
		/// older files from loading.
		/// </summary>
		private const string simpleWithSeed = "SimpleWithSeed";
		private const string strong = "Strong";

		/// <summary>
		/// Returns whether this converter can convert an object of a given type from its supported type or not.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
		{
			// SimulationRandomness is accepted as a source type alongside string.
			if (type == typeof(string)) return true;
			if (type == typeof(SimulationRandomness)) return true;
			return base.CanConvertFrom(context, type);
		}

		/// <summary>
		/// Performs conversion from a supported type to the
		/// simulation randomness.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context,
			CultureInfo culture, object value)
		{
			if (value is string) 
				return fromString((string) value);
			if (value is SimulationRandomness)
				return fromSR((SimulationRandomness)value);
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Performs conversion from the simulation randomness
		/// to a supported type.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context,
			 CultureInfo culture, object value, Type type)
		{
			// The value is cast to Layout2 without a check, so any other value type throws
			// InvalidCastException.
			if (type == typeof(string))
				return toString((Layout2) value);
			if (type == typeof(SimulationRandomness))
				return toSR((Layout2)value);
			return base.ConvertTo(context, culture, value, type);
		}

		/// <summary>
		/// A string representation of the simulation randomness.
		/// </summary>
		public static string toString(Layout2 randomness) 
		{
			// An unknown Layout2 value throws ArgumentException instead of returning a fallback
			// label.
			switch (randomness) 
			{
				case Layout2.Simple:
					return simple;
				case Layout2.SimpleWithSeed:
					return simpleWithSeed;
				case Layout2.Strong:
					return SimulationRandomnessDescriptor.strong;
				default:
					throw new ArgumentException("Invalid argument: " + randomness.ToString());
			}
		}

		/// <summary>
		/// Converts the simulation randomness to the SimulationRandomness value.
		/// </summary>
		public static SimulationRandomness toSR(Layout2 simulationRandomness)
		{
			switch (simulationRandomness)
			{
				case Layout2.Simple:
					return SimulationRandomness.Simple;
				case Layout2.SimpleWithSeed:
					return SimulationRandomness.SimpleWithSeed;
				case Layout2.Strong:
					return SimulationRandomness.Strong;
				default:
					throw new ArgumentException("Invalid argument: " + simulationRandomness.ToString());
			}
		}

		/// <summary>
		/// Converts a string to the simulation randomness.
		/// </summary>
		public static Layout2 fromString(string randomnessString) 
		{
			// The match is exact and case-sensitive, so "simple" or a null string ends in
			// ArgumentException.
			if (randomnessString == simple) 
			{
				return Layout2.Simple;
			} 
			else if (randomnessString == simpleWithSeed) 
			{
				return Layout2.SimpleWithSeed;
			} 
			else if (randomnessString == SimulationRandomnessDescriptor.strong) 
			{
				return Layout2.Strong;
			}
			throw new ArgumentException("Invalid argument: " + randomnessString);
		}

		/// <summary>
		/// Converts a SimulationRandomness value to the simulation randomness.
		/// </summary>
		public static Layout2 fromSR(SimulationRandomness randomness)
		{
			switch (randomness)
			{
				case SimulationRandomness.Simple:
					return Layout2.Simple;
				case SimulationRandomness.SimpleWithSeed:
					return Layout2.SimpleWithSeed;
				case SimulationRandomness.Strong:
					return Layout2.Strong;
				default:
					throw new ArgumentException("Invalid argument: " + randomness.ToString());
			}
		}
	}
}
