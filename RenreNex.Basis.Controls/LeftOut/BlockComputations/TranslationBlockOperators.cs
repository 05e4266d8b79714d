/*
 * Translates two block-simulation operators into several target forms: running a generator into a
 * block chain, and reading the current run count. The forms are context-bound nodes from Generate
 * and GenerateChained, inferred and checked result shapes, a simulation Bind script, CodeDom value
 * expressions and block operands. Each Generate variant returns a new node that stores the
 * EvalContext it was translated in, and ResolveBlock later reads that context to decide on
 * constant lifting. Shape resolution has two modes: the pure path reports a mismatch as
 * ComputationNothing.Value, while the strict path throws CompilationError at the operand at fault.
 * Every CodeDom emission hook in both classes has an empty body, so code comes only from the
 * nested expression classes.
 */
using System.CodeDom;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using B;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using D;
using F;
using Translation;
using App.Expressions;
using Blocks;

namespace BlockComputations
{
    /// <summary>
    /// Represents an operator that runs the generator block
    /// with the specified block chain.
    /// </summary>
    public class RunGeneratorComputation : ComputationBase
    {
        /// <summary>
        /// Null for nodes built from source; only the protected constructor, reached through
        /// Generate or GenerateChained, sets it, and ResolveBlock treats null as a non-constant
        /// context.
        /// </summary>
        private EvalContext context;
        private Operand generator;
        private Operand block;

        /// <summary>
        /// Used by both Generate methods to pair already translated operands with the unit they
        /// were translated in; the node being translated is left unchanged.
        /// </summary>
        protected RunGeneratorComputation(EvalContext context, Operand generator, Operand block)
        {
            this.context = context;
            this.generator = generator;
            this.block = block;
        }

        /// <summary>
        /// Create a new operator with two arguments.
        /// </summary>
        public RunGeneratorComputation(Operand generator, Operand block)
        {
            this.context = null;
            this.generator = generator;
            this.block = block;
        }

        /// <summary>
        /// Translates both operands with Translate, whereas GenerateChained uses TranslateDirect;
        /// either way a fresh node bound to the unit is returned.
        /// </summary>
        public override ExpressionNode Generate(EvalContext unit)
        {
            return new RunGeneratorComputation(unit, generator.Translate(unit), block.Translate(unit));
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new RunGeneratorComputation(unit, generator.TranslateDirect(unit), block.TranslateDirect(unit));
        }

        /// <summary>
        /// Pure-mode kind check that never throws: each of the four pairings of int and double
        /// transacts yields Process. For example, an int-transact generator feeding a
        /// double-transact chain still gives Process. Any other kind on either side gives
        /// ComputationNothing.Value.
        /// </summary>
        private ActionShape InferKinds(ProcessKind generatorKind, ProcessKind blockKind)
        {
            if (ProcessKind.IsIntTransact(generatorKind))
            {
                if (ProcessKind.IsIntTransact(blockKind))
                {
                    return ActionShape.Process;
                }
                if (ProcessKind.IsDoubleTransact(blockKind))
                {
                    return ActionShape.Process;
                }
                return ComputationNothing.Value;
            }
            if (ProcessKind.IsDoubleTransact(generatorKind))
            {
                if (ProcessKind.IsIntTransact(blockKind))
                {
                    return ActionShape.Process;
                }
                if (ProcessKind.IsDoubleTransact(blockKind))
                {
                    return ActionShape.Process;
                }
                return ComputationNothing.Value;
            }
            return ComputationNothing.Value;
        }

        /// <summary>
        /// Strict counterpart of InferKinds with the same four accepted pairings. An unknown block
        /// kind under a known generator kind throws against block, and an unknown generator kind
        /// throws against generator, so the error points at the operand that failed.
        /// </summary>
        private ActionShape CheckKinds(ProcessKind generatorKind, ProcessKind blockKind)
        {
            if (ProcessKind.IsIntTransact(generatorKind))
            {
                if (ProcessKind.IsIntTransact(blockKind))
                {
                    return ActionShape.Process;
                }
                if (ProcessKind.IsDoubleTransact(blockKind))
                {
                    return ActionShape.Process;
                }
                throw new CompilationError(block, "Unknown type of transacts");
            }
            if (ProcessKind.IsDoubleTransact(generatorKind))
            {
                if (ProcessKind.IsIntTransact(blockKind))
                {
                    return ActionShape.Process;
                }
                if (ProcessKind.IsDoubleTransact(blockKind))
                {
                    return ActionShape.Process;
                }
                throw new CompilationError(block, "Unknown type of transacts");
            }
            throw new CompilationError(generator, "Unknown type of transacts");
        }

