using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Models;

namespace Expressions
{
    /// <summary>
    /// It represents the run method of Block.
    /// </summary>
    public class RunBlock : ComputationFunction
    {
        /// <summary>
        /// A static counter shared by all RunBlock instances that numbers "(run-block-N)" units in
        /// both translation forms.
        /// </summary>
        private static long nextId = 1L;

        private Expression x;
        private Expression y;

        /// <summary>
        /// Initializes a new instance of the RunBlock class.
        /// </summary>
        /// <param name="block">the specified expression</param>
        /// <param name="monad">the specified expression</param>
        public RunBlock(Expression block, Expression monad)
        {
            this.x = block;
            this.y = monad;
        }

        /// <summary>
        /// Create and return a new pure expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new pure expression</returns>
        public override Expression Derivative(DataUnit context)
        {
            // The pure form lifts both operands with Expression.LiftReference and wraps the run in
            // a ReferenceComputation on the init unit.
            ChangeArgs args = context.GetContext();
            long id = nextId++;
            DataUnit xex = new TimerNode(args, "(run-block-" + id.ToString() + ")").Value().CreateUnit("(value)");
            context.GetInputs().Add(xex);
            xex.SetValue(new App.Blocks.ReferenceComputation(xex.GetInitUnit(), new App.Blocks.RunBlock(Expression.LiftReference(this.x), Expression.LiftReference(this.y))));
            return new MapReference(xex);
        }

        /// <summary>
        /// Create and return a new structured expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new structured expression</returns>
        public override Expression Gradient(DataUnit context)
        {
            // The structured form passes the operands to App.Blocks.RunBlock unchanged.
            ChangeArgs args = context.GetContext();
            long id = nextId++;
            DataUnit xex = new TimerNode(args, "(run-block-" + id.ToString() + ")").Value().CreateUnit("(value)");
            context.GetInputs().Add(xex);
            xex.SetValue(new App.Blocks.RunBlock(this.x, this.y));
            return new MapReference(xex);
        }

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            return "Block.run (" + this.x + ", " + this.y + ")";
        }
    }
}
