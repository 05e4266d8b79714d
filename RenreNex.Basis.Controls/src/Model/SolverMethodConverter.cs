/*
 * Converts a solver method, held as a Theme value, to and from two other forms: a string label and
 * the SimulationMethod type. Reading goes through ConvertFrom, which sends strings to ParseLabel
 * and SimulationMethod values to ParseSimulationMethod. Writing goes through ConvertTo, which
 * sends the value to FormatLabel or ToSimulationMethod. Each static helper maps exactly three
 * cases, Euler, RungeKutta2 and RungeKutta4, and throws ArgumentException on anything else.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using RenreNex.Lang.Simulations;

namespace Model
{
    /// <summary>
    /// Converts the solver method to its string representation and to the simulation method.
    /// </summary>
    public class SolverMethodConverter : TypeConverter
    {
        /// <summary>
        /// These three constants are the only labels FormatLabel writes and ParseLabel accepts, so
        /// editing one changes both directions at once.
        /// </summary>
        private const string EulerMethod = "Euler";
        private const string RungeKutta2Method = "RungeKutta2";
        private const string RungeKutta4Method = "RungeKutta4";
         
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type t)
        { 
            if (t == typeof(string))
            {
                return true;
            }
            else if(t == typeof(SimulationMethod))
            {
                return true;
            }
            return base.CanConvertFrom(context, t);
        }

        /// <summary>
        /// A null value is neither a string nor a SimulationMethod, so it goes to the base
        /// converter rather than to ParseLabel.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo ci, Object value)
        {
            if (value is string str)
            {
                return ParseLabel(str);
            }
            else if(value is SimulationMethod method)
            {
                return ParseSimulationMethod(method);
            }
            return base.ConvertFrom(context, ci, value);
        }

        /// <summary>
        /// Both branches cast value to Theme, so a value of any other type throws
        /// InvalidCastException before any mapping runs.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo ci, Object value, Type t)
        {
            if (t == typeof(string))
            {
                return FormatLabel((Theme)value);
            }
            else if(t == typeof(SimulationMethod))
            {
                return ToSimulationMethod((Theme)value);
            }
            return base.ConvertTo(context, ci, value, t);
        }

        /// <summary>
        /// Converts the solver method to string.
        /// </summary>
        public static string FormatLabel(Theme m)
        {
            switch (m)
            {
                case Theme.Euler:
                    return EulerMethod;
                case Theme.RungeKutta2:
                    return RungeKutta2Method;
                case Theme.RungeKutta4:
                    return RungeKutta4Method;
                default:
                    // A Theme value outside the three cases, such as an integer cast to Theme,
                    // lands here.
                    throw new ArgumentException("Invalid argument: " + m.ToString());
            }
        }

        /// <summary>
        /// Converts the solver method to the simulation method.
        /// </summary>
        public static SimulationMethod ToSimulationMethod(Theme m)
        {
            switch (m)
            {
                case Theme.Euler:
                    return SimulationMethod.Euler;
                case Theme.RungeKutta2:
                    return SimulationMethod.RungeKutta2;
                case Theme.RungeKutta4:
                    return SimulationMethod.RungeKutta4;
                default:
                    throw new ArgumentException("Invalid argument: " + m.ToString());
            }
        }

        /// <summary>
        /// Converts the string to a solver method.
        /// </summary>
        public static Theme ParseLabel(string s)
        {
            // The == comparison is ordinal and case-sensitive, so "euler" or "Euler " matches
            // nothing and throws. A null string also throws, with a message ending in an empty
            // value.
            if (s == EulerMethod)
            {
                return Theme.Euler;
            }
            else if (s == RungeKutta2Method)
            {
                return Theme.RungeKutta2;
            }
            else if (s == RungeKutta4Method)
            {
                return Theme.RungeKutta4;
            }
            throw new ArgumentException("Invalid argument: " + s);
        }

        /// <summary>
        /// Converts the simulation method to a solver method.
        /// </summary>
        public static Theme ParseSimulationMethod(SimulationMethod m)
        {
            // This is the inverse of ToSimulationMethod, so values round-trip: Theme.RungeKutta2
            // becomes SimulationMethod.RungeKutta2 and then Theme.RungeKutta2 again.
            switch (m)
            {
                case SimulationMethod.Euler:
                    return Theme.Euler;
                case SimulationMethod.RungeKutta2:
                    return Theme.RungeKutta2;
                case SimulationMethod.RungeKutta4:
                    return Theme.RungeKutta4;
                default:
                    throw new ArgumentException("Invalid argument: " + m.ToString());
            }
        }
    }
}