        /// <summary>
        /// The generator must have a generator shape and the block a block-chain shape before their
        /// kinds are compared; otherwise the result is ComputationNothing.Value.
        /// </summary>
        private ActionShape InferShape(ActionShape generatorShape, ActionShape blockShape)
        {
            if (ActionShape.IsGenerator(generatorShape) && ActionShape.IsBlockChain(blockShape))
            {
                return InferKinds(generatorShape.GetKind(), blockShape.GetKind());
            }
            return ComputationNothing.Value;
        }

        /// <summary>
        /// The order of tests decides which operand is blamed. If the generator shape is valid, the
        /// block is reported; otherwise the generator is reported, even when the block is also
        /// wrong.
        /// </summary>
        private ActionShape CheckShape(ActionShape generatorShape, ActionShape blockShape)
        {
            if (ActionShape.IsGenerator(generatorShape) && ActionShape.IsBlockChain(blockShape))
            {
                return CheckKinds(generatorShape.GetKind(), blockShape.GetKind());
            }
            if (ActionShape.IsGenerator(generatorShape))
            {
                throw new CompilationError(block, "Expected a block chain computation");
            }
            throw new CompilationError(generator, "Expected a generator block computation");
        }

        public override TypeRef ResolveTargetEntity()
        {
            // Uses the pure forms and InferShape, so an unsupported pairing comes back as a
            // TypeRef wrapping ComputationNothing.Value rather than an exception.
            return new TypeRef(InferShape(generator.BuildPureForm().GetShape(), block.BuildPureForm().GetShape()));
        }

        public override TypeRef ResolveSourceEntity()
        {
            // Uses the strict forms and CheckShape, so this is where invalid operands raise
            // CompilationError.
            return new TypeRef(CheckShape(generator.BuildStrictForm().GetShape(), block.BuildStrictForm().GetShape()));
        }

        public override string BuildBindScript(string udtRef)
        {
            // Emits nested Bind calls: the generator's value is bound to g, then the block's to b,
            // and RunGeneratorBlock(g, b) is wrapped in Return. The doubled braces are format
            // escapes for single braces in the script, and both operands render against the same
            // udtRef.
            return string.Format("simulation.Bind({0}, function(g) {{\n  return simulation.Bind({1}, function(b) {{\n    return simulation.Return (TranslationOptionModule.RunGeneratorBlock(g, b));\n  }})\n}})",
                generator.Render(udtRef), block.Render(udtRef));
        }

        public override ValueExpression CreateExpression()
        {
            return new RunGeneratorExpression(this);
        }

        public override ValueExpression CreateExpression(CodeExpression[] args)
        {
            return new RunGeneratorExpression(this, args);
        }

        /// <summary>
        /// Adds no type members; like the other four emission hooks in this class, it leaves the
        /// collection unchanged.
        /// </summary>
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
        /// With no context or a non-constant one, RunBlock gets the operands as they are. With a
        /// constant context, each operand is wrapped in ConstantPlan and the resulting RunBlock in
        /// ComputationLift.
        /// </summary>
        public override Operand ResolveBlock()
        {
            if (context == null || !context.IsConstant())
            {
                return new RunBlock(generator, block);
            }
            return new ComputationLift(new RunBlock(new ConstantPlan(generator), new ConstantPlan(block)));
        }

        public override string ToString()
        {
            // The null-conditional calls keep ToString usable on partly built nodes, because
            // string.Concat treats a null entry as empty; a missing generator prints as "Block.run
            // (, b)".
            return string.Concat(new string[] { "Block.run (", generator?.ToString(), ", ", block?.ToString(), ")" });
        }

        #region Instance expression

