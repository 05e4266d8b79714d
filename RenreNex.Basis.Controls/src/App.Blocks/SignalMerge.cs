using System;
using System.CodeDom;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using App.CodeGeneration;
using App.Streams;
using App.Evaluation;
using App.Facility;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

#nullable disable

namespace App.Blocks
{
    /// <summary>
    /// Represents a combinator that merges two signals 
    /// of mix computations as a signal of mix results.
    /// </summary>
    public class SignalMerge : ComputeNodeBase
    {
        /// The data unit that the combinator is bound to.
        protected DataUnit context;

        /// The first merged signal.
        protected Expression left;

        /// The second merged signal.
        protected Expression right;

        /// Create a combinator bound to the specified data unit.
        protected SignalMerge (DataUnit context, Expression left, Expression right)
        {
            this.context = context;
            this.left = left;
            this.right = right;
        }

        /// Create a combinator for the specified argument.
        public SignalMerge(Expression left, Expression right)
        {
            context = null;
            this.left = left;
            this.right = right;
        }

        /// Bind the combinator to the specified data unit.
        public override CodeGenerator Append (DataUnit unit)
        {
            // Both operands are rebound to the same unit, so the new combinator and its arguments
            // stay consistent with that unit.
            return new SignalMerge(unit, left.Derivative(unit), right.Derivative(unit));
        }

        /// Bind the combinator to the specified data unit indirectly.
        public override CodeGenerator Prepend (DataUnit unit)
        {
            return new SignalMerge(unit, left.Gradient(unit), right.Gradient(unit));
        }

        #region Arity

        /// <summary>
        /// Lenient result type of merging two signals, chosen from the item qualifiers of both
        /// inputs. Two full inputs give a full merged signal; any optional input makes the result
        /// optional. Any other qualifier falls back to CounterDefaults.a instead of failing, so a
        /// descriptor can still be produced for ill-typed terms.
        /// </summary>
        TypeMask mergeSignalType (Qualifier arg1, Qualifier arg2)
        {
            if (Qualifier.IsFull (arg1)) {
                if (Qualifier.IsFull (arg2)) {
                    return TypeMask.RangedFull;
                }
                else if (Qualifier.IsOptional (arg2)) {
                    return TypeMask.RangedOptional;
                }
                else {
                    return CounterDefaults.a;
                }
            }
            else if (Qualifier.IsOptional (arg1)) {
                if (Qualifier.IsFull (arg2)) {
                    return TypeMask.RangedOptional;
                }
                else if (Qualifier.IsOptional (arg2)) {
                    return TypeMask.RangedOptional;
                }
                else {
                    return CounterDefaults.a;
                }
            }
            else {
                return CounterDefaults.a;
            }
        }
        
        /// <summary>
        /// Strict counterpart of mergeSignalType, used for the generated result type. The same
        /// table applies, but an unsupported qualifier raises InvalidTermException on the offending
        /// side: the right term when only the second argument is unsupported, the left term
        /// otherwise.
        /// </summary>
        TypeMask mergeSignalTypeStrict (Qualifier arg1, Qualifier arg2)
        {
            if (Qualifier.IsFull (arg1)) {
                if (Qualifier.IsFull (arg2)) {
                    return TypeMask.RangedFull;
                }
                else if (Qualifier.IsOptional (arg2)) {
                    return TypeMask.RangedOptional;
                }
                else {
                    throw new InvalidTermException(right, "Unknown type of arrival events");
                }
            }
            else if (Qualifier.IsOptional (arg1)) {
                if (Qualifier.IsFull (arg2)) {
                    return TypeMask.RangedOptional;
                }
                else if (Qualifier.IsOptional (arg2)) {
                    return TypeMask.RangedOptional;
                }
                else {
                    throw new InvalidTermException(right, "Unknown type of arrival events");
                }
            }
            else {
                // Reached whenever the first qualifier is neither full nor optional, even if the
                // second one is unsupported too, so the left term is reported first.
                throw new InvalidTermException(left, "Unknown type of arrival events");
            }
        }
        
        /// <summary>
        /// Both arguments must be ranged (signal) types before their qualifiers are compared; a
        /// non-ranged side yields CounterDefaults.a rather than an error.
        /// </summary>
        TypeMask mergeSignalType (TypeMask arg1, TypeMask arg2)
        {
            if (TypeMask.IsRanged (arg1) && TypeMask.IsRanged (arg2)) {
                return mergeSignalType(arg1.GetQualifier(), arg2.GetQualifier());
            }
            else {
                return CounterDefaults.a;
            }
        }
        
        TypeMask mergeSignalTypeStrict (TypeMask arg1, TypeMask arg2)
        {
            if (TypeMask.IsRanged (arg1) && TypeMask.IsRanged (arg2)) {
                return mergeSignalTypeStrict(arg1.GetQualifier(), arg2.GetQualifier());
            }
            else {
                // The error is attached to the left term even when only the right one is not a
                // signal computation.
                throw new InvalidTermException(left, "Expected two Signal computations");
            }
        }

        /// Get the arity of computation.
        public override Marker ToDescriptor ()
        {
            // Uses the simplified forms and the lenient rules, so asking for the arity does not
            // throw on unsupported inputs.
            return new Marker(mergeSignalType(left.Simplify().Options(), right.Simplify().Options()));
        }
        
