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
using Blocks;
using BlockComputations;
using StreamAndUnlinkExpressions;
using Translation;

namespace Exponential
{
    /// <summary>
    /// This is the formal expression that represents the Erlang block.
    /// </summary>
    public class ErlangInitCall: DoubleSpaceExpression
    {
        private Operand Arg1Value;
        private Operand Arg2Value;

        /// <summary>
        /// Initializes a new instance of the ErlangInitCall class.
        /// </summary>
        protected ErlangInitCall(EvalContext env, Operand arg1, Operand arg2, Operand arg3): base(env, arg3)
        {
            // The third argument is handed to the base class, which exposes it as Arg3Value. It
            // may be null.
            this.Arg1Value = arg1;
            this.Arg2Value = arg2;
        }
        
        /// <summary>
        /// Initializes a new instance of the ErlangInitCall class.
        /// </summary>
        public ErlangInitCall(Operand arg1, Operand arg2): base()
        {
            // The two-argument constructor leaves the third argument to the base class default.
            this.Arg1Value = arg1;
            this.Arg2Value = arg2;
        }

        /// <summary>
        /// Initializes a new instance of the ErlangInitCall class.
        /// </summary>
        public ErlangInitCall(Operand arg1, Operand arg2, Operand arg3): base(arg3)
        {
            this.Arg1Value = arg1;
            this.Arg2Value = arg2;
        }

        /// <summary>
        /// Initialize a clone of the current expression.
        /// </summary>
        public override ExpressionNode CopyIntoSpace(EvalContext env)
        {
            // The first two arguments use Translate, but the third uses TranslateDirect even in
            // this method.
            Operand arg1 = Arg1Value.Translate(env);
            Operand arg2 = Arg2Value.Translate(env);
            
            // A null third argument stays null; calling TranslateDirect on it would throw
            // NullReferenceException.
            if (Arg3Value == null)
            {                
                return new ErlangInitCall(env, arg1, arg2, null);
            }

            return new ErlangInitCall(env, arg1, arg2, Arg3Value.TranslateDirect(env));
        }

        /// <summary>
        /// Initialize the statement.
        /// </summary>
        public override ExpressionNode CopyWithSpace(EvalContext env)
        {
            Operand arg1 = Arg1Value.TranslateDirect(env);
            Operand arg2 = Arg2Value.TranslateDirect(env);
            
            // Same null handling as in CopyIntoSpace.
            if (Arg3Value == null)
            {
                return new ErlangInitCall(env, arg1, arg2, null);
            }
            
            return new ErlangInitCall(env, arg1, arg2, Arg3Value.TranslateDirect(env));
        }
        
        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type or NotSupported.
        /// </summary>
        public override TypeRef BuildPureForm()
        {
            // Lenient form: a non-scalar first argument returns NotSupported before the second is
            // inferred.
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

            // Once both arguments are scalar, the base class decides the resulting type.
            return base.BuildPureForm();
        }

        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type.
        /// </summary>
        public override TypeRef BuildStrictForm()
        {
            // Strict form checks the arguments in order; the first failure throws.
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

            return base.BuildStrictForm();
        }
        
        /// <summary>
        /// Translate to F#.
        /// </summary>
        public override string RenderSimulation(string anno)
        {
            // m1 and m2 must match the names used in GenerateExpr.
            return String.Format(
                "simulation.Bind({0}, function(m1) {{ return simulation.Bind({1}, function(m2) {{ return {2}; }}); }})",
                Arg1Value.TranslateToFSharp(anno), Arg2Value.TranslateToFSharp(anno), this.GenerateExpr());
        }

        private string GenerateExpr()
        {
            return "simulation.Return(TranslationOptionModule.Erlang(m1, m2))";
        }
        
        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateRunner()
        {
            return new ErlangInitTarget(this);
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateRunnerWithArgs(System.CodeDom.CodeExpression[] dependencies)
        {
            return new ErlangInitTarget(this, dependencies);
        }

        /// <summary>
        /// Add the CodeDOM declaration to the specified collection.
        /// </summary>
        public override void EmitMembers(System.CodeDom.CodeTypeMemberCollection collection, GenOptions state)
        {
            // All five emit steps delegate to ErlangInitEmitter, passing Arg3Value even when it is
            // null.
            ErlangInitEmitter.AddDeclaration(collection, state, EnvironmentValue, Arg1Value, Arg2Value, Arg3Value);
        }

        /// <summary>
        /// Add the CodeDOM initialization statements to the specified collection.
        /// </summary>
        public override void EmitStatements(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
            ErlangInitEmitter.AddInitialization(collection, state, EnvironmentValue, Arg1Value, Arg2Value, Arg3Value);
        }
        
        /// <summary>
        /// Add the CodeDOM update statements to the specified collection.
        /// </summary>
        public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection collection, GenOptions state, int case0)
        {
            ErlangInitEmitter.AddUpdate(collection, state, case0, EnvironmentValue, Arg1Value, Arg2Value, Arg3Value);
        }

