using System;
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using c;
using d;
using ExpressionCompilation;
using F;
using Blocks;
using BlockComputations;
using Translation;

namespace App.Translation
{
    /// <summary>
    /// This is the formal statement that models the 'enter' operation.
    /// </summary>
    public class EnterBlock: ComputationBase
    {
        /// <summary>
        /// Null when built by the public constructor; ResolveComputation treats null like an
        /// incomplete context.
        /// </summary>
        private EvalContext SubexpressionEnvironmentValue;
        private Operand Arg1Value;
        private Operand Arg2Value;

        /// <summary>
        /// Initializes a new instance of the EnterBlock class.
        /// </summary>
        protected EnterBlock(EvalContext env, Operand arg1, Operand arg2): base()
        {
            SubexpressionEnvironmentValue = env;
            Arg1Value = arg1;
            Arg2Value = arg2;
        }
        
        /// <summary>
        /// Initializes a new instance of the EnterBlock class.
        /// </summary>
        public EnterBlock(Operand arg1, Operand arg2): base()
        {
            SubexpressionEnvironmentValue = null;
            Arg1Value = arg1;
            Arg2Value = arg2;
        }

        /// <summary>
        /// Initialize a clone of the current expression.
        /// </summary>
        public override ExpressionNode Generate(EvalContext env)
        {
            return new ForwardBuilder().Generate(env);
        }

        /// <summary>
        /// Initialize the statement.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext env)
        {
            // Both arguments are translated directly into the same context.
            return new EnterBlock(env, Arg1Value.TranslateDirect(env), Arg2Value.TranslateDirect(env));
        }
        
        /// <summary>
        /// Lenient form: the first argument must be any queue storage and the second a scalar.
        /// Otherwise the result is ComputationNothing.Shape.
        /// </summary>
        private ActionShape InferType(ActionShape x1, ActionShape x2)
        {
            if (ActionShape.IsAnyQueueStorage(x1) && ActionShape.IsScalar(x2))
            {
                return ActionShape.EnterType;
            }
            else
            {
                return ComputationNothing.Shape;
            }
        }

        /// <summary>
        /// Only one error is raised. A first argument that passes IsStorage puts the blame on the
        /// second argument; any other failure is reported on the first.
        /// </summary>
        private ActionShape InferTypeStrong(ActionShape x1, ActionShape x2)
        {
            if (ActionShape.IsAnyQueueStorage(x1) && ActionShape.IsScalar(x2))
            {
                return ActionShape.EnterType;
            }
            else if (ActionShape.IsStorage(x1))
            {
                throw new CompilationError(Arg2Value, "Expected the second argument to be an integer decrement");
            }
            else
            {
                throw new CompilationError(Arg1Value, "Expected the first argument to be a storage");
            }
        }
        
        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type or NotSupported.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            return new TypeRef(this.InferType(Arg1Value.TypeInfer().Simplify(), Arg2Value.TypeInfer().Simplify()));
        }

        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type.
        /// </summary>
        public override TypeRef ResolveSourceEntity()
        {
            return new TypeRef(this.InferTypeStrong(Arg1Value.TypeInferStrong().Simplify(), Arg2Value.TypeInferStrong().Simplify()));
        }
                
        /// <summary>
        /// Translate to F#.
        /// </summary>
        public override string BuildBindScript(string anno)
        {
            // The storage is bound before the count, so s is evaluated first. The lambda names s
            // and n must match the names used in the inner EnterBlock call.
            return String.Format(
                "simulation.Bind({0}, function(s) {{\n  return simulation.Bind({1}, function(n) {{\n    return simulation.Return (TranslationOptionModule.EnterBlock(s, n));\n  }})\n}})",
                Arg1Value.TranslateToFSharp(anno), Arg2Value.TranslateToFSharp(anno));
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new EnterBlockTarget(this);
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateExpression(System.CodeDom.CodeExpression[] dependencies)
        {
            return new EnterBlockTarget(this, dependencies);
        }
        
        /// <summary>
        /// Add the CodeDOM declaration to the specified collection.
        /// </summary>
        public override void EmitTypeMembers(System.CodeDom.CodeTypeMemberCollection collection, GenOptions state)
        {
        }

        /// <summary>
        /// Add the CodeDOM initialization statements to the specified collection.
        /// </summary>
        public override void EmitStatements(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
        }

        /// <summary>
        /// Add the CodeDOM update statements to the specified collection.
        /// </summary>
        public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection collection, GenOptions state, int case0)
        {
        }

        /// <summary>
        /// Add the CodeDOM source initialization statements to the specified collection.
        /// </summary>
        public override void EmitDeclarations(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
        }

        /// <summary>
        /// Add the CodeDOM finalization statements to the specified collection.
        /// </summary>
        public override void EmitPostStatements(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
        }

        /// <summary>
        /// Return the computation that the statement stands for.
        /// </summary>
        public override Operand ResolveBlock()
        {
            // A missing or incomplete context keeps both arguments in a BlockComputation. A
            // complete context resolves to IdentityBlock, and both arguments are dropped.
            if ((SubexpressionEnvironmentValue == null) || !SubexpressionEnvironmentValue.IsComplete())
            {
                return new BlockComputation(Arg1Value, Arg2Value);
            }
            else
            {
                return new IdentityBlock();
            }
        }
        
        /// <summary>
        /// Return a string representation of the expression.
        /// </summary>
        public override string ToString()
        {
            // The null-conditionals keep ToString working with missing arguments.
            return "Block.enter(" + Arg1Value?.ToString() + ", " + Arg2Value?.ToString() + ")";
        }

        /// <summary>
        /// This is an Expression type specialized with a generator.
        /// </summary>
        protected class EnterBlockTarget: CountExpressionBase, ValueExpression
        {
            private IBlockStart S1Expr;
            private ArgumentExpression S2Expr;

            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public EnterBlockTarget(EnterBlock expr)
            {
                // The first argument must translate to an IBlockStart and the second to an
                // ArgumentExpression. Otherwise construction throws InvalidCastException.
                this.S1Expr = (IBlockStart)expr.Arg1Value.TranslateToMExpression();
                this.S2Expr = (ArgumentExpression)expr.Arg2Value.TranslateToMExpression();
            }
            
            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public EnterBlockTarget(EnterBlock expr, System.CodeDom.CodeExpression[] dependecies)
            {
                // The same dependencies are passed to both arguments, so they resolve in the same
                // enclosing space.
                this.S1Expr = (IBlockStart)expr.Arg1Value.TranslateToMExpression(dependecies);
                this.S2Expr = (ArgumentExpression)expr.Arg2Value.TranslateToMExpression(dependecies);
            }
            
            /// <summary>
            /// Return a C# expression that represents the main value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression EnterExpression()
            {
                // The emitter receives the translated M-expressions, not the raw operands.
                return EnterBlockEmitter.Build(this.S1Expr, this.S2Expr);
            }
        }
    }
}