        /// Get the generated result type.
        public override Marker ToReference ()
        {
            // Uses the normalized forms and the strict rules, so an unsupported input fails here
            // with a term-specific error.
            return new Marker(mergeSignalTypeStrict(left.Normalize().Options(), right.Normalize().Options()));
        }

        #endregion
        
        #region Generating Static Code With Reflection

        /// <summary>
        /// Generate the code for the current calculation.
        /// </summary>
        public override string Translate (string cmonadType)
        {
            // Braces are doubled because the text goes through string.Format. The left computation
            // is bound before the right, and both results reach MergeSignal only after both binds
            // complete, so the evaluation order of the generated script is left then right.
            return string.Format
                (
                    "simulation.Bind({0}, function(l) {{\n" +
                    "  return simulation.Bind({1}, function(r) {{\n" +
                    "    return simulation.Return (TranslationOptionModule.MergeSignal(l, r));\n" +
                    "  }})\n" +
                    "}})",
                    left.Describe(cmonadType),
                    right.Describe(cmonadType)
                );
        }

        /// <summary>
        /// Generate a static variable.
        /// </summary>
        public override ICodeGenerator CreateExpression (SimulationCodeTypes runt)
        {
            // The merge needs no member or statement of its own; the builder turns both operands
            // into expressions right away, so the Emit methods below have nothing to add.
            return new MergeBuilder(this, runt);
        }

        /// Generate the initializer expression.
        public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes runt,
                                         CodeExpression[] convertedExprs)
        {
            return new MergeBuilder(this, runt, convertedExprs);
        }
        
        /// <summary>
        /// Emit the code that assigns the called variables.
        /// </summary>
        public override void EmitMember (CodeTypeMemberCollection codeUnit,
                                     SimulationCodeTypes runt,
                                     CodeGenOptions category)
        {
            // do nothing
        }
        
        /// <summary>
        /// Emit the code that assigns the called variables.
        /// </summary>
        public override void EmitStatements (CodeStatementCollection codeUnit,
                                     SimulationCodeTypes runt,
                                     CodeGenOptions category)
        {
            // do nothing
        }

        /// <summary>
        /// Emit the code that assigns the called variables iteratively,
        /// with recursion level counter.
        /// </summary>
        public override void EmitStatementsAt (CodeStatementCollection codeUnit,
                                     SimulationCodeTypes runt,
                                     CodeGenOptions category,
                                     int recLevelCounter)
        {
            // do nothing
        }

        /// <summary>
        /// Emit the initialization code.
        /// </summary>
        public override void EmitInitialization (CodeStatementCollection codeUnit,
                                     SimulationCodeTypes runt,
                                     CodeGenOptions category)
        {
            // do nothing
        }

        /// <summary>
        /// Emit the finalization code.
        /// </summary>
        public override void EmitFinalization (CodeStatementCollection codeUnit,
                                     SimulationCodeTypes runt,
                                     CodeGenOptions category)
        {
            // do nothing
        }
#endregion

#region Converting to Function
        /// <summary>
        /// Return the corresponding computation.
        /// </summary>
        public override Expression GetStatements ()
        {
            // Outside an initialization unit, or when unbound, the operands are merged as they
            // stand.
            if (context == null || !context.IsInitUnit())
                return new MergeComputation(left, right);
            else {
                // In an initialization unit both operands are wrapped as constant terms before
                // merging, and the whole computation is wrapped in InitWrapper.
                return new InitWrapper(new MergeComputation(new ConstantTerm(left), new ConstantTerm(right)));
            }
        }
#endregion

        /// <summary>
        /// Return the text representation.
        /// </summary>
        public override string ToString ()
        {
            // Null operands are printed as empty text instead of raising an exception.
            return string.Concat(new string[] { "Signal.merge(", left?.ToString(), ", ", right?.ToString(), ")" });
        }
        
        #region MergeBuilder

        /// <summary>
        /// Generate a static variable.
        /// </summary>
        protected class MergeBuilder : CacheMetricExpressions.ExpressionBase, ICodeGenerator
        {
            private readonly CacheMetricExpressions.ExpressionBase leftExpr;
            private readonly CacheMetricExpressions.ExpressionBase rightExpr;

            /// Initialize the code expression method expression.
            public MergeBuilder(SignalMerge merge, SimulationCodeTypes runt)
            {
                // The cast requires each operand's generator to derive from
                // CacheMetricExpressions.ExpressionBase; any other generator raises
                // InvalidCastException here.
                leftExpr = (CacheMetricExpressions.ExpressionBase)merge.left.CreateExpression(runt);
                rightExpr = (CacheMetricExpressions.ExpressionBase)merge.right.CreateExpression(runt);
            }

            /// Initialize the code expression method expression.
            public MergeBuilder(SignalMerge merge, SimulationCodeTypes runt, CodeExpression[] convertedExprs)
            {
                // The same converted expressions are passed to both operands, so they share one
                // indexing.
                leftExpr = (CacheMetricExpressions.ExpressionBase)merge.left.CreateIndexedExpression(runt, convertedExprs);
                rightExpr = (CacheMetricExpressions.ExpressionBase)merge.right.CreateIndexedExpression(runt, convertedExprs);
            }

            /// Convert the expression to a code expression.
            public virtual CodeExpression GetPlainExpression (SimulationCodeTypes runt)
            {
                // The left expression is always passed before the right, keeping the order used by
                // the script translation.
                return ExpressionFactory.BuildMerge(runt, leftExpr, rightExpr);
            }
        }

#endregion
    }
}
