/*
 * Translates the facility operators that release a resource from a facility or return it. The two
 * classes share the same structure: GenerateChained binds a TranslateDirect-translated operand to
 * the unit, and shape resolution accepts only a facility of int or double transacts, answering
 * with the Block shape. The Bind script passes the rendered operand to ReleaseBlock or
 * ReturnBlock. ResolveBlock picks a real block operand or IdentityBlock depending on whether the
 * bound context is constant. Generate does not produce a node of the same class; it hands the unit
 * to a new ForwardBuilder.
 */
using System.CodeDom;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using D;
using Translation;
using App.Expressions;
using Blocks;

namespace BlockComputations
{
    /// <summary>
    /// Represents an operator that releases the resource from the facility.
    /// </summary>
    public class ReleaseBlockComputation : ComputationBase
    {
        /// <summary>
        /// Null for nodes built from source; set only by the protected constructor, which
        /// GenerateChained calls, and read by ResolveBlock.
        /// </summary>
        private EvalContext context;
        private Operand operand;

        protected ReleaseBlockComputation(EvalContext context, Operand operand)
        {
            this.context = context;
            this.operand = operand;
        }

        /// <summary>
        /// Create a new operator with the argument.
        /// </summary>
        public ReleaseBlockComputation(Operand operand)
        {
            this.context = null;
            this.operand = operand;
        }

        public override ExpressionNode Generate(EvalContext unit)
        {
            // Ignores this node's operand and returns whatever a fresh ForwardBuilder generates
            // for the unit; only GenerateChained yields a ReleaseBlockComputation that keeps the
            // operand.
            return new ForwardBuilder().Generate(unit);
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new ReleaseBlockComputation(unit, operand.TranslateDirect(unit));
        }

        /// <summary>
        /// Pure mode: a facility shape whose kind is int or double transacts gives Block. For
        /// example, a facility of double transacts gives Block, while a non-facility or a facility
        /// of another kind gives ComputationNothing.Value.
        /// </summary>
        private ActionShape InferShape(ActionShape shape)
        {
            if (ActionShape.IsFacility(shape))
            {
                if (ProcessKind.IsIntTransact(shape.GetKind()) || ProcessKind.IsDoubleTransact(shape.GetKind()))
                {
                    return ActionShape.Block;
                }
            }
            return ComputationNothing.Value;
        }

        /// <summary>
        /// Strict mode with the same accepted cases; both failure paths, a non-facility and a
        /// facility of the wrong kind, fall through to one CompilationError against the operand.
        /// </summary>
        private ActionShape CheckShape(ActionShape shape)
        {
            if (ActionShape.IsFacility(shape))
            {
                if (ProcessKind.IsIntTransact(shape.GetKind()) || ProcessKind.IsDoubleTransact(shape.GetKind()))
                {
                    return ActionShape.Block;
                }
            }
            throw new CompilationError(operand, "Expected the facility entity");
        }

        public override TypeRef ResolveTargetEntity()
        {
            return new TypeRef(InferShape(operand.BuildPureForm().GetShape()));
        }

        public override TypeRef ResolveSourceEntity()
        {
            // The strict form of the operand is used here, so invalid input throws, while
            // ResolveTargetEntity above uses the pure form and never throws from this class.
            return new TypeRef(CheckShape(operand.BuildStrictForm().GetShape()));
        }

