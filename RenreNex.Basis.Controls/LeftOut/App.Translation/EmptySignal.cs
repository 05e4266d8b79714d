using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using c;
using d;
using Translation;

namespace App.Translation
{
    /// <summary>
    /// This is the formal statement that returns an empty signal.
    /// </summary>
    public class EmptySignal: ComputationBase
    {
        private EvalContext SubexpressionEnvironmentValue;

        /// <summary>
        /// Initializes a new instance of the EmptySignal class.
        /// </summary>
        protected EmptySignal(EvalContext env): base()
        {
            SubexpressionEnvironmentValue = env;
        }

        /// <summary>
        /// Initializes a new instance of the EmptySignal class.
        /// </summary>
        public EmptySignal(): base()
        {
            SubexpressionEnvironmentValue = null;
        }

        /// <summary>
        /// Initialize a clone of the current expression.
        /// </summary>
        public override ExpressionNode CopyIntoSpace(EvalContext env)
        {
            // With no operands to translate, both copy methods only attach the context.
            return new EmptySignal(env);
        }

        /// <summary>
        /// Initialize the statement.
        /// </summary>
        public override ExpressionNode CopyWithSpace(EvalContext env)
        {
            return new EmptySignal(env);
        }
        
        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type or NotSupported.
        /// </summary>
        public override TypeRef BuildPureForm()
        {
            // The type is fixed, so the lenient and strict forms agree and neither can fail.
            return new TypeRef(ActionShape.EmptySignalType);
        }

        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type.
        /// </summary>
        public override TypeRef BuildStrictForm()
        {
            return new TypeRef(ActionShape.EmptySignalType);
        }
        
        /// <summary>
        /// Translate to F#.
        /// </summary>
        public override string RenderSimulation(string anno)
        {
            // No Bind is needed because nothing has to be evaluated before the empty signal is
            // returned.
            return "simulation.Return(TranslationOptionModule.EmptySignal())";
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateRunner()
        {
            return new EmptySignalTarget();
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateRunnerWithArgs(System.CodeDom.CodeExpression[] dependencies)
        {
            // Dependencies are ignored because the empty signal reads nothing from the enclosing
            // space. The emit methods are empty for the same reason.
            return new EmptySignalTarget();
        }
        
        /// <summary>
        /// Add the CodeDOM declaration to the specified collection.
        /// </summary>
        public override void EmitMembers(System.CodeDom.CodeTypeMemberCollection collection, GenOptions state)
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
        public override void EmitPrologue(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
        }

        /// <summary>
        /// Add the CodeDOM finalization statements to the specified collection.
        /// </summary>
        public override void EmitEpilogue(System.CodeDom.CodeStatementCollection collection, GenOptions state)
        {
        }

        /// <summary>
        /// Return the computation that the statement stands for.
        /// </summary>
        public override Operand ResolveComputation()
        {
            // Returns the shared empty-signal operand rather than a new computation.
            return Operand.EmptySignalOperand;
        }

        /// <summary>
        /// Return a string representation of the expression.
        /// </summary>
        public override string ToString()
        {
            // Matches the source-language spelling of the empty signal.
            return "Signal.empty";
        }
        
        /// <summary>
        /// This is an Expression type specialized with a generator.
        /// </summary>
        private class EmptySignalTarget: IEmptySignal, ValueExpression
        {
            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public EmptySignalTarget()
            {
            }

            /// <summary>
            /// Return a C# expression that represents the empty signal value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression BuildEmptyExpression()
            {
                // Every target builds its value through the same emitter; no per-instance state is
                // involved.
                return EmptySignalEmitter.Build();
            }
        }
    }
}
