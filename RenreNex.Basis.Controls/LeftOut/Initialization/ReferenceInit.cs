/*
 * Represents `init(ref(x))`, the initial value of a reference computation, and can only be
 * rewritten inside transaction spaces. Rewrites rebuild the node around the rewritten source.
 * `ReferenceInitCode` casts the source's code builder to `ReferenceCode`. Each of its code
 * accessors then routes through `ReferenceCodeHelpers.InitialValue`, with the setter, getter and
 * build forms wrapped by `Moments`.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using App.Expressions;
using CodeDomBuilders;
using CodeDomHelpers;
using CodeValues;
using Model;
using Operands;
using Statistics;

namespace Initialization
{
    public class ReferenceInit : ReferenceValue
    {
        public ReferenceInit (Operand reference) : base (reference)
        {
        }

        public override Operand Rewrite (EvalContext unit)
        {
            // Precondition, the reverse of `RefComputation`'s: the unit must be in a transaction
            // space.
            Trace.Assert (unit.Space.IsTransactSpace, "unit.Space.IsTransactSpace");
            return new ReferenceInit (this.Source.Rewrite (unit));
        }

        public override Operand RewriteLazy (EvalContext unit)
        {
            Trace.Assert (unit.Space.IsTransactSpace, "unit.Space.IsTransactSpace");
            return new ReferenceInit (this.Source.RewriteLazy (unit));
        }

        public override string ToScript (string unitParamName)
        {
            // Binds the source's script value to `r` and returns the reference computation's
            // initial value. The braces are doubled for `String.Format`.
            return String.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReferenceComputationInitialValue (r));\n}})", this.Source.EmitScript (unitParamName));
        }

        public override ValueExpression CreateCodeExpression ()
        {
            return new ReferenceInitCode (this.Source);
        }

        public override ValueExpression CreateCodeExpression (CodeExpression[] args)
        {
            return new ReferenceInitCode (this.Source, args);
        }

        public override string ToString ()
        {
            return "init(ref(" + this.Source?.ToString () + "))";
        }

        /// <summary>
        /// A single initial-value expression serves the equatable, comparable, statistics and
        /// boolean roles, so each of those accessors returns the same CodeDom expression.
        /// </summary>
        protected class ReferenceInitCode : ArgumentExpression, ValueExpression, EquatableCode, ComparableCode, CodeBuilderStatsBase, BooleanOpCode
        {
            private readonly ReferenceCode reference;

            public ReferenceInitCode (Operand reference)
            {
                // The cast throws `InvalidCastException` when the source's builder is not a
                // `ReferenceCode`.
                this.reference = (ReferenceCode)reference.CreateCodeBuilder ();
            }

            public ReferenceInitCode (Operand reference, CodeExpression[] args)
            {
                this.reference = (ReferenceCode)reference.CreateCodeBuilder (args);
            }

            public virtual CodeExpression ToSetterCode ()
            {
                return Moments.Setter (ReferenceCodeHelpers.InitialValue (this.reference));
            }

            public virtual CodeExpression BuildCodeExpression ()
            {
                return Moments.Build (ReferenceCodeHelpers.InitialValue (this.reference));
            }

            public virtual CodeExpression ToGetterCode ()
            {
                return Moments.Getter (ReferenceCodeHelpers.InitialValue (this.reference));
            }

            public virtual CodeExpression GetEquatableCode ()
            {
                return ReferenceCodeHelpers.InitialValue (this.reference);
            }

            public virtual CodeExpression GetComparableCode ()
            {
                return ReferenceCodeHelpers.InitialValue (this.reference);
            }

            public virtual CodeExpression GetStatsCode ()
            {
                return ReferenceCodeHelpers.InitialValue (this.reference);
            }

            public virtual CodeExpression GetBooleanCode ()
            {
                return ReferenceCodeHelpers.InitialValue (this.reference);
            }
        }
    }
}