        /// <summary>
        /// Builds both runners eagerly in its constructors. The casts require the generator's
        /// runner to be a GeneratorSourceInput and the block's to be a CountExpressionBase; any
        /// other runner type fails with InvalidCastException at construction.
        /// </summary>
        protected class RunGeneratorExpression : IExpressionSource, ValueExpression
        {
            private GeneratorSourceInput generatorSource;
            private CountExpressionBase blockSource;

            /// <summary>
            /// Create a new generator with the specified expression.
            /// </summary>
            public RunGeneratorExpression(RunGeneratorComputation computation)
            {
                generatorSource = (GeneratorSourceInput)computation.generator.CreateRunner();
                blockSource = (CountExpressionBase)computation.block.CreateRunner();
            }

            /// <summary>
            /// Create a new generator with the specified expression,
            /// such as function arguments.
            /// </summary>
            public RunGeneratorExpression(RunGeneratorComputation computation, CodeExpression[] args)
            {
                // The same argument array goes to both operands, so generator and block see
                // identical arguments.
                generatorSource = (GeneratorSourceInput)computation.generator.CreateRunnerWithArgs(args);
                blockSource = (CountExpressionBase)computation.block.CreateRunnerWithArgs(args);
            }

            public virtual CodeExpression BuildRunExpression()
            {
                // Combines the two runners prepared in the constructor; repeated calls reuse them
                // rather than asking the operands again.
                return RunGeneratorGenerator.BuildRunExpression(generatorSource, blockSource);
            }
        }

        #endregion Instance expression
    }

    /// <summary>
    /// Represents an operator that returns the current simulation run count.
    /// </summary>
    public class RunCountComputation : ComputationBase
    {
        /// <summary>
        /// Null for a node built by the public constructor; Generate and GenerateChained set it,
        /// and it is handed unchanged to RunCountExpression.
        /// </summary>
        private EvalContext context;

        public RunCountComputation()
        {
            this.context = null;
        }

        private RunCountComputation(EvalContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// The operator has no operands, so Generate and GenerateChained do the same thing: rebind
        /// a fresh node to the unit.
        /// </summary>
        public override ExpressionNode Generate(EvalContext unit)
        {
            return new RunCountComputation(unit);
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new RunCountComputation(unit);
        }

        public override TypeRef ResolveTargetEntity()
        {
            // The shape is Int in both the pure and the strict mode, so this operator can never
            // fail shape checking.
            return new TypeRef(ActionShape.Int);
        }

        public override TypeRef ResolveSourceEntity()
        {
            return new TypeRef(ActionShape.Int);
        }

        public override string BuildBindScript(string udtRef)
        {
            // The script is a fixed string; udtRef is not used because there is no operand to
            // bind.
            return "simulation.Return(TranslationOptionModule.RunCount())";
        }

        public override ValueExpression CreateExpression()
        {
            return new RunCountExpression(context);
        }

        public override ValueExpression CreateExpression(CodeExpression[] args)
        {
            // With no operand to receive them, the arguments go unused and the result matches the
            // parameterless overload.
            return new RunCountExpression(context);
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

        public override string ToString()
        {
            return "runCount";
        }

        public override Operand ResolveBlock()
        {
            // Unlike the generator operator, no constant lifting is applied; the same
            // RunCountBlock is returned whatever the context.
            return new RunCountBlock();
        }

        #region Instance expression

        /// <summary>
        /// Offers three views of the same BuildRunCount result: the raw value, the value wrapped by
        /// Moments.Wrap, and the value wrapped as a statement by Moments.WrapStatement. The stored
        /// context may be null when the node was never bound.
        /// </summary>
        protected class RunCountExpression : ArgumentExpression, ValueExpression
        {
            private global::ExpressionSemantics.EvalContext Context;
            /// <summary>
            /// Create a new generator within the specified context.
            /// </summary>
            public RunCountExpression(EvalContext context)
            {
                this.Context = context;
            }

            public virtual CodeExpression BuildRunCountExpression()
            {
                return Moments.Wrap(RunCountGenerator.BuildRunCount(this.Context));
            }

            public virtual CodeExpression BuildRunCountValue()
            {
                return RunCountGenerator.BuildRunCount(this.Context);
            }

            public virtual CodeExpression BuildRunCountStatement()
            {
                return Moments.WrapStatement(RunCountGenerator.BuildRunCount(this.Context));
            }
        }

        #endregion Instance expression
    }
}
