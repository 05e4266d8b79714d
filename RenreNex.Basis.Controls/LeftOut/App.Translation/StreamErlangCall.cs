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
using Translation;

namespace App.Translation
{
    /// <summary>
    /// This is the formal statement that implements the Erlang block process.
    /// </summary>
    public class StreamErlangCall: ComputationBase
    {
        /// <summary>
        /// Null when built by the public constructor; ResolveComputation treats null like an
        /// incomplete context.
        /// </summary>
        private EvalContext SubexpressionEnvironmentValue;
        private Operand Arg1Value;
        private Operand Arg2Value;

        /// <summary>
        /// Initializes a new instance of the StreamErlangCall class.
        /// </summary>
        protected StreamErlangCall(EvalContext env, Operand arg1, Operand arg2): base()
        {
            SubexpressionEnvironmentValue = env;
            Arg1Value = arg1;
            Arg2Value = arg2;
        }
        
        /// <summary>
        /// Initializes a new instance of the StreamErlangCall class.
        /// </summary>
        public StreamErlangCall(Operand arg1, Operand arg2): base()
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
            return new EmptyStream().CopyIntoSpace(env);
        }

        /// <summary>
        /// Initialize the statement.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext env)
        {
            // Both arguments are translated directly into the same context.
            return new StreamErlangCall(env, Arg1Value.TranslateDirect(env), Arg2Value.TranslateDirect(env));
        }
        
        /// <summary>
        /// Lenient form: both arguments must be scalars, and the result is EmptyStreamType.
        /// Otherwise the result is ComputationNothing.Shape.
        /// </summary>
        private ActionShape InferType(ActionShape m1, ActionShape m2)
        {
            if (ActionShape.IsScalar(m1) && ActionShape.IsScalar(m2))
            {
                return ActionShape.EmptyStreamType;
            }
            else
            {
                return ComputationNothing.Shape;
            }
        }

        /// <summary>
        /// Only one error is raised. A scalar first argument puts the blame on the second;
        /// otherwise the first is blamed, even when the second is also wrong.
        /// </summary>
        private ActionShape InferTypeStrong(ActionShape m1, ActionShape m2)
        {
            if (ActionShape.IsScalar(m1) && ActionShape.IsScalar(m2))
            {
                return ActionShape.EmptyStreamType;
            }
            else if (ActionShape.IsScalar(m1))
            {
                throw new CompilationError(Arg2Value, "Expected the second argument to be a scalar expression");
            }
            else
            {
                throw new CompilationError(Arg1Value, "Expected the first argument to be a scalar expression");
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
            // m1 is bound before m2, so the first argument is evaluated first. The names must
            // match those passed to ErlangStream.
            return String.Format(
                "simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Return (TranslationOptionModule.ErlangStream(m1, m2));\n  }})\n}})",
                Arg1Value.TranslateToFSharp(anno), Arg2Value.TranslateToFSharp(anno));
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new StreamErlangTarget(this);
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateExpression(System.CodeDom.CodeExpression[] dependencies)
        {
            return new StreamErlangTarget(this, dependencies);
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
            if ((SubexpressionEnvironmentValue == null) || !SubexpressionEnvironmentValue.IsComplete())
            {
                // A missing or incomplete context keeps both arguments in a StreamComputation.
                return new StreamComputation(Arg1Value, Arg2Value);
            }
            else
            {
                // The global::F qualifier selects the F namespace type, not the EmptyStream
                // statement class declared in App.Translation.
                return new global::F.EmptyStream();
            }
        }

        /// <summary>
        /// Return a string representation of the expression.
        /// </summary>
        public override string ToString()
        {
            return "Stream.erlang(" + Arg1Value?.ToString() + ", " + Arg2Value?.ToString() + ")";
        }

        /// <summary>
        /// This is an Expression type specialized with a generator.
        /// </summary>
        protected class StreamErlangTarget: IEmptyStream, ValueExpression
        {
            private ArgumentExpression NBlockExpr;
            private ArgumentExpression PExpr;

            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public StreamErlangTarget(StreamErlangCall expr)
            {
                // Both arguments must translate to ArgumentExpression, or construction throws
                // InvalidCastException.
                this.NBlockExpr = (ArgumentExpression)expr.Arg1Value.TranslateToMExpression();
                this.PExpr = (ArgumentExpression)expr.Arg2Value.TranslateToMExpression();
            }
            
            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public StreamErlangTarget(StreamErlangCall expr, System.CodeDom.CodeExpression[] dependecies)
            {
                // The same dependencies are passed to both arguments.
                this.NBlockExpr = (ArgumentExpression)expr.Arg1Value.TranslateToMExpression(dependecies);
                this.PExpr = (ArgumentExpression)expr.Arg2Value.TranslateToMExpression(dependecies);
            }
            
            /// <summary>
            /// Return a C# expression that represents the main value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression StreamExpression()
            {
                // The first argument contributes its call expression and the second its primary
                // expression.
                return StreamErlangEmitter.Build(this.NBlockExpr.CallExpression(), this.PExpr.PrimaryExpression());
            }
        }
    }
}
