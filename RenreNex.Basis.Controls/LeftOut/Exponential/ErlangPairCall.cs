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
using BlockComputations;
using StreamAndUnlinkExpressions;
using Translation;

namespace Exponential
{
    /// <summary>
    /// This is the formal expression that represents the Erlang block.
    /// </summary>
    public class ErlangPairCall: SingleSpaceExpression
    {
        /// <summary>
        /// The context is held by the base class as EnvironmentValue.
        /// </summary>
        private Operand Arg1Value;
        private Operand Arg2Value;

        /// <summary>
        /// Initializes a new instance of the ErlangPairCall class.
        /// </summary>
        protected ErlangPairCall(EvalContext env, Operand arg1, Operand arg2): base(env)
        {
            Arg1Value = arg1;
            Arg2Value = arg2;
        }
        
        /// <summary>
        /// Initializes a new instance of the ErlangPairCall class.
        /// </summary>
        public ErlangPairCall(Operand arg1, Operand arg2): base()
        {
            Arg1Value = arg1;
            Arg2Value = arg2;
        }

        /// <summary>
        /// Initialize a clone of the current expression.
        /// </summary>
        public override ExpressionNode CopyIntoSpace(EvalContext env)
        {
            // Trace.Assert stays active whenever TRACE is defined, unlike Debug.Assert. Copying
            // into a space that is not a transact space is reported on every build that defines
            // it.
            System.Diagnostics.Trace.Assert(env.Space.IsTransactSpace(), "unit.Space.IsTransactSpace");
            // CopyIntoSpace uses Translate for the arguments, while CopyWithSpace uses
            // TranslateDirect.
            return new ErlangPairCall(env, Arg1Value.Translate(env), Arg2Value.Translate(env));
        }

