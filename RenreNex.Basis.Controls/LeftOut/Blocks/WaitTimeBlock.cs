using System;
using System.CodeDom;

using CodeHelpers;
using CodeModel;
using Compilation;
using Core;
using Expressions;
using Operands;
using Units;

namespace Blocks
{
    /// <summary>
    /// The unit denotes the Facility.waitTime computation.
    /// </summary>
    public class WaitTimeBlock : ComputedExpression
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public WaitTimeBlock (Operand arg)
        {
            Arg = arg;
        }

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate(EvalContext specs)
        {
			// Translation is expected only in a transact space. The check is a trace assertion,
			// not an exception.
			System.Diagnostics.Trace.Assert (specs.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");
            // Unlike TranslateDirect, the result here is built from a field entity and not from
            // Arg.
            return new UnitFieldEntity().Translate(specs);
        }

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			System.Diagnostics.Trace.Assert (specs.GetSpace ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			// The direct path keeps the wait-time unit and translates only its argument.
			return new WaitTimeBlock (Arg.TranslateDirect (specs));
		}

        /// <summary>
        /// The dimensionality of the computation.
        /// The expression id denoted by the entity is of double dimensionality,
        /// as it is the result of conversion of the Qualeto expression of the Double type 
        /// in the corresponding translation option expression.
        /// </summary>
        public override TypeRef ResultKind()
        {
            // A non-facility argument yields the empty shape here rather than an error.
            // RequireKind is where that case raises a CompilationError.
            if (ActionShape.IsFacility(Arg.ResultKind().GetShape()))
            {
                return new TypeRef(ActionShape.Double);
            }
            else
            {
                return TypeRef.EmptyShape;
            }
        }

        /// <summary>
        /// The argument must be the facility entity.
        /// </summary>
        public override TypeRef RequireKind()
        {
            if (ActionShape.IsFacility(Arg.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.Double);
            }
            else
            {
				// The error is attached to the argument, so it is reported at the argument's
				// position.
				throw new CompilationError (Arg, "Expected the facility entity");
            }
        }

        /// <summary>
        /// Return the Qualeto expression that invokes a computation within the specified life cycle monad.
        /// </summary>
        public override string ToScript(string monad)
        {
            // Doubled braces escape string.Format and emit single braces. For an argument script
            // "x" the result is "simulation.Bind(x, function(r) {...})", with the wait time taken
            // from r.
            return string.Format("simulation.Bind({0}, function(r) {{\n" +
              "  return simulation.Return (TranslationOptionModule.FacilityWaitTimeBlockExpression (r));\n" +
              "}})",
              Arg.ToScript(monad));
        }

		/// <summary>
		/// Return a code expression to invoke the entity.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression ()
		{
			return new WaitTimeValue (this);
		}

		/// <summary>
		/// Return a code expression to invoke the entity with the specified arguments.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression (CodeExpression[] args)
		{
			return new WaitTimeValue (this, args);
		}

        /// <summary>
        /// Return the string representation of the unit.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            return "Facility.waitTime(" + Arg + ")";
        }

		/// <summary>
		/// Gets a code expression for the entity.
		/// </summary>
		/// <returns>The code expression.</returns>
		protected class WaitTimeValue : DoubleExpression, ValueExpression
        {
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public WaitTimeValue(WaitTimeBlock unit)
            {
				// RequireKind accepts only facility arguments. Any other code expression type
				// makes this cast throw InvalidCastException.
				this.Value = (FacilityExpression)unit.Arg.CreateCodeExpression ();
            }

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public WaitTimeValue(WaitTimeBlock unit, CodeExpression[] args)
			{
				// Same cast as above, with the arguments forwarded to the facility's code
				// expression.
				this.Value = (FacilityExpression)unit.Arg.CreateCodeExpression (args);
			}

			/// <summary>
			/// Get the code expression.
			/// </summary>
			public virtual CodeExpression ToCodeExpression()
            {
				return UnitUtilisation.FacilityWaitTimeBlockExpression_GetExpression (Value);
            }

			FacilityExpression Value;
        }

        /// <summary>
        /// The facility argument.
        /// </summary>
        private Operand Arg;
    }
}
