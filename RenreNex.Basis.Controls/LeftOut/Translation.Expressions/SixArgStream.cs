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
    /// Typing, script text and bindings all come from the accu context's expression. The other five
    /// contexts are used only by Materialize.
    /// </summary>
    public class SixArgStream : StreamAndUnlinkExpressions.InvokeBase
    {
        readonly EvalContext accu;
        readonly EvalContext pipe;
        readonly EvalContext eval;
        readonly EvalContext prodGreater;
        readonly EvalContext prodLess;
        readonly EvalContext prodAccuArray;

        /// <summary>
        /// The parameters greater, less and accuArray are stored as prodGreater, prodLess and
        /// prodAccuArray.
        /// </summary>
        public SixArgStream(EvalContext accu, EvalContext pipe, EvalContext eval, 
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
            // The filter is linked to accu's source rather than to accu itself. The node returned
            // wraps that source, not this expression.
            filter.Links ().Add (accu.Source ());
            return new ConstantBlocks.WrappedExpression (filter, (Operand) new App.Expressions.ExpressionWrapper (accu.Source ()));
        }

        public override ExpressionNode Reduce (EvalContext filter)
        {
            // Reduce only records the link to accu and returns this node unchanged, because the
            // node holds no state that depends on the context.
            filter.Links ().Add (accu);
            return this;
        }

        public override TypeRef InferValueType() 
        {
            // Both inferences defer to accu. This node adds no type rule of its own and raises no
            // error of its own.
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
            // The script text is accu's alone. The pipe, eval and comparison contexts do not
            // appear in it.
            return accu.GenerateADL (format);
        }

        /// <summary>
        /// Return a binding.
        /// </summary>
        public override ValueExpression CreateBinding ()
        {
            // CodeDOM output reaches callers only through accu's binding. The Emit methods below
            // add nothing.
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
            return "npve..";
        }

        /// <summary>
        /// Return the computation that the expression stands for.
        /// </summary>
        public override Operand Materialize()
        {
            // Five operands are passed in the order pipe, eval, greater, less, accuArray, and accu
            // is not among them. This order must match the NpveComputation constructor.
            return new App.Queueing.NpveComputation (
                ExpressionNode.ToOperand (pipe.Expression ()),
                ExpressionNode.ToOperand (eval.Expression ()),
                ExpressionNode.ToOperand (prodGreater.Expression ()),
                ExpressionNode.ToOperand (prodLess.Expression ()),
                ExpressionNode.ToOperand (prodAccuArray.Expression ()));
        }
    }
}
