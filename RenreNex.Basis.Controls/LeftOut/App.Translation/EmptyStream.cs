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
    /// This is the formal statement that returns an empty stream.
    /// </summary>
    public class EmptyStream: ComputationBase
    {
        private EvalContext SubexpressionEnvironmentValue;

        /// <summary>
        /// Initializes a new instance of the EmptyStream class.
        /// </summary>
        protected EmptyStream(EvalContext env): base()
        {
            SubexpressionEnvironmentValue = env;
        }

        /// <summary>
        /// Initializes a new instance of the EmptyStream class.
        /// </summary>
        public EmptyStream(): base()
        {
            SubexpressionEnvironmentValue = null;
        }

        /// <summary>
        /// Initialize a clone of the current expression.
        /// </summary>
        public override ExpressionNode CopyIntoSpace(EvalContext env)
        {
            // With no operands to translate, both copy methods only attach the context.
            return new EmptyStream(env);
        }

        /// <summary>
        /// Initialize the statement.
        /// </summary>
        public override ExpressionNode CopyWithSpace(EvalContext env)
        {
            return new EmptyStream(env);
        }
        
        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type or NotSupported.
        /// </summary>
        public override TypeRef BuildPureForm()
        {
            // The type is fixed, so the lenient and strict forms agree and neither can fail.
            return new TypeRef(ActionShape.EmptyStreamType);
        }

        /// <summary>
        /// Infer and return the type of the expression on the basis of the static analysis.
        /// If there is insufficient information to determine the type exactly, it returns
        /// the most general type.
        /// </summary>
        public override TypeRef BuildStrictForm()
        {
            return new TypeRef(ActionShape.EmptyStreamType);
        }
        
        /// <summary>
        /// Translate to F#.
        /// </summary>
        public override string RenderSimulation(string anno)
        {
            // No Bind is needed because nothing has to be evaluated before the empty stream is
            // returned.
            return "simulation.Return(TranslationOptionModule.EmptyStream())";
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateRunner()
        {
            return new EmptyStreamTarget();
        }

        /// <summary>
        /// Return an expression object that describes the monadic value.
        /// </summary>
        public override ValueExpression CreateRunnerWithArgs(System.CodeDom.CodeExpression[] dependencies)
        {
            // Dependencies are ignored because the empty stream reads nothing from the enclosing
            // space. The emit methods are empty for the same reason.
            return new EmptyStreamTarget();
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
            // Returns the shared empty-stream operand rather than a new computation.
            return Operand.EmptyStreamOperand;
        }

        /// <summary>
        /// Return a string representation of the expression.
        /// </summary>
        public override string ToString()
        {
            // Matches the source-language spelling of the empty stream.
            return "Stream.empty";
        }
        
        /// <summary>
        /// This is an Expression type specialized with a generator.
        /// </summary>
        private class EmptyStreamTarget: IEmptyStream, ValueExpression
        {
            /// <summary>
            /// Initialize a new instance.
            /// </summary>
            public EmptyStreamTarget()
            {
            }

            /// <summary>
            /// Return a C# expression that represents the empty stream value.
            /// </summary>
            public virtual System.CodeDom.CodeExpression StreamExpression()
            {
                // Every target builds its value through the same emitter; no per-instance state is
                // involved.
                return EmptyStreamEmitter.Build();
            }
        }
    }
}
