using System.CodeDom;

using A;
using CodeExpressions;
using C;
using ExpressionTree;
using a;
using ExpressionSemantics;

#pragma warning disable 1591

namespace Translation.Expressions
{
    /// <summary>
    /// Same shape as SixArgStream. Typing, script text and bindings come from accu, and the
    /// remaining five contexts feed only Materialize.
    /// </summary>
    public class SixArgStreamAlt : StreamAndUnlinkExpressions.InvokeBase
    {
        readonly EvalContext accu;
        readonly EvalContext pipe;
        readonly EvalContext eval;
        readonly EvalContext prodGreater;
        readonly EvalContext prodLess;
        readonly EvalContext prodAccuArray;

        /// <summary>
        /// The parameters greater, less and accuArray become prodGreater, prodLess and
        /// prodAccuArray.
        /// </summary>
        public SixArgStreamAlt(EvalContext accu, EvalContext pipe, EvalContext eval, 
            EvalContext greater, EvalContext less, EvalContext accuArray)
        {
            this.accu = accu;
            this.pipe = pipe;
            this.eval = eval;
            this.prodGreater = greater;
            this.prodLess = less;
            this.prodAccuArray = accuArray;
        }

        public override ExpressionNode Instantiate (EvalContext filter)
        {
            // The link goes to accu's source, and the result wraps that source. This node itself
            // is not carried into the context.
            filter.Links ().Add (accu.Source ());
            return new ConstantBlocks.WrappedExpression (filter, (Operand) new App.Expressions.ExpressionWrapper (accu.Source ()));
        }

        public override ExpressionNode Reduce (EvalContext filter)
        {
            // Only the link to accu is recorded. The node is returned as it is, since nothing in
            // it depends on the context.
            filter.Links ().Add (accu);
            return this;
        }

        public override TypeRef InferValueType()
        {
            // Both inferences are delegated to accu, so any type error is reported by accu's
            // expression.
            return accu.Expression ().InferValueType();
        }

        public override TypeRef InferScalarType()
        {
            return accu.Expression ().InferScalarType();
        }

        /// <summary>
        /// Get the simulation source code.
        /// </summary>
        public override string ToSimulationCode (string format)
        {
            // Only accu contributes script text. The other contexts have no script form here.
            return accu.GenerateADL (format);
        }

        /// <summary>
        /// Return a binding.
        /// </summary>
        public override ValueExpression CreateBinding ()
        {
            // Every binding comes from accu. This class emits no CodeDOM members or statements
            // itself.
            return accu.Expression ().CreateBinding ();
        }

        /// <summary>
        /// Return a binding by taking into account the additional arguments.
        /// </summary>
        public override ValueExpression CreateBinding (CodeExpression[] args) 
        {
            return accu.Expression ().CreateBinding (args);
        }

        /// <summary>
        /// Generate the members.
        /// </summary>
        /// <param name="members">Where to add the members.</param>
        /// <param name="types">The generation options.</param>
        public override void EmitMembers (CodeTypeMemberCollection members, GenOptions types)
        {
        }

        /// <summary>
        /// Generate the code.
        /// </summary>
        /// <param name="statements">Where to add the statements.</param>
        /// <param name="types">The generation options.</param>
        public override void EmitStatements (CodeStatementCollection statements, GenOptions types)
        {
        }

        /// <summary>
        /// Generate the code.
        /// </summary>
        /// <param name="statements">Where to add the statements.</param>
        /// <param name="types">The generation options.</param>
        /// <param name="ind">The level of indentation.</param>
        public override void EmitStatementsAt (CodeStatementCollection statements, GenOptions types, int ind) 
        {
        }

        /// <summary>
        /// Generate the initialization nodes.
        /// </summary>
        /// <param name="statements">Where to add the statements.</param>
        /// <param name="types">The generation options.</param>
        public override void EmitInitialization (CodeStatementCollection statements, GenOptions types)
        {
        }

        /// <summary>
        /// Generate the finalization nodes.
        /// </summary>
        /// <param name="statements">Where to add the statements.</param>
        /// <param name="types">The generation options.</param>
        public override void EmitFinalization (CodeStatementCollection statements, GenOptions types)
        {
        }

        public override string ToString()
        {
            return "npv..";
        }

        /// <summary>
        /// Return the computation that the expression stands for.
        /// </summary>
        public override Operand Materialize()
        {
            // The operands go in the order pipe, eval, greater, less, accuArray, with accu
            // omitted. This order must match the NpvComputation constructor.
            return new App.Queueing.NpvComputation (
                ExpressionNode.ToOperand (pipe.Expression ()),
                ExpressionNode.ToOperand (eval.Expression ()),
                ExpressionNode.ToOperand (prodGreater.Expression ()),
                ExpressionNode.ToOperand (prodLess.Expression ()),
                ExpressionNode.ToOperand (prodAccuArray.Expression ()));
        }
    }
}
