/*
 * Builds expression nodes for array bounds and for reference (`ref`) computations, which rewrite
 * themselves against an `EvalContext` and emit script or CodeDom code. `ArrayBoundExpr` infers its
 * result shape from its array operand and caches that shape in a field. Its nested
 * `ArrayBoundCode` later reads that field, so type inference has to run on a node before its code
 * is built. `RefChangedSelector` picks how `Ref.changed` is handled from the kind of space,
 * delegating to `RefChanged` outside transaction spaces. `RefChanged` and `RefComputation` each
 * create a derived space holding one `(value)` variable, make the caller's unit depend on it,
 * attach an equation and return an `ExpressionWrapper` that points at it.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using BlockComputations;
using BlockExpressions;
using CodeDomBuilders;
using CodeValues;
using Expressions;
using Model;
using Operands;
using RandomVariants;
using SpecialOperands;
using Statistics;

namespace App.Expressions
{
    /// <summary>
    /// Node for `length`, `low` or `high` of an array or of a computation-factory range, chosen by
    /// `kind`.
    /// </summary>
    public class ArrayBoundExpr : ComputedExpression
    {
        private readonly Operand array;
        private readonly ArrayBoundKind kind;
        /// <summary>
        /// Set only by `InferShape` or `InferStrictShape` and read by
        /// `ArrayBoundCode.BuildCodeExpression`. While it is null, neither shape test there matches
        /// and code building throws `InvalidOperationException`.
        /// </summary>
        private ActionShape shape;

        public ArrayBoundExpr (Operand array, ArrayBoundKind kind)
        {
            this.array = array;
            this.kind = kind;
        }

        /// <summary>
        /// The new node starts with an unset `shape`, so types must be inferred again on the
        /// rewritten node before building its code.
        /// </summary>
        public override Operand Rewrite (EvalContext unit)
        {
            return new ArrayBoundExpr (this.array.Rewrite (unit), this.kind);
        }

        public override Operand RewriteLazy (EvalContext unit)
        {
            return new ArrayBoundExpr (this.array.RewriteLazy (unit), this.kind);
        }

        /// <summary>
        /// Lenient inference returns `ComputationNothing` for unsupported input instead of
        /// throwing. `Length` accepts any rank, but `Low` and `High` need rank 1. For example, a
        /// rank-2 array gives `ComputationNothing` with `Low` and `IntegerComputation` with
        /// `Length`. A non-computation `ComputationFactory` yields plain `Integer`.
        /// </summary>
        private ActionShape InferShape (ActionShape arrayShape)
        {
            this.shape = arrayShape;
            if (this.shape is ArrayShape bounded)
            {
                if (this.kind != ArrayBoundKind.Length && bounded.GetBounds ().Rank () != 1)
                    return ComputationNothing.Instance;
                return ActionShape.IntegerComputation;
            }
            if (this.shape is ComputationFactory)
            {
                if (!this.shape.IsComputation ())
                    return ActionShape.Integer;
                return ActionShape.IntegerComputation;
            }
            return ComputationNothing.Instance;
        }

        /// <summary>
        /// Same decision table as `InferShape`, but each case that would give `ComputationNothing`
        /// throws a `CompilationError` tied to the array operand instead.
        /// </summary>
        private ActionShape InferStrictShape (ActionShape arrayShape)
        {
            this.shape = arrayShape;
            if (this.shape is ArrayShape bounded)
            {
                if (this.kind != ArrayBoundKind.Length && bounded.GetBounds ().Rank () != 1)
                    throw new CompilationError (this.array, "The array is multi-dimensional");
                return ActionShape.IntegerComputation;
            }
            if (this.shape is ComputationFactory)
            {
                if (!this.shape.IsComputation ())
                    return ActionShape.Integer;
                return ActionShape.IntegerComputation;
            }
            throw new CompilationError (this.array, "Expected an array or range");
        }

        public override TypeRef InferType ()
        {
            return new TypeRef (this.InferShape (this.array.InferType ().GetShape ()));
        }

        public override TypeRef InferStrictType ()
        {
            return new TypeRef (this.InferStrictShape (this.array.InferStrictType ().GetShape ()));
        }

        public override string ToScript (string unitParamName)
        {
            // Braces are doubled because of `String.Format`. The array's script value is bound to
            // `x`, and the callback returns the selected bound of `x`.
            return String.Format ("simulation.Bind({0}, function(x) {{ return {1}; }})", this.array.EmitScript (unitParamName), this.EmitBoundScript ());
        }

        private string EmitBoundScript ()
        {
            switch (this.kind)
            {
            case ArrayBoundKind.Length:
                return "simulation.Return(TranslationOptionModule.Length(x))";
            case ArrayBoundKind.Low:
                return "simulation.Return(TranslationOptionModule.Low(x))";
            case ArrayBoundKind.High:
                return "simulation.Return(TranslationOptionModule.High(x))";
            default:
                throw new InvalidOperationException ();
            }
        }

        public override ValueExpression CreateCodeBuilder ()
        {
            return new ArrayBoundCode (this);
        }

        public override ValueExpression CreateCodeBuilder (CodeExpression[] args)
        {
            return new ArrayBoundCode (this, args);
        }

        public override string ToString ()
        {
            switch (this.kind)
            {
            case ArrayBoundKind.Length:
                return "length (" + this.array?.ToString () + ")";
            case ArrayBoundKind.Low:
                return "low (" + this.array?.ToString () + ")";
            case ArrayBoundKind.High:
                return "high (" + this.array?.ToString () + ")";
            default:
                throw new InvalidOperationException ();
            }
        }

        /// <summary>
        /// CodeDom builder for an `ArrayBoundExpr`; it reads the owner's cached `shape` and `kind`.
        /// </summary>
        protected class ArrayBoundCode : ArgumentExpression, ValueExpression
        {
            private readonly ArrayBoundExpr owner;
            private readonly CodeExpression[] args;

            /// <summary>
            /// A null `args` makes `CreateOperandCode` call the operand's parameterless
            /// `CreateCodeBuilder`.
            /// </summary>
            public ArrayBoundCode (ArrayBoundExpr owner) : this (owner, null)
            {
            }

            public ArrayBoundCode (ArrayBoundExpr owner, CodeExpression[] args)
            {
                this.owner = owner;
                this.args = args;
            }

            private ValueExpression CreateOperandCode ()
            {
                if (this.args == null)
                    return this.owner.array.CreateCodeBuilder ();
                return this.owner.array.CreateCodeBuilder (this.args);
            }

            /// <summary>
            /// For arrays, the bound comes from the inferred `ArrayBounds`, and `Low`/`High` use
            /// dimension 0, matching the rank-1 rule of inference. For ranges, the operand's
            /// builder is cast to `RangeCode`, which throws `InvalidCastException` if it is another
            /// type.
            /// </summary>
            public virtual CodeExpression BuildCodeExpression ()
            {
                if (this.owner.shape is ArrayShape bounded)
                {
                    ArrayBounds bounds = bounded.GetBounds ();
                    switch (this.owner.kind)
                    {
                    case ArrayBoundKind.Length:
                        return bounds.LengthCode ();
                    case ArrayBoundKind.Low:
                        return bounds.LowCode (0);
                    case ArrayBoundKind.High:
                        return bounds.HighCode (0);
                    default:
                        throw new InvalidOperationException ();
                    }
                }
                if (this.owner.shape is ComputationFactory)
                {
                    RangeCode range = (RangeCode)this.CreateOperandCode ();
                    switch (this.owner.kind)
                    {
                    case ArrayBoundKind.Length:
                        return this.LengthCode (range);
                    case ArrayBoundKind.Low:
                        return range.LowCode ();
                    case ArrayBoundKind.High:
                        return range.HighCode ();
                    default:
                        throw new InvalidOperationException ();
                    }
                }
                throw new InvalidOperationException ();
            }

            public virtual CodeExpression ToSetterCode ()
            {
                return Moments.Setter (this.BuildCodeExpression ());
            }

            public virtual CodeExpression ToGetterCode ()
            {
                return Moments.Getter (this.BuildCodeExpression ());
            }

            /// <summary>
            /// Range length is inclusive, computed as high − low + 1. For example, low 3 and high 7
            /// give 7 − 3 + 1 = 5.
            /// </summary>
            private CodeExpression LengthCode (RangeCode range)
            {
                CodeExpression low = range.LowCode ();
                CodeExpression high = range.HighCode ();
                CodeExpression one = new CodePrimitiveExpression (1);
                var difference = new CodeBinaryOperatorExpression (high, CodeBinaryOperatorType.Subtract, low);
                return new CodeBinaryOperatorExpression (difference, CodeBinaryOperatorType.Add, one);
            }
        }
    }

    /// <summary>
    /// Handles `Ref.changed` when the unit is outside a transaction space, or inside a nested
    /// transaction subspace.
    /// </summary>
    public class RefChanged : ExpressionTranslator
    {
        /// <summary>
        /// Static, so it is shared by all `RefChanged` instances. Each lazy rewrite takes the next
        /// id, giving every derived space it creates a distinct name.
        /// </summary>
        private static long counter;
        private readonly Operand reference;

        public RefChanged (Operand reference)
        {
            this.reference = reference;
        }

        public override Operand Rewrite (EvalContext unit)
        {
            // Precondition: either the space is not a transaction space, or it is a nested
            // transaction subspace.
            Trace.Assert (!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // Eager rewriting produces the rewrite of `NoChange`; only `RewriteLazy` builds a
            // derived computation.
            return new NoChange ().Rewrite (unit);
        }

        public override Operand RewriteLazy (EvalContext unit)
        {
            Trace.Assert (!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            Space space = unit.Space;
            long id = counter++;
            string spaceName = "(reference-comp-changed-" + id.ToString () + ")";
            // A new derived space under the caller's space, holding a single variable named
            // `(value)` that carries the change computation.
            EvalContext valueUnit = new DerivedSpace (space, spaceName).CreateUnit ().DeclareVariable ("(value)");
            // The caller's unit must depend on the new unit so that the unit the returned wrapper
            // points at is part of its dependencies.
            unit.GetDependencies ().Add (valueUnit);
            valueUnit.SetEquation (new RefChangedComputation (this.reference));
            return new ExpressionWrapper (valueUnit);
        }

        public override string ToString ()
        {
            return "Ref.changed(" + this.reference?.ToString () + ")";
        }
    }

    /// <summary>
    /// Dispatches `Ref.changed` according to the kind of the unit's space.
    /// </summary>
    public class RefChangedSelector : ExpressionTranslator
    {
        private readonly Operand reference;

        public RefChangedSelector (Operand reference)
        {
            this.reference = reference;
        }

        public override Operand Rewrite (EvalContext unit)
        {
            // Transaction spaces are tested first, then nested transaction subspaces. A nested
            // subspace gets a `ComputationException` operand returned rather than thrown, even
            // though `RefChanged` itself would accept that space.
            if (unit.Space.IsTransactSpace)
                return new ReferenceChanged (this.reference).Translate (unit);
            if (unit.Space.IsNestedTransactSubSpace ())
                return new ComputationException ("The Ref.changed function cannot be nested within block computation");
            return new RefChanged (this.reference).Rewrite (unit);
        }

        public override Operand RewriteLazy (EvalContext unit)
        {
            // The lazy path uses `TranslateDirect` where the eager path uses `Translate`.
            if (unit.Space.IsTransactSpace)
                return new ReferenceChanged (this.reference).TranslateDirect (unit);
            if (unit.Space.IsNestedTransactSubSpace ())
                return new ComputationException ("The Ref.changed function cannot be nested within block computation");
            return new RefChanged (this.reference).RewriteLazy (unit);
        }

        public override string ToString ()
        {
            return "Ref.changed(" + this.reference?.ToString () + ")";
        }
    }

    /// <summary>
    /// Translates `ref(initial)` into a derived unit whose equation computes the reference. Eager
    /// and lazy rewrites build different equations.
    /// </summary>
    public class RefComputation : ExpressionTranslator
    {
        /// <summary>
        /// Separate from the counter in `RefChanged`. Both rewrites here draw from it, and their
        /// space names also differ by prefix (`-init-` versus none).
        /// </summary>
        private static long counter;
        private readonly Operand initialValue;

        public RefComputation (Operand initialValue)
        {
            this.initialValue = initialValue;
        }

        public override Operand Rewrite (EvalContext unit)
        {
            Trace.Assert (!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            Space space = unit.Space;
            long id = counter++;
            string spaceName = "(reference-comp-init-" + id.ToString () + ")";
            EvalContext valueUnit = new DerivedSpace (space, spaceName).CreateUnit ().DeclareVariable ("(value)");
            unit.GetDependencies ().Add (valueUnit);
            // The eager equation pairs the value unit's canonical context with the initial-value
            // computation. Unlike the lazy path, this one does not set the unit's kind.
            valueUnit.SetEquation (new ReferenceComputation (valueUnit.Canonical (), new RefInitialComputation (this.initialValue)));
            return new ExpressionWrapper (valueUnit);
        }

        public override Operand RewriteLazy (EvalContext unit)
        {
            Trace.Assert (!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            Space space = unit.Space;
            long id = counter++;
            string spaceName = "(reference-comp-" + id.ToString () + ")";
            EvalContext valueUnit = new DerivedSpace (space, spaceName).CreateUnit ().DeclareVariable ("(value)");
            unit.GetDependencies ().Add (valueUnit);
            // The lazy path marks the value as a reference before attaching `RefValueComputation`.
            valueUnit.SetKind (ScalarKind.Reference);
            valueUnit.SetEquation (new RefValueComputation (this.initialValue));
            return new ExpressionWrapper (valueUnit);
        }

        public override string ToString ()
        {
            return "ref(" + this.initialValue?.ToString () + ")";
        }
    }

    /// <summary>
    /// Operand that stands for another unit's value. It defers typing, constants and code
    /// generation to that target unit or its variable.
    /// </summary>
    public class ExpressionWrapper : ComputedExpression
    {
        private readonly EvalContext target;
        /// <summary>
        /// Created on the first rewrite from a different scope, then reused by later rewrites of
        /// either kind.
        /// </summary>
        private Operand fallback;

        public ExpressionWrapper (EvalContext target)
        {
            this.target = target;
            this.fallback = null;
        }

        public override TypeRef InferType ()
        {
            return this.target.ValueType ();
        }

        public override TypeRef InferStrictType ()
        {
            return this.target.ValueType ();
        }

        public override Operand Rewrite (EvalContext unit)
        {
            // Both units must share one equation system; a mismatch throws `ArgumentException`.
            if (!ReferenceEquals (unit.EquationSystem (), this.target.EquationSystem ()))
                throw new ArgumentException ("The system of equations must be the same");
            if (ReferenceEquals (unit.Scope (), this.target.Scope ()))
            {
                // When the target's space has a reference index, it must contain the unit's
                // reference index.
                if (this.target.Space.ReferenceIndex () != null && !this.target.Space.ReferenceIndex ().Contains (unit.Space.ReferenceIndex ()))
                    throw new ArgumentException ("The reference index is invalid");
                // The dependency is recorded on the canonical context. A new wrapper is returned
                // only when the canonical context differs from the target; otherwise the wrapper
                // returns itself.
                EvalContext canonical = this.target.Canonical ();
                unit.GetDependencies ().Add (canonical);
                if (!ReferenceEquals (canonical, this.target))
                    return new ExpressionWrapper (canonical);
                return this;
            }
            // When the scopes differ, the target's variable is rewritten as an ordinary operand.
            if (this.fallback == null)
                this.fallback = this.target.Variable ().ToOperand ();
            return this.fallback.Rewrite (unit);
        }

        public override Operand RewriteLazy (EvalContext unit)
        {
            if (!ReferenceEquals (unit.EquationSystem (), this.target.EquationSystem ()))
                throw new ArgumentException ("The system of equations must be the same");
            if (ReferenceEquals (unit.Scope (), this.target.Scope ()))
            {
                if (this.target.Space.ReferenceIndex () != null && !this.target.Space.ReferenceIndex ().Contains (unit.Space.ReferenceIndex ()))
                    throw new ArgumentException ("The reference index is invalid");
                // Unlike `Rewrite`, the lazy path depends on the target itself, without
                // canonicalising it.
                unit.GetDependencies ().Add (this.target);
                return this;
            }
            if (this.fallback == null)
                this.fallback = this.target.Variable ().ToOperand ();
            return this.fallback.RewriteLazy (unit);
        }

        public override string ToScript (string unitParamName)
        {
            // The emitted script evaluates the unit's map and looks up the target's reference key.
            return String.Format ("{0}.get_Map().eval().get_Item({1})", unitParamName, this.target.ReferenceKey ());
        }

        public override ValueExpression CreateCodeBuilder ()
        {
            return this.target.Variable ().CreateCodeBuilder ();
        }

        public override ValueExpression CreateCodeBuilder (CodeExpression[] args)
        {
            return this.target.Variable ().CreateCodeBuilder (args);
        }

        public override double? GetDoubleValue ()
        {
            return this.target.Variable ().ConstantValue ();
        }

        public override int? GetIntValue ()
        {
            return this.target.Variable ().ConstantIntValue ();
        }

        public override string ToString ()
        {
            return this.target.DisplayName ();
        }
    }
}