        public override string BuildBindScript(string udtRef)
        {
            // Binds the operand's value to r and returns ReleaseBlock(r) through Return; the
            // doubled braces appear as single braces in the script.
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReleaseBlock(r));\n}})",
                operand.Render(udtRef));
        }

        public override ValueExpression CreateExpression()
        {
            return new ReleaseBlockExpression(this);
        }

        public override ValueExpression CreateExpression(CodeExpression[] args)
        {
            return new ReleaseBlockExpression(this, args);
        }

        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection cmnds, GenOptions options, int splitIndex)
        {
        }

        public override void EmitDeclarations(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override void EmitPostStatements(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        /// <summary>
        /// A null or non-constant context yields BlockRelease over the operand; a constant context
        /// replaces it with IdentityBlock, so the operand does not appear in the block form at all.
        /// </summary>
        public override Operand ResolveBlock()
        {
            if (context == null || !context.IsConstant())
            {
                return new BlockRelease(operand);
            }
            return new IdentityBlock();
        }

        public override string ToString()
        {
            // A null operand prints as "Block.release()", because string.Concat treats null as
            // empty.
            return string.Concat("Block.release(", operand?.ToString(), ")");
        }

        #region Instance expression

        /// <summary>
        /// The constructors store the operand's runner in the inherited Source, which must be a
        /// BlockSourceInput or the cast throws InvalidCastException.
        /// </summary>
        protected class ReleaseBlockExpression : CountExpressionBase, ValueExpression
        {
            /// <summary>
            /// Create a new generator with the specified expression.
            /// </summary>
            public ReleaseBlockExpression(ReleaseBlockComputation computation)
            {
                this.Source = (BlockSourceInput)computation.operand.CreateRunner();
            }

            /// <summary>
            /// Create a new generator with the specified expression,
            /// such as function arguments.
            /// </summary>
            public ReleaseBlockExpression(ReleaseBlockComputation computation, CodeExpression[] args)
            {
                this.Source = (BlockSourceInput)computation.operand.CreateRunnerWithArgs(args);
            }

            public virtual CodeExpression BuildReleaseExpression()
            {
                // Builds the release from the runner captured at construction, not from the
                // operand.
                return ReleaseGenerator.BuildReleaseExpression(this.Source);
            }
        }

        #endregion Instance expression
    }

    /// <summary>
    /// Represents an operator that returns the resource to the facility.
    /// </summary>
    public class ReturnBlockComputation : ComputationBase
    {
        /// <summary>
        /// Same role as in ReleaseBlockComputation: null until GenerateChained binds a node to a
        /// unit, and consulted only by ResolveBlock.
        /// </summary>
        private EvalContext context;
        private Operand operand;

        protected ReturnBlockComputation(EvalContext context, Operand operand)
        {
            this.context = context;
            this.operand = operand;
        }

        /// <summary>
        /// Create a new operator with the argument.
        /// </summary>
        public ReturnBlockComputation(Operand operand)
        {
            this.context = null;
            this.operand = operand;
        }

        public override ExpressionNode Generate(EvalContext unit)
        {
            // As with release, Generate drops the operand and delegates to a new ForwardBuilder;
            // GenerateChained alone keeps a ReturnBlockComputation.
            return new ForwardBuilder().Generate(unit);
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new ReturnBlockComputation(unit, operand.TranslateDirect(unit));
        }

        /// <summary>
        /// Accepts the same shapes as the release operator: a facility of int or double transacts
        /// maps to Block, anything else to ComputationNothing.Value.
        /// </summary>
        private ActionShape InferShape(ActionShape shape)
        {
            if (ActionShape.IsFacility(shape))
            {
                if (ProcessKind.IsIntTransact(shape.GetKind()) || ProcessKind.IsDoubleTransact(shape.GetKind()))
                {
                    return ActionShape.Block;
                }
            }
            return ComputationNothing.Value;
        }

        /// <summary>
        /// Throws one CompilationError against the operand for both a non-facility shape and a
        /// facility of an unsupported kind.
        /// </summary>
        private ActionShape CheckShape(ActionShape shape)
        {
            if (ActionShape.IsFacility(shape))
            {
                if (ProcessKind.IsIntTransact(shape.GetKind()) || ProcessKind.IsDoubleTransact(shape.GetKind()))
                {
                    return ActionShape.Block;
                }
            }
            throw new CompilationError(operand, "Expected the facility entity");
        }

        public override TypeRef ResolveTargetEntity()
        {
            return new TypeRef(InferShape(operand.BuildPureForm().GetShape()));
        }

        public override TypeRef ResolveSourceEntity()
        {
            return new TypeRef(CheckShape(operand.BuildStrictForm().GetShape()));
        }

        public override string BuildBindScript(string udtRef)
        {
            // Same script as release except for the module function: the operand's value is bound
            // to r and ReturnBlock(r) is wrapped in Return.
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReturnBlock(r));\n}})",
                operand.Render(udtRef));
        }

        public override ValueExpression CreateExpression()
        {
            return new ReturnBlockExpression(this);
        }

        public override ValueExpression CreateExpression(CodeExpression[] args)
        {
            return new ReturnBlockExpression(this, args);
        }

        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection cmnds, GenOptions options, int splitIndex)
        {
        }

        public override void EmitDeclarations(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override void EmitPostStatements(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        /// <summary>
        /// A constant context gives IdentityBlock instead of ReturnBlock, matching the release
        /// operator's rule.
        /// </summary>
        public override Operand ResolveBlock()
        {
            if (context == null || !context.IsConstant())
            {
                return new ReturnBlock(operand);
            }
            return new IdentityBlock();
        }

        public override string ToString()
        {
            return string.Concat("Block.return(", operand?.ToString(), ")");
        }

        #region Instance expression

        /// <summary>
        /// Stores the operand's runner in Source with a BlockSourceInput cast, so an operand with a
        /// different runner type fails at construction, not at build time.
        /// </summary>
        protected class ReturnBlockExpression : CountExpressionBase, ValueExpression
        {
            /// <summary>
            /// Create a new generator with the specified expression.
            /// </summary>
            public ReturnBlockExpression(ReturnBlockComputation computation)
            {
                this.Source = (BlockSourceInput)computation.operand.CreateRunner();
            }

            /// <summary>
            /// Create a new generator with the specified expression,
            /// such as function arguments.
            /// </summary>
            public ReturnBlockExpression(ReturnBlockComputation computation, CodeExpression[] args)
            {
                this.Source = (BlockSourceInput)computation.operand.CreateRunnerWithArgs(args);
            }

            public virtual CodeExpression BuildReturnExpression()
            {
                // Uses the runner captured by the constructor; the argument-taking constructor has
                // already applied args when creating it.
                return ReturnGenerator.BuildReturnExpression(this.Source);
            }
        }

        #endregion Instance expression
    }
}