        /// <summary>
        /// Initialize the statement.
        /// </summary>
        public override ExpressionNode CopyWithSpace(EvalContext env)
        {
            System.Diagnostics.Trace.Assert(env.Space.IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new ErlangPairCall(env, Arg1Value.TranslateDirect(env), Arg2Value.TranslateDirect(env));
        }
        
        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type or NotSupported.
        /// </summary>
        public override TypeRef BuildPureForm()
        {
            // Lenient form: a non-scalar first argument returns NotSupported before the second is
            // inferred at all.
            TypeRef t1 = Arg1Value.TypeInfer();
            if (!t1.IsScalar())
            {
                return TypeRef.NotSupported;
            }

            TypeRef t2 = Arg2Value.TypeInfer();
            if (!t2.IsScalar())
            {
                return TypeRef.NotSupported;
            }
            
            // Two scalar arguments always give IntDecrType.
            return new TypeRef(ActionShape.IntDecrType);
        }

        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type.
        /// </summary>
        public override TypeRef BuildStrictForm()
        {
            // Strict form checks the arguments in order. A non-scalar first argument throws before
            // the second is inferred.
            TypeRef t1 = Arg1Value.TypeInferStrong();
            if (!t1.IsScalar())
            {
                throw new CompilationError(Arg1Value, "The argument must be a scalar expression");
            }

            TypeRef t2 = Arg2Value.TypeInferStrong();
            if (!t2.IsScalar())
            {
                throw new CompilationError(Arg2Value, "The argument must be a scalar expression");
            }

            return new TypeRef(ActionShape.IntDecrType);
        }
                
        /// <summary>
        /// Translate to F#.
        /// </summary>
        public override string RenderSimulation(string anno)
        {
            // {2} is the text from GenerateExpr, which refers to a and b. Those names must match
            // the lambda parameters written here.
            return String.Format(
                "simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
                Arg1Value.TranslateToFSharp(anno), Arg2Value.TranslateToFSharp(anno), this.GenerateExpr());
        }

        private string GenerateExpr()
        {
            // Uses the lambda parameter names a and b bound in RenderSimulation.
            return "simulation.Return(TranslationOptionModule.ErlangBlockExpression(a, b))";
        }
        
        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateRunner()
        {
            return new ErlangPairTarget(this);
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateRunnerWithArgs(System.CodeDom.CodeExpression[] dependencies)
        {
            return new ErlangPairTarget(this, dependencies);
        }

        /// <summary>
        /// Add the CodeDOM declaration to the specified collection.
        /// </summary>
        public override void EmitMembers(System.CodeDom.CodeTypeMemberCollection collection, GenOptions state)
        {
            // All five emit steps delegate to ErlangPairEmitter with the same context and the
            // untranslated operands.
            ErlangPairEmitter.AddDeclaration(collection, state, EnvironmentValue, Arg1Value, Arg2Value);
        }

        /// <summary>
        /// Add the CodeDOM initialization statements to the specified collection.
        /// </summary>
        public override void EmitStatements(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
            ErlangPairEmitter.AddInitialization(collection, state, EnvironmentValue, Arg1Value, Arg2Value);
        }
        
        /// <summary>
        /// Add the CodeDOM update statements to the specified collection.
        /// </summary>
        public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection collection, GenOptions state, int case0)
        {
            ErlangPairEmitter.AddUpdate(collection, state, case0, EnvironmentValue, Arg1Value, Arg2Value);
        }

        /// <summary>
        /// Add the CodeDOM source initialization statements to the specified collection.
        /// </summary>
        public override void EmitPrologue(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
            ErlangPairEmitter.AddProcessInitialization(collection, state, EnvironmentValue, Arg1Value, Arg2Value);
        }
        
        /// <summary>
        /// Add the CodeDOM finalization statements to the specified collection.
        /// </summary>
        public override void EmitEpilogue(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
            ErlangPairEmitter.AddFinalization(collection, state, EnvironmentValue, Arg1Value, Arg2Value);
        }

        /// <summary>
        /// Return the computation that the expression stands for.
        /// </summary>
        public override Operand ResolveComputation()
        {
            // Resolves to a two-argument ErlangDistribution whatever the context state.
            return new ErlangDistribution(Arg1Value, Arg2Value);
        }

        /// <summary>
        /// Return a string representation of the expression.
        /// </summary>
        public override string ToString()
        {
            return "erlang(" + Arg1Value?.ToString() + ", " + Arg2Value?.ToString() + ")";
        }

        /// <summary>
        /// This is an Expression type specialized with a generator.
        /// </summary>
        protected class ErlangPairTarget: CallFrameBase, ArgumentExpression, ValueExpression
        {
            private ErlangPairCall Expr;
            private Operand NBlockExpr;
            private Operand PExpr;
            private System.CodeDom.CodeExpression[] Dependencies;

            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public ErlangPairTarget(ErlangPairCall expr): this(expr, null)
            {                
            }
            
            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public ErlangPairTarget(ErlangPairCall expr, System.CodeDom.CodeExpression[] dependecies): base()
            {
                this.Expr = expr;
                // Holds the raw operands, not their M-expressions; the emitter receives them as
                // they are.
                this.NBlockExpr = expr.Arg1Value;
                this.PExpr = expr.Arg2Value;
                this.Dependencies = dependecies;
            }

            private bool HasDependencies()
            {
                // Dependencies count only when both given and the space has a parent. At top level
                // the plain form is used even if dependencies were passed.
                return Dependencies != null && Expr.EnvironmentValue.Space().Parent() != null;
            }
            
            /// <summary>
            /// Return a C# expression that represents the value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression CallExpression()
            {
                // The call, primary and secondary expressions ignore Dependencies; only
                // DefaultExpression uses them.
                return ErlangPairEmitter.GetCallExpression(Expr.EnvironmentValue, this.NBlockExpr, this.PExpr);
            }

            /// <summary>
            /// Return a C# expression that represents the primary value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression PrimaryExpression()
            {
                return ErlangPairEmitter.GetPrimaryExpression(Expr.EnvironmentValue, this.NBlockExpr, this.PExpr);
            }

            /// <summary>
            /// Return a C# expression that represents the secondary value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression SecondaryExpression()
            {
                return ErlangPairEmitter.GetSecondaryExpression(Expr.EnvironmentValue, this.NBlockExpr, this.PExpr);
            }

            /// <summary>
            /// Return a C# expression that represents the stored value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression DefaultExpression()
            {
                if (!HasDependencies())
                {
                    return ErlangPairEmitter.GetDefaultExpression(Expr.EnvironmentValue);
                }
                return ErlangPairEmitter.GetDefaultExpression(Dependencies, Expr.EnvironmentValue);
            }
        }
    }
}
