/*
 * Models an assignment of an expression to a named target and turns it into types, script text,
 * CodeDom expressions and a post-processed term. Prepend creates a copy bound to a data unit, and
 * GetStatements uses that unit to decide whether the assignment survives. Type queries reduce the
 * wrapped expression first, with Simplify for ToDescriptor and Normalize for ToReference, and then
 * accept only optional types. CodeDom generation goes through the nested BoundExpression, which
 * pairs the target name with the expression's own generated code and hands both to
 * MapDelegateGenerator.
 */
using System;
using System.CodeDom;
using App.Blocks;
using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CacheHoldingMetrics;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation
{
    /// <summary>
    /// Represents an assignment expression.
    /// </summary>
    public class AssignmentNode : ComputeNodeBase
    {
        /// <summary>
        /// Data unit the node is bound to; it is null for nodes built with the public constructor
        /// and set only through the protected constructor, as Prepend does.
        /// </summary>
        private readonly DataUnit context;
        private readonly String targetName;
        private readonly CodeDomAdapters.Expression expression;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected AssignmentNode(DataUnit context,
            String targetName,
            CodeDomAdapters.Expression expression) : base()
        {
            this.context = context;
            this.targetName = targetName;
            this.expression = expression;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public AssignmentNode(
            String targetName,
            CodeDomAdapters.Expression expression) : base()
        {
            // With no context, GetStatements takes the null branch and always returns a
            // NamedValueTerm for this node.
            this.context = null;
            this.targetName = targetName;
            this.expression = expression;
        }

        #region Partial evaluation

        /// <summary>
        /// Partial evaluation.
        /// </summary>
        public override CodeGenerator Append(
            DataUnit pos)
        {
            // The result comes from a new ExpressionBuilder given only pos, so the target name and
            // expression of this node play no part in it.
            return new App.Blocks.ExpressionBuilder().Append(
                pos);
        }

        /// <summary>
        /// Computes the current state of the expression.
        /// </summary>
        public override CodeGenerator Prepend(
            DataUnit pos)
        {
            // Builds a new node rather than changing this one: it keeps the same target, replaces
            // the expression with its gradient at pos, and records pos as the context that
            // GetStatements later checks.
            return new AssignmentNode(
                pos,
                this.targetName,
                this.expression.Gradient(
                    pos));
        }

        #endregion

        #region Computing meta-information

        private TypeMask EvaluateType(
            TypeMask xt)
        {
            if (TypeMask.IsOptional(xt))
            {
                return TypeMask.TaggedOptional;
            }
            else
            {
                // A non-optional type is marked as an error here; ComputeType throws for it.
                return CounterDefaults.Error;
            }
        }

        private TypeMask ComputeType(
            TypeMask xt)
        {
            if (TypeMask.IsOptional(xt))
            {
                return TypeMask.TaggedOptional;
            }
            else
            {
                // Unlike EvaluateType, this path throws for a non-optional expression type
                // instead of marking it as an error.
                throw new InvalidTermException(
                    this.expression,
                    "Expected a scalar expression");
            }
        }

        /// <summary>
        /// Evaluates the type.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // The expression is simplified before its options are read, so a non-optional type
            // yields the error marker from EvaluateType instead of an exception.
            return new Marker(
                EvaluateType(this.expression.Simplify().Options()));
        }

        /// <summary>
        /// Computes the type.
        /// </summary>
        public override Marker ToReference()
        {
            // The expression is normalized before its options are read, and ComputeType throws
            // InvalidTermException when the result is not optional.
            return new Marker(
                ComputeType(this.expression.Normalize().Options()));
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Translate the expression.
        /// </summary>
        public override string Translate(
            String prefix)
        {
            // Doubled braces are literal braces for String.Format. For example, target "count" and
            // an expression describing itself as "e" give a Bind call on e whose callback returns
            // AssignmentBlock("count", x); the target name is placed between the quotes as it is.
            return String.Format(
                "simulation.Bind({0}, function(x) {{\n" +
                "  return simulation.Return (TranslationOptionModule.AssignmentBlock(\"{1}\", x));\n" +
                "}})",
                this.expression.Describe(prefix),
                this.targetName);
        }

        /// <summary>
        /// Create a CodeDom expression.
        /// </summary>
        public override ICodeGenerator CreateExpression(
            SimulationCodeTypes CodeDom)
        {
            // The wrapper generates the inner expression right away in its constructor, so any
            // failure in that step shows up here.
            return new BoundExpression(
                this,
                CodeDom);
        }

        /// <summary>
        /// Create a CodeDom expression.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(
            SimulationCodeTypes CodeDom,
            CodeExpression[] Indexes)
        {
            // Like CreateExpression, but the index expressions are passed to the inner
            // expression's indexed generation.
            return new BoundExpression(
                this,
                CodeDom,
                Indexes);
        }

        /// <summary>
        /// Create CodeDom members.
        /// </summary>
        public override void EmitMember(
            CodeTypeMemberCollection CodeTypeMembers,
            SimulationCodeTypes CodeDom,
            CodeGenOptions Indent)
        {
        }

        /// <summary>
        /// Create CodeDom statements.
        /// </summary>
        public override void EmitStatements(
            CodeStatementCollection CodeStatements,
            SimulationCodeTypes CodeDom,
            CodeGenOptions Indent)
        {
        }

        /// <summary>
        /// Create CodeDom statements.
        /// </summary>
        public override void EmitStatementsAt(
            CodeStatementCollection CodeStatements,
            SimulationCodeTypes CodeDom,
            CodeGenOptions Indent,
            int Index)
        {
        }

        /// <summary>
        /// Create CodeDom statements.
        /// </summary>
        public override void EmitInitialization(
            CodeStatementCollection CodeStatements,
            SimulationCodeTypes CodeDom,
            CodeGenOptions Indent)
        {
        }

        /// <summary>
        /// Create CodeDom statements.
        /// </summary>
        public override void EmitFinalization(
            CodeStatementCollection CodeStatements,
            SimulationCodeTypes CodeDom,
            CodeGenOptions Indent)
        {
        }

        /// <summary>
        /// Post process the expression.
        /// </summary>
        public override CodeDomAdapters.Expression GetStatements()
        {
            // A node with no context, or whose context is not an init unit, becomes a named value
            // term for the target; inside an init unit it becomes an IdentityBlock, and the
            // assignment leaves no term.
            if (this.context == null ||
                !this.context.IsInitUnit())
            {
                return new App.Evaluation.NamedValueTerm(
                    this.targetName,
                    this.expression);
            }
            else
            {
                return new IdentityBlock();
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override String ToString()
        {
            // The expression is concatenated through its own ToString, so the text shows the
            // target and the expression's string form.
            return "Block.assign (transact." +
                this.targetName + " <- " + this.expression + ")";
        }

        #endregion

        #region Internal Classes

        /// <summary>
        /// Represents the main CodeDom expression.
        /// </summary>
        protected class BoundExpression :
            ISubtractOperator,
            ICodeGenerator
        {
            /// <summary>
            /// Target name copied from the owning node when the wrapper is built.
            /// </summary>
            private readonly String name;
            /// <summary>
            /// Generated code for the assigned expression, kept so that Render can use it later.
            /// </summary>
            private readonly IRoundOperator inner;

            public BoundExpression(
                AssignmentNode x,
                SimulationCodeTypes CodeDom)
            {
                this.name = x.targetName;
                // The cast requires the generated object to implement IRoundOperator; otherwise an
                // InvalidCastException is thrown when the wrapper is built.
                this.inner = (IRoundOperator)x.expression.CreateExpression(
                    CodeDom);
            }

            public BoundExpression(
                AssignmentNode x,
                SimulationCodeTypes CodeDom,
                CodeExpression[] Indexes)
            {
                this.name = x.targetName;
                this.inner = (IRoundOperator)x.expression.CreateIndexedExpression(
                    CodeDom,
                    Indexes);
            }

            /// <summary>
            /// Combines the target name with the stored inner generator through
            /// MapDelegateGenerator, so each call to Render produces its result from that pair and
            /// the given CodeDom types.
            /// </summary>
            public virtual CodeExpression Render(
                SimulationCodeTypes CodeDom)
            {
                return MapDelegateGenerator.Generate(
                    CodeDom,
                    this.name,
                    this.inner);
            }
        }

        #endregion
    }
}