        /// <summary>
        /// Add the CodeDOM source initialization statements to the specified collection.
        /// </summary>
        public override void EmitPrologue(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
            ErlangInitEmitter.AddProcessInitialization(collection, state, EnvironmentValue, Arg1Value, Arg2Value, Arg3Value);
        }
        
        /// <summary>
        /// Add the CodeDOM finalization statements to the specified collection.
        /// </summary>
        public override void EmitEpilogue(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
            ErlangInitEmitter.AddFinalization(collection, state, EnvironmentValue, Arg1Value, Arg2Value, Arg3Value);
        }

        /// <summary>
        /// Return the computation that the expression stands for.
        /// </summary>
        public override Operand ResolveComputation()
        {
            // A complete context wraps the distribution in ComputationLift; any other state
            // returns it bare.
            if (EnvironmentValue.IsComplete())
            {
                return new ComputationLift(new ErlangDistribution(Arg1Value, Arg2Value, Arg3Value));
            }

            return new ErlangDistribution(Arg1Value, Arg2Value, Arg3Value);
        }

        /// <summary>
        /// Return a string representation of the expression.
        /// </summary>
        public override string ToString()
        {
            // Examples with arguments x and y: a null context gives "erlang (x, y)". A complete
            // context with id 3 gives "init (erlang:3 (x, y))". A partial context shows its Param
            // id, and any other state gives "erlang:3 (x, y)".
            string s;
            if (Arg3Value != null)
            {
                s = "(" + Arg1Value?.ToString() + ", " + Arg2Value?.ToString() + ", " + Arg3Value?.ToString() + ")";
            }
            else
            {
                s = "(" + Arg1Value?.ToString() + ", " + Arg2Value?.ToString() + ")";
            }

            if (EnvironmentValue == null)
            {
                return "erlang " + s;
            }

            if (EnvironmentValue.IsComplete())
            {
                return "init (erlang:" + EnvironmentValue.Id().ToString() + " " + s + ")";
            }
            else if (EnvironmentValue.IsPartial())
            {
                return "erlang:" + EnvironmentValue.Param().Id().ToString() + " " + s;
            }
            else
            {
                return "erlang:" + EnvironmentValue.Id().ToString() + " " + s;
            }
        }

        /// <summary>
        /// This is an Expression type specialized with a generator.
        /// </summary>
        protected class ErlangInitTarget: CallFrameBase, ArgumentExpression, ValueExpression
        {
            private ErlangInitCall Expr;
            private System.CodeDom.CodeExpression[] Dependencies;

            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public ErlangInitTarget(ErlangInitCall expr): this(expr, null)
            {                
            }
            
            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public ErlangInitTarget(ErlangInitCall expr, System.CodeDom.CodeExpression[] dependecies): base()
            {
                this.Expr = expr;
                this.Dependencies = dependecies;
            }

            private bool HasDependencies()
            {
                // Dependencies count only when both given and the space has a parent. Every
                // accessor below uses this test to choose between the plain and the dependency
                // overloads.
                return Dependencies != null && Expr.EnvironmentValue.Space().Parent() != null;
            }
            
            /// <summary>
            /// Return a C# expression that represents the main value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression CallExpression()
            {
                if (!HasDependencies())
                {
                    return ErlangInitEmitter.GetCallExpression(Expr.EnvironmentValue);
                }
                return ErlangInitEmitter.GetCallExpression(Dependencies, Expr.EnvironmentValue);
            }

            /// <summary>
            /// Return a C# expression that represents the primary value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression PrimaryExpression()
            {
                if (!HasDependencies())
                {
                    return ErlangInitEmitter.GetPrimaryExpression(Expr.EnvironmentValue);
                }
                return ErlangInitEmitter.GetPrimaryExpression(Dependencies, Expr.EnvironmentValue);
            }

            /// <summary>
            /// Return a C# expression that represents the secondary value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression SecondaryExpression()
            {
                if (!HasDependencies())
                {
                    return ErlangInitEmitter.GetSecondaryExpression(Expr.EnvironmentValue);
                }
                return ErlangInitEmitter.GetSecondaryExpression(Dependencies, Expr.EnvironmentValue);
            }

            /// <summary>
            /// Return a C# expression that represents the stored value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression DefaultExpression()
            {
                if (!HasDependencies())
                {
                    return ErlangInitEmitter.GetDefaultExpression(Expr.EnvironmentValue);
                }
                return ErlangInitEmitter.GetDefaultExpression(Dependencies, Expr.EnvironmentValue);
            }
        }
    }
}
