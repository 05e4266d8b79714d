using System;
using System.CodeDom;
using System.Globalization;

using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;
	
namespace ComputeNodes
{
	/// <summary>
	/// A numeric literal: it translates to itself in both modes and renders the number directly in
	/// generated code.
	/// </summary>
	public class DoubleValueTerm : ActionBase
	{
		private readonly double value;

		/// <summary>
		/// Initializes a new instance with the specified double-precision value.
		/// </summary>
		public DoubleValueTerm(double value)
		{
			this.value = value;
		}
		
		/// <summary>
		/// Returns the double-precision value
		/// </summary>
		public double GetValue()
		{
			return this.value;
		}

		/// <summary>
		/// Return True.
		/// </summary>
		public override bool IsConstant()
		{
			return true;
		}
		
		/// <summary>
		/// Return True if the value equals the number.
		/// </summary>
		public override bool HasValueAt(double number)
		{
			return this.value == number;
		}
		
		/// <summary>
		/// Return True if the value equals the number.
		/// </summary>
		public override bool HasIndexAt(int number)
		{
			// The int is widened to double, so 2.0 equals 2, while 2.5 matches no int.
			return this.value == number;
		}

		/// <summary>
		/// Provides 'at time' translation.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			return this;
		}

		/// <summary>
		/// Prvides 'start' translation.
		/// </summary>
		public override Expression Gradient(DataUnit unit)
		{
			return this;
		}

		/// <summary>
		/// Returns the type of expression to be returned.
		/// </summary>
		public override DynamicValue ResultType()
		{
			return DynamicValue.FromDouble(this.value);
		}

		/// <summary>
		/// Returns an 'at time' dependency.
		/// </summary>
		public override Marker Simplify()
		{
			return new Marker(TypeMask.OptionalNested);
		}

		/// <summary>
		/// Returns a 'start' dependency.
		/// </summary>
		public override Marker Normalize()
		{
			return new Marker(TypeMask.OptionalNested);
		}
    
		/// <summary>
		/// Returns Qualeto expression.
		/// </summary>
		public override string Describe(string indent)
		{
			// The invariant culture keeps the decimal point as "." whatever the current culture,
			// so the generated source compiles everywhere.
			return string.Format("simulation.Return(TranslationOptionModule.FromDouble({0}))", Convert.ToString(this.value, NumberFormatInfo.InvariantInfo));
		}

		/// <summary>
		/// Returns the value or Nothing.
		/// </summary>
		public override Nullable<double> AsNullableDouble()
		{
			return new Nullable<double>(this.value);
		}
		
		/// <summary>
		/// Returns Nothing.
		/// </summary>
		public override Nullable<int> AsNullableInt32()
		{
			// Always null, even for integral values such as 3.0, so callers never treat this
			// literal as an int.
			return null;
		}
		
		/// <summary>
		/// Returns the code that contains the expression value.
		/// </summary>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return new DoubleValueTerm.DoubleCodeGenerator(this);
		}
		
		/// <summary>
		/// Returns the code that contains the expression value.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] arguments)
		{
			return new DoubleValueTerm.DoubleCodeGenerator(this);
		}

		/// <summary>
		/// Prints the representation of the value.
		/// </summary>
		public override string ToString()
		{
			// Infinities and NaN are printed as language keywords because the numeric text of
			// these values would not parse back.
			if ((double.IsInfinity(this.value)))
			{
				if (double.IsPositiveInfinity(this.value))
				{
					return "infinity";
				}		
				
				return "(- infinity)";		
			}

			if ((double.IsNaN(this.value)))
			{
				return "nan";
			}
			
			// Negative values are parenthesized so they read as one operand, for example -2.5
			// prints as "(-2.5)".
			if (this.value < 0.0)
			{		            
		        return "(" + Convert.ToString(this.value, NumberFormatInfo.InvariantInfo) + ")";
		    }

			return Convert.ToString(this.value, NumberFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Checks the equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as DoubleValueTerm;
			
			if (other != null)
			{
				// Equal values are equal terms, but NaN is never equal to itself here, although
				// GetHashCode is consistent.
				return this.value == other.value;
			}

			return base.Equals(obj);
		}

		/// <summary>
		/// Returns the hash code.
		/// </summary>
		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}

		/// <summary>
		/// Represents the code that contains the constant value.
		/// </summary>
		protected class DoubleCodeGenerator : IRoundOperator, ICodeGenerator
		{
			private readonly double value;

			/// <summary>
			/// Initializes a new instance for the specified constant.
			/// </summary>
			public DoubleCodeGenerator(DoubleValueTerm owner)
			{
				this.value = owner.value;
			}
			
			/// <summary>
			/// Gets the code that contains the constant value.
			/// </summary>
			public virtual CodeExpression Render5(SimulationCodeTypes types)
			{
				// Integral values are emitted as an int literal with a double cast, so 3.0 becomes
				// (double)3. NaN and infinities fail this test and fall through; a value outside
				// the int range may also fail the test and be emitted as a double literal.
				if (this.value == (int)this.value)
				{
					CodeExpression expression = new CodePrimitiveExpression(this.value);
					return new CodeCastExpression(typeof(double), expression);
				}

				// Infinities and NaN have no literal form, so the double fields are referenced
				// instead.
				if (double.IsInfinity(this.value))
				{					
					if (double.IsPositiveInfinity(this.value))
					{
						return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(double)), "PositiveInfinity");
					}
					return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(double)), "NegativeInfinity");		
				}

				if ((double.IsNaN(this.value)))
				{					
					return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(double)), "NaN");		
				}

				return new CodePrimitiveExpression(this.value);
			}

			/// <summary>
			/// Gets the code that contains a dependency 'at time'.
			/// </summary>
			public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
			{
				// The same literal is converted to int for this form.
				return ConvertHelper.ToInt32(this.Render5(types));
			}
  
			/// <summary>
			/// Gets the code that contains a dependency 'start'.
			/// </summary>
			public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
			{
				// The same literal is converted to bool for this form.
				return ConvertHelper.ToBoolean(this.Render5(types));
			}
		}	
	}
}
